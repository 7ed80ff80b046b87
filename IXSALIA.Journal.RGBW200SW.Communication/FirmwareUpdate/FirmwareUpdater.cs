/*
 * Sends a firmware image to an RGBW200 device frame by frame on a BackgroundWorker. Start runs
 * UpdateFirmware on the worker thread, and the two public events forward to the worker's
 * ProgressChanged and RunWorkerCompleted, so an exception thrown during the update reaches
 * subscribers as the completion's Error. The device's timeouts are replaced for the transfer and
 * restored in a finally block. Each frame must be answered with the Ack byte, or the update stops.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;

namespace IXSALIA.Journal.RGBW200SW.Communication.FirmwareUpdate
{
    public class FirmwareUpdater
    {

        public const int WaitForStartingBootloaderInMs = 1500;
        public const int WaitBetweenFrames = 100;

        public const byte Ack = 17;

        private const int ReadTimeoutForFirmwareUpdate = 2500;

        private const int WriteTimeoutForFirmwareUpdate = 250;

        private readonly RGBW200 device;

        public readonly FileInfo FirmwareFile;

        public FirmwareUpdater(RGBW200 device, FileInfo firmwareFile)
        {
            this.device = device;
            this.FirmwareFile = firmwareFile;

            // WorkerReportsProgress must be true, or ReportProgress throws.
            updater = new BackgroundWorker()
            {
                WorkerReportsProgress = true
            };
            updater.DoWork += Updater_DoWork;
        }

        private BackgroundWorker updater;

        public event ProgressChangedEventHandler ProgressChanged
        {
            add { updater.ProgressChanged += value; }
            remove { updater.ProgressChanged -= value; }
        }

        public event RunWorkerCompletedEventHandler FirmwareUpdateCompleted
        {
            add { updater.RunWorkerCompleted += value; }
            remove { updater.RunWorkerCompleted -= value; }
        }

        public void Start()
        {
            updater.RunWorkerAsync();
        }

        private void Updater_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateFirmware();
        }

        private void UpdateFirmware()
        {
            device.ReadRemaining();

            var oldReadTimeout = device.ReadTimeout;
            var oldWriteTimeout = device.WriteTimeout;

            try
            {
                device.ReadTimeout = ReadTimeoutForFirmwareUpdate;
                device.WriteTimeout = WriteTimeoutForFirmwareUpdate;

                device.ReadRemaining();

                var firmware = ReadFirmwareFile();

                var frameLength = 0;
                int i = 0;

                // Frames lie back to back in the image; i always points at the start of the next
                // frame's two-byte length.
                while (i < firmware.Length)
                {
                    // Progress is measured after the previous frame: its offset already counts
                    // the previous frame's length, so it is offset × 100 / total.
                    int progress = (i * 100) / firmware.Length;

                    // The first two bytes give the payload length, high byte first, and the frame
                    // includes them: bytes 0x01 0x02 give 258 + 2 = 260 bytes.
                    frameLength = firmware[i] * 256 + firmware[i + 1] + 2;

                    var frame = new byte[frameLength];

                    Array.Copy(firmware, i, frame, 0, frameLength);

                    device.SendFrame(frame);
                    Thread.Sleep(WaitBetweenFrames);

                    var result = device.Read();
                    Thread.Sleep(WaitBetweenFrames);

                    // Any reply other than Ack ends the loop with an exception; the finally block
                    // still restores the timeouts.
                    if (result != Ack)
                    {
                        throw new IOException("Das Firmware-Update konnte nicht durchgeführt werden.");
                    }

                    updater.ReportProgress(progress);

                    i += frameLength;
                }

                // Waits before draining whatever the device sends after the last frame.
                Thread.Sleep(WaitForStartingBootloaderInMs);

                device.ReadRemaining();
            }
            finally
            {
                device.ReadTimeout = oldReadTimeout;
                device.WriteTimeout = oldWriteTimeout;
            }

            // Reached only when every frame was acknowledged.
            updater.ReportProgress(100);
        }

        private byte[] ReadFirmwareFile()
        {
            byte[] data;

            if (!File.Exists(FirmwareFile.FullName))
            {
                throw new FileNotFoundException(FirmwareFile.FullName);
            }

            string firmwareText;
            using (var reader = new StreamReader(FirmwareFile.FullName))
            {
                firmwareText = reader.ReadToEnd();
            }

            // The file is hex text, two characters per byte: '0A1F' gives 10 and 31. An odd
            // trailing character is ignored by the integer division.
            data = new byte[firmwareText.Length / 2];

            for (var i = 0; i < firmwareText.Length / 2; ++i)
            {
                data[i] = byte.Parse(firmwareText.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier);
            }

            return data;
        }

    }
}
