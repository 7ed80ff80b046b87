/*
 * Lets the user pick a ZIP target for the measuring data export through a save dialog and stores
 * the chosen path in the main view model, where the export command later reads it.
 */
using IXSALIA.Journal.RGBW200SW.UI.Command;
using Microsoft.Win32;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class SelectFileForMeasureDataExportFileCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        public SelectFileForMeasureDataExportFileCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // Overwriting an existing ZIP file is allowed because existence is not checked.
            var saveFileDialog = new SaveFileDialog
                                     {
                                         Filter = "ZIP-Datei (*.zip) |*.zip",
                                         CheckFileExists = false
                                     };
            // The dialog blocks until closed; the nullable result is compared with true, so a null
            // result counts as no selection.
            bool? result = saveFileDialog.ShowDialog();

            // Cancelling keeps the previously chosen export path.
            if (result == true)
            {
                viewModel.MeasureDataExportFilePath = saveFileDialog.FileName;
            }
        }
    }
}
