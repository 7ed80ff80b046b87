/*
 * Runs a FirmwareUpdater inside a BackgroundWorker. The DoWork thread starts the updater and then
 * waits until the updater reports completion. The constructor checks the file path before anything
 * else and wires the updater's progress and completion events to the worker. Progress is passed on
 * through ReportProgress, and the updater's error is kept in ExceptionDuringExecution. As a
 * result, RunWorkerCompleted fires only after the updater has finished.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.Communication.FirmwareUpdate;
using IXSALIA.Journal.RGBW200SW.Utils.File;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate
{
	public class FirmwareUpdateWorker : BackgroundWorker
	{
		private readonly RGBW200 device;
		private readonly FileInfo firmwareUpdateFile;
		private readonly FirmwareUpdater firmwareUpdater;
		private bool isFirmwareUpdateFinished;

		public Exception ExceptionDuringExecution { get; private set; }

		/// <summary>
		/// True when the updater reported no error. An exception thrown in DoWork itself is not
		/// stored here; it arrives in RunWorkerCompleted's Error.
		/// </summary>
		public bool WasSuccessful
		{
			get { return ExceptionDuringExecution == null; }
		}

		/// <summary>
		/// Throws InvalidFileException for a null or empty path, or for one that
		/// FileUtils.IsFilePathValid rejects. The worker and updater are only set up after both
		/// checks pass.
		/// </summary>
		public FirmwareUpdateWorker(RGBW200 device, string firmwareUpdateFile)
		{
			if (string.IsNullOrEmpty(firmwareUpdateFile))
			{
				throw new InvalidFileException("Bitte geben Sie eine Datei für das Firmware-Update an.");
			}
			if (!FileUtils.IsFilePathValid(firmwareUpdateFile))
			{
				throw new InvalidFileException(string.Format("Die angegebene Datei ({0}) für das Firmware-Update ist ungültig.", firmwareUpdateFile));
			}

			this.device = device;
			this.firmwareUpdateFile = new FileInfo(firmwareUpdateFile);
			firmwareUpdater = new FirmwareUpdater(this.device, this.firmwareUpdateFile);
			// Required for ReportProgress; BackgroundWorker throws InvalidOperationException
			// otherwise.
			WorkerReportsProgress = true;

			DoWork += FirmwareUpdateWorker_DoWork;
			firmwareUpdater.ProgressChanged += FirmwareUpdater_ProgressChanged;
			firmwareUpdater.FirmwareUpdateCompleted += FirmwareUpdater_FirmwareUpdateCompleted;
		}

		/// <summary>
		/// Polls the completion flag every 10 ms. This keeps DoWork from returning, which would
		/// raise RunWorkerCompleted, while the updater is still running.
		/// </summary>
		private void FirmwareUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			firmwareUpdater.Start();
			while (!isFirmwareUpdateFinished)
			{
				Thread.Sleep(10);
			}
		}

		private void FirmwareUpdater_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ReportProgress(e.ProgressPercentage, e.UserState);
		}

		/// <summary>
		/// Stores the error before setting the flag, so the DoWork loop ends only after
		/// ExceptionDuringExecution holds the outcome.
		/// </summary>
		private void FirmwareUpdater_FirmwareUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ExceptionDuringExecution = e.Error;
			isFirmwareUpdateFinished = true;
		}
	}
}
