/*
 * Lets the user pick one existing .enc firmware file and stores its full path on the main view
 * model; cancelling leaves the stored path unchanged.
 */
using IXSALIA.Journal.RGBW200SW.UI.Command;
using Microsoft.Win32;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class SelectFileForFirmwareUpdateCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        public SelectFileForFirmwareUpdateCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            var openFileDialog = new OpenFileDialog
                                     {
                                         Filter = "Firmware-Update-Datei (*.enc) |*.enc",
                                         CheckFileExists = true,
                                         Multiselect = false
                                     };
            bool? result = openFileDialog.ShowDialog();

            // ShowDialog returns bool?, so comparing it with true treats both false and null as no
            // selection.
            if (result == true)
            {
                viewModel.FirmwareUpdateFilePath = openFileDialog.FileName;
            }
        }
    }
}
