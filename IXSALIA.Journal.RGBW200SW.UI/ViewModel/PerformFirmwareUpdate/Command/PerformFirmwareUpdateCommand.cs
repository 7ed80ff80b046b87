/*
 * Runs a firmware update on a FirmwareUpdateWorker and reports its progress to the dialog's view
 * model. When the worker finishes and neither it nor the updater reported an error, the device is
 * asked for its firmware version. The success message includes that version if the read succeeds.
 * Any error is logged and shown instead. Every path ends in CloseWindow, which allows closing and
 * closes a window through the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;
using IXSALIA.Journal.RGBW200SW.UI.Utils;


namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate.Command
{
	public class PerformFirmwareUpdateCommand : BaseCommand
	{
		private readonly PerformFirmwareUpdateViewModel viewModel;
		private FirmwareUpdateWorker firmwareUpdateWorker;
		private static readonly ILogger logger = LoggingFactory.GetLogger<PerformFirmwareUpdateCommand>();

		public PerformFirmwareUpdateCommand(PerformFirmwareUpdateViewModel viewModel)
		{
			this.viewModel = viewModel;
		}

		public override void Execute(object parameter)
		{
			// A new worker is created on each Execute. Its constructor throws InvalidFileException
			// for a missing or invalid path, and this method does not catch it.
			firmwareUpdateWorker = new FirmwareUpdateWorker(viewModel.Device, viewModel.FirmwareUpdateFilePath);
			firmwareUpdateWorker.ProgressChanged += ProgressChanged;
			firmwareUpdateWorker.RunWorkerCompleted += RunWorkerCompleted;
			firmwareUpdateWorker.RunWorkerAsync();
		}

		private void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// The worker raises ProgressChanged on the thread that called RunWorkerAsync, so
			// Progress is set there.
			viewModel.Progress = e.ProgressPercentage;
		}

		private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Success needs both: no exception thrown inside DoWork (e.Error), such as a failed
			// start of the updater, and no error of the updater itself.
			if (e.Error == null && firmwareUpdateWorker.ExceptionDuringExecution == null)
			{
				// A failed version read still counts as a successful update; it only drops the
				// version from the message.
				viewModel.Device.ReadFirmwareVersionAsync()
					.ContinueWith(prevTask =>
					{
						if (prevTask.IsFaulted)
						{
							MessageBoxUtils.ShowInformation(Resources.FirmwareUpdateWasPerformedSuccessfully);
						}
						else
						{
							string message = Resources.FirmwareUpdateWasPerformedSuccessfullyWithReadVersion
							                 + prevTask.Result;
							MessageBoxUtils.ShowInformation(message);
						}
						CloseWindow();
					});
			}
			else
			{
				logger.Error("could not perform a firmware update", e.Error ?? firmwareUpdateWorker.ExceptionDuringExecution);
				MessageBoxUtils.ShowError(Resources.FirmwareUpdateCouldNotBePerformed);
				CloseWindow();
			}
		}

		/// <summary>
		/// The continuation above may run off the UI thread, so closing is queued on the
		/// dispatcher. IsClosingAllowed is set to true in the same action, just before the last
		/// entry of Application.Current.Windows is closed.
		/// </summary>
		private void CloseWindow()
		{
			Application.Current.Dispatcher.BeginInvoke((Action)(() =>
			{
				viewModel.IsClosingAllowed = true;
				Application.Current.Windows[Application.Current.Windows.Count - 1].Close();
			}));
		}
	}
}
