/*
 * Backs the firmware update dialog: the device, the file path, the progress value with change
 * notification, and a closing flag. The flag starts false and is set to true by
 * PerformFirmwareUpdateCommand when it finishes.
 */
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate.Command;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate
{
	public class PerformFirmwareUpdateViewModel : BaseViewModel
	{
		private int progress;

		public readonly RGBW200 Device;
		public string FirmwareUpdateFilePath { get; set; }

		/// <summary>
		/// Fed from the worker's progress percentage; the setter raises PropertyChanged so the
		/// bound view updates.
		/// </summary>
		public int Progress
		{
			get { return progress; }
			set
			{
				progress = value;
				OnPropertyChanged("Progress");
			}
		}

		public bool IsClosingAllowed { get; set; }

		public PerformFirmwareUpdateCommand PerformFirmwareUpdateCommand { get; set; }

		public PerformFirmwareUpdateViewModel(RGBW200 device)
		{
			Device = device;
			IsClosingAllowed = false;
			InitCommands();
		}

		private void InitCommands()
		{
			PerformFirmwareUpdateCommand = new PerformFirmwareUpdateCommand(this);
		}
	}
}
