/*
 * Exports the device's measure data in two phases on one window. It first reads all data sets from
 * the device asynchronously with determinate progress, then writes them to the chosen file through
 * DataSetZipWriter with the progress bar switched to indeterminate. Progress handlers are attached
 * to the device's ReadDataSetProgressChanged event for the read and detached in the continuation.
 * In every outcome the user sees a message box, and the last open window is then closed through
 * the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using IXSALIA.Journal.RGBW200SW.Communication.Data;
using IXSALIA.Journal.RGBW200SW.Communication.Event;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.UI.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.ExportMeasuringData.Command
{
    public class PerformMeasureDataExportCommand : BaseCommand
    {
        private readonly ExportMeasuringDataViewModel viewModel;

        private static readonly ILogger logger = LoggingFactory.GetLogger<PerformMeasureDataExportCommand>();

        public PerformMeasureDataExportCommand(ExportMeasuringDataViewModel viewModel)
        {
            this.viewModel = viewModel;
            // This subscription marshals progress to the dispatcher; it is removed when the read
            // ends.
            this.viewModel.Device.ReadDataSetProgressChanged += ReadDataSetsProgressChanged;
        }

        public override void Execute(object parameter)
        {
            ReadDatasets();
        }

        private void ReadDatasets()
        {
            viewModel.IsProgressBarIndeterminate = false;
            viewModel.Operation = Resources.ExportMeasureDataRead;
            // Each run adds this handler and removes it when the read ends; it updates Progress on
            // whatever thread raises the event.
            viewModel.Device.ReadDataSetProgressChanged += Device_ReadDataSetProgressChanged;
            // The continuation runs only after the read task has finished, and it runs without an
            // explicit scheduler, so it does not return to the UI thread; SaveDatasets and its
            // message boxes therefore run off that thread.
            viewModel.Device.ReadDataSetsAsync().ContinueWith(prevTask =>
            {
                // The device outlives this export, so its handlers must not keep this command alive.
                viewModel.Device.ReadDataSetProgressChanged -= Device_ReadDataSetProgressChanged;
                viewModel.Device.ReadDataSetProgressChanged -= ReadDataSetsProgressChanged;
                // Reading Result on a faulted task would rethrow, so the fault is handled first
                // and Result is read only in the other branch.
                if (prevTask.IsFaulted == true)
                {
                    logger.Error("could not read data sets", prevTask.Exception);
                    MessageBoxUtils.ShowError(Resources.CouldNotExportMeasureData);
                    CloseWindow();
                }
                else
                {
                    SaveDatasets(prevTask.Result);
                }
            });
        }

        private void Device_ReadDataSetProgressChanged(object sender, ReadDataSetProgressEventArgs args)
        {
            // Progress is scaled to percent and truncated toward zero: a value of 0.456 gives
            // 45.6, which is stored as 45.
            viewModel.Progress = (int) (args.Progress*100);
        }

        private void SaveDatasets(IEnumerable<DataSet> datasets)
        {
            viewModel.IsProgressBarIndeterminate = true;
            viewModel.Operation = Resources.ExportMeasureDataSave;
            var datasetZipWriter = new DataSetZipWriter();

            try
            {
                // Any exception from creating or writing the file is caught below, so a failed
                // write never reaches the success message.
                datasetZipWriter.Write(new FileInfo(viewModel.MeasureDataExportFilePath), datasets);
            }
            catch (Exception e)
            {
                logger.Error(string.Format("could not save measure data export file (file path = {0})", viewModel.MeasureDataExportFilePath), e);
                // The system's own message is appended after a blank line only for I/O and access
                // errors; other exceptions show the bare resource text.
                if (e is IOException || e is UnauthorizedAccessException)
                {
                    MessageBoxUtils.ShowError(Resources.CouldNotSaveMeasureDataExportFile + "\n\n" + e.Message);
                }
                else
                {
                    MessageBoxUtils.ShowError(Resources.CouldNotSaveMeasureDataExportFile);
                }
                CloseWindow();
                // Returning here keeps the success message from also being shown after a failure.
                return;
            }

            MessageBoxUtils.ShowInformation(Resources.ExportMeasureDataSuccessful);
            CloseWindow();
        }

        private void ReadDataSetsProgressChanged(object sender, ReadDataSetProgressEventArgs args)
        {
            // BeginInvoke queues the update on the UI dispatcher without waiting, so the thread
            // that raises the event is not blocked.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                       { viewModel.Progress = (int) (args.Progress*100); }));
        }

        private void CloseWindow()
        {
            // A WPF window must be closed on its dispatcher thread, which is why this work is
            // queued rather than run on the continuation's thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                       {
                                                                           // The flag is set in the same queued action, just
                                                                           // before Close, so it already holds when the window
                                                                           // processes the close.
                                                                           viewModel.IsClosingAllowed = true;
                                                                           // Closes whichever window is last in
                                                                           // Application.Current.Windows; this relies on the
                                                                           // export dialog being the most recently opened
                                                                           // window.
                                                                           Application.Current.Windows[
                                                                               Application.Current.Windows.Count - 1].
                                                                               Close();
                                                                       }));
        }
    }
}
