/*
 * Fills the info view model's FirmwareVersion. When the device is connected, it reads the version
 * asynchronously and stores the result, or shows an error and logs the fault. When the device is
 * not connected, it shows a dash.
 */
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.UI.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info.Command
{
    public class ReadFirmwareVersionCommand : BaseCommand
    {
        private static readonly ILogger logger = LoggingFactory.GetLogger<ReadFirmwareVersionCommand>();

        private readonly InfoViewModel viewModel;

        public ReadFirmwareVersionCommand(InfoViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            if (viewModel.Device.IsConnected == true)
            {
                // The continuation sets FirmwareVersion from whatever thread finishes the task; on
                // failure the previous value stays in place.
                viewModel.Device.ReadFirmwareVersionAsync().ContinueWith(task =>
                    {
                        if (task.IsFaulted == true)
                        {
                            MessageBoxUtils.ShowError(Resources.CouldNotReadFirmwareVersion);
                            logger.Error("firmware version could not be read", task.Exception);
                        }
                        else
                        {
                            viewModel.FirmwareVersion = task.Result;
                        }
                    });
            }
            else
            {
                viewModel.FirmwareVersion = "-";
            }
        }
    }
}
