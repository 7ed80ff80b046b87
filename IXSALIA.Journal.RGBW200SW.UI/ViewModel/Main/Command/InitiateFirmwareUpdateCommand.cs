/*
 * Opens the firmware update dialog for the main view model's device and hands it the firmware file
 * path the main view model currently holds. The dialog is modal, so Execute returns only after it
 * closes.
 */
using System.Windows;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.View;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class InitiateFirmwareUpdateCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        public InitiateFirmwareUpdateCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // The selected path is passed as is; it may still be null if no file was chosen.
            var innerViewModel = new PerformFirmwareUpdateViewModel(viewModel.Device)
                                     {
                                         FirmwareUpdateFilePath = viewModel.FirmwareUpdateFilePath
                                     };
            // Application.Current.MainWindow is the window App.OnStartup assigned, so the dialog
            // stays above the main window.
            var firmwareUpdateWindow = new PerformFirmwareUpdateWindow(innerViewModel)
                                           {
                                               Owner = Application.Current.MainWindow
                                           };
            // Blocks until the update window closes; its result is ignored.
            firmwareUpdateWindow.ShowDialog();
        }
    }
}
