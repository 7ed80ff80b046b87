/*
 * Shows the device info dialog modally, owned by the application's main window. Each run creates a
 * fresh InfoViewModel over the main view model's device, so no values carry over between openings.
 */
using System.Windows;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.View;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class OpenInfoDialogCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        public OpenInfoDialogCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            var innerViewModel = new InfoViewModel(viewModel.Device);
            var infoWindow = new InfoWindow(innerViewModel)
                                 {
                                     Owner = Application.Current.MainWindow
                                 };
            infoWindow.ShowDialog();
        }
    }
}
