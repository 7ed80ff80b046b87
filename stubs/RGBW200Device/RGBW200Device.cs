// STAND-IN: this file stands in for the RGBW200 light-measuring device, which these machines lack.
// It is no part of the product. It opens a pseudo-terminal, whose /dev/pts/N path RGBW200.Connect
// opens like a USB serial port, and answers the device protocol (as the driver reads it) on the
// master side from its own memory: the data sets its caller records, a firmware version and the
// frames its bootloader received. While it runs, it publishes its port as a Win32_PnPEntity with a
// USB Plug and Play ID (VID_18EF, PID_E02B unless told otherwise) for the WMI stand-in in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace IXSALIA.Journal.RGBW200SW.Stubs
{
  /// <summary>
  /// One measurement line; null in its place stands for a sensor error.
  /// </summary>
  public sealed record Measurement(int R, int G, int B, int W, int ColorTemperature, double Illuminance);

  public sealed class RGBW200Device : IDisposable
  {
    private const byte Ack = 17;
    private static readonly TimeSpan BootloaderIdleTime = TimeSpan.FromSeconds(1);

    private readonly object memoryLock = new object();
    private readonly List<(DateTime Start, int Interval, int SensorCode, Measurement[] Lines)> dataSets = new();
    private readonly List<byte[]> receivedFrames = new();
    private readonly List<byte> bootloaderInput = new();
    private readonly int master;
    private readonly int slave;
    private readonly Thread worker;
    private readonly string wmiEntry;
    private volatile bool running = true;
    private DateTime? lastFrameTime;

    public RGBW200Device(ushort productId = 0xE02B)
    {
      master = posix_openpt(O_RDWR | O_NOCTTY);
      if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
        throw new InvalidOperationException("no pseudo-terminal could be opened");
      PortName = Marshal.PtrToStringAnsi(ptsname(master));

      // Raw mode from the start, and a slave side held open, so the master never hangs up or
      // echoes while the driver's port is closed.
      var attributes = new byte[256];
      tcgetattr(master, attributes);
      cfmakeraw(attributes);
      tcsetattr(master, 0, attributes);
      slave = open(PortName, O_RDWR | O_NOCTTY);

      var wmiFolder = Path.Combine(Path.GetTempPath(), "wmi-stand-in", "Win32_PnPEntity");
      Directory.CreateDirectory(wmiFolder);
      wmiEntry = Path.Combine(wmiFolder, Guid.NewGuid() + ".txt");
      File.WriteAllLines(wmiEntry, new[]
      {
        "Name=RGBW200 stand-in (" + PortName + ")",
        string.Format(CultureInfo.InvariantCulture, @"DeviceID=USB\VID_18EF&PID_{0:X4}\{1}", productId, master),
        "ClassGuid={4d36e978-e325-11ce-bfc1-08002be10318}"
      });

      worker = new Thread(Run) { IsBackground = true, Name = "RGBW200 stand-in" };
      worker.Start();
    }

    /// <summary>
    /// The path of the serial port that the driver connects to.
    /// </summary>
    public string PortName { get; }

    public string FirmwareVersion { get; set; } = "1.0.0";

    public bool IsInBootloader { get; private set; }

    public int FactoryResets { get; private set; }

    public IReadOnlyList<byte[]> ReceivedFrames
    {
      get { lock (memoryLock) return receivedFrames.ToList(); }
    }

    public int AmountOfMeasurementLines
    {
      get { lock (memoryLock) return dataSets.Sum(x => x.Lines.Length); }
    }

    public void RecordDataSet(DateTime start, int intervalInSeconds, int sensorCode, params Measurement[] lines)
    {
      lock (memoryLock) dataSets.Add((start, intervalInSeconds, sensorCode, lines));
    }

    public void Dispose()
    {
      running = false;
      worker.Join();
      File.Delete(wmiEntry);
      close(slave);
      close(master);
    }

    private void Run()
    {
      var buffer = new byte[4096];
      while (running)
      {
        var poll = new PollFd { Fd = master, Events = POLLIN };
        if (PollOne(ref poll, 50) <= 0)
        {
          // After the last frame, the new firmware starts and answers commands again.
          if (IsInBootloader && DateTime.Now - lastFrameTime > BootloaderIdleTime)
            IsInBootloader = false;
          continue;
        }

        var count = (int)read(master, buffer, buffer.Length);
        for (var i = 0; i < count; i++)
        {
          if (IsInBootloader)
            ReceiveFirmwareByte(buffer[i]);
          else
            Answer(buffer[i]);
        }
      }
    }

    private void Answer(byte command)
    {
      switch ((char)command)
      {
        case 'V':
          Send("VFirmware: " + FirmwareVersion + "\n");
          break;
        case 'L':
          var lines = AmountOfMeasurementLines;
          Send(lines == 0 ? "L No Data\n" : "LData Lines:  " + lines + "\n");
          break;
        case 'R':
          SendInChunks(BuildDataText());
          break;
        case 'D':
          lock (memoryLock) dataSets.Clear();
          Send("D");
          break;
        case 'X':
          FactoryResets++;
          Send("X\n");
          break;
        case '!':
          Send("!\n");
          lock (memoryLock) bootloaderInput.Clear();
          lastFrameTime = null;
          IsInBootloader = true;
          break;
        // a byte the device does not know gets no answer
      }
    }

    /// <summary>
    /// Frames are [payload length, 2 bytes big-endian][payload]; each complete one gets an ACK.
    /// </summary>
    private void ReceiveFirmwareByte(byte value)
    {
      lastFrameTime = DateTime.Now;
      lock (memoryLock)
      {
        bootloaderInput.Add(value);
        if (bootloaderInput.Count < 2 || bootloaderInput.Count < bootloaderInput[0] * 256 + bootloaderInput[1] + 2)
          return;
        receivedFrames.Add(bootloaderInput.ToArray());
        bootloaderInput.Clear();
      }
      Send(new[] { Ack });
    }

    private string BuildDataText()
    {
      var text = new StringBuilder("R\n");
      lock (memoryLock)
      {
        for (var number = 0; number < dataSets.Count; number++)
        {
          var (start, interval, sensorCode, lines) = dataSets[number];
          text.Append("RGBW200 Dataset ").Append(number).Append('\n');
          foreach (var value in new[] { start.Year % 100, start.Month, start.Day, start.Hour, start.Minute, start.Second, interval, sensorCode })
            text.Append(value.ToString("00", CultureInfo.InvariantCulture)).Append('\n');
          foreach (var line in lines)
          {
            text.Append(line == null
              ? "Sensor Error"
              : string.Format(CultureInfo.InvariantCulture, "R: {0} G: {1} B: {2} W: {3} CCT: {4} AL: {5}",
                  line.R, line.G, line.B, line.W, line.ColorTemperature, line.Illuminance));
            text.Append('\n');
          }
          text.Append("---------------\n");
        }
      }
      return text.Append("----- End -----\n").ToString();
    }

    private void SendInChunks(string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      for (var offset = 0; offset < bytes.Length; offset += 48)
      {
        Send(bytes.Skip(offset).Take(48).ToArray());
        Thread.Sleep(5);
      }
    }

    private void Send(string text)
    {
      Send(Encoding.UTF8.GetBytes(text));
    }

    private void Send(byte[] bytes)
    {
      var offset = 0;
      while (offset < bytes.Length)
      {
        var written = (int)write(master, bytes.Skip(offset).ToArray(), bytes.Length - offset);
        if (written <= 0)
          return;
        offset += written;
      }
    }

    #region libc

    private const int O_RDWR = 2;
    private const int O_NOCTTY = 0x100;
    private const short POLLIN = 1;

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd
    {
      public int Fd;
      public short Events;
      public short Revents;
    }

    private static unsafe int PollOne(ref PollFd pollFd, int timeoutInMs)
    {
      fixed (PollFd* p = &pollFd)
        return poll(p, 1, timeoutInMs);
    }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc")] private static extern int close(int fd);
    [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc")] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern unsafe int poll(PollFd* fds, ulong count, int timeout);
    [DllImport("libc", SetLastError = true)] private static extern long read(int fd, byte[] buffer, long count);
    [DllImport("libc", SetLastError = true)] private static extern long write(int fd, byte[] buffer, long count);

    #endregion
  }
}
