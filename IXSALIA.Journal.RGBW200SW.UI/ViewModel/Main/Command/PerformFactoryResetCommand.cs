/*
 * Asks the user to confirm a factory reset and starts it on the device asynchronously only after
 * Yes. When the task ends, the user sees either a success message or an error, and a failure is
 * also logged with its exception.
 */
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.UI.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class PerformFactoryResetCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        private static readonly ILogger logger = LoggingFactory.GetLogger<PerformFactoryResetCommand>();

        public PerformFactoryResetCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            bool performFactoryReset = MessageBoxUtils.ShowQuestion(Resources.ShouldFactoryResetBePerformed,
                                                                    Resources.ShouldFactoryResetBePerformedTitle);

            // Declining leaves the device untouched; nothing is logged or shown.
            if (performFactoryReset == false)
                return;

            // Execute returns right after starting the reset; the outcome is reported from the
            // continuation once the task completes.
            viewModel.Device.PerformFactoryResetAsync().ContinueWith(prevTask =>
            {
                if (prevTask.IsFaulted == true)
                {
                    logger.Error("could not perform factory reset", prevTask.Exception);
                    MessageBoxUtils.ShowError(Resources.FactoryResetCouldNotBePerformedSuccessfully);
                }
                else
                {
                    MessageBoxUtils.ShowInformation(Resources.FactoryResetWasPerformedSuccessfully);
                }
            });
        }
    }

}
