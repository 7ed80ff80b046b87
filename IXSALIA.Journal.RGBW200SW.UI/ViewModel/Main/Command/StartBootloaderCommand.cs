/*
 * Asks the user whether to start the device's bootloader and, after a Yes, starts it
 * asynchronously. The continuation reports the outcome: on failure an error box followed by a log
 * entry with the task's exception, on success an information box. A No answer returns before
 * anything is sent to the device.
 */
using System;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.UI.Utils;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class StartBootloaderCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        private static ILogger logger = LoggingFactory.GetLogger<StartBootloaderCommand>();

        public StartBootloaderCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            bool startBootloader = MessageBoxUtils.ShowQuestion(Resources.ShouldBootloaderBeStarted,
                                                                Resources.ShouldBootloaderBeStartedTitle);

            // ShowQuestion gives true only for Yes, so any other answer ends the command here.
            if (startBootloader == false)
                return;

            // Execute does not wait for the task; the continuation runs once the task has
            // completed, whether it succeeded or faulted.
            viewModel.Device.StartBootloaderAsync().ContinueWith(prevTask =>
                                                                     {
                                                                         if (prevTask.IsFaulted == true)
                                                                         {
                                                                             // MessageBox.Show blocks until the user dismisses
                                                                             // it, so the log entry below is written only after
                                                                             // the error box is closed.
                                                                             MessageBoxUtils.ShowError(
                                                                                 Resources.
                                                                                     BootloaderCouldNotBeStartedSuccessfully
                                                                                 );

                                                                             logger.Error(
                                                                                 "the bootloader could not be started successfully",
                                                                                 prevTask.Exception);
                                                                         }
                                                                         else
                                                                         {
                                                                             // This branch is reached whenever the task did not
                                                                             // fault.
                                                                             MessageBoxUtils.ShowInformation(
                                                                                 Resources.
                                                                                     BootloaderWasStartedSuccessfully
                                                                                 );
                                                                         }
                                                                     });
        }
    }
}
