/*
 * Asks for confirmation before clearing the measure data stored on the device, and starts the
 * reset asynchronously only after Yes. Its continuation either logs a fault and shows an error, or
 * shows a success message.
 */
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.UI.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class ResetMeasureDataCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        private static readonly ILogger logger = LoggingFactory.GetLogger<ResetMeasureDataCommand>();

        public ResetMeasureDataCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            bool resetMeasureData = MessageBoxUtils.ShowQuestion(Resources.ShouldMeasureDataBeResetted,
                                                                 Resources.ShouldMeasureDataBeResettedTitle);

            // On No, the method returns before touching the device.
            if (resetMeasureData == false)
                return;

            // The command does not wait for the reset; any exception surfaces only through the
            // task's IsFaulted and Exception properties in the continuation.
            viewModel.Device.ResetMeasureDataAsync().ContinueWith(previousTask =>
            {
                if (previousTask.IsFaulted == true)
                {
                    logger.Error("the measure data could not be resetted", previousTask.Exception);
                    MessageBoxUtils.ShowError(Resources.CouldNotResetMeasureData);
                }
                else
                {
                    MessageBoxUtils.ShowInformation(Resources.ResettedMeasureDataSuccessfully);
                }
            });
        }
    }

}
