/*
 * Code-behind for an info window that binds the given view model and, inside the constructor,
 * reads the software version and then the firmware version through the view model's commands.
 */
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info;
using System.Windows;

namespace IXSALIA.Journal.RGBW200SW.UI.View
{
    /// <summary>
    /// Interaktionslogik für InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow
    {
        private readonly InfoViewModel viewModel;

        public InfoWindow()
        {
            InitializeComponent();
        }

        public InfoWindow(InfoViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
            this.viewModel = viewModel;

            // This runs before the constructor returns, so both reads are requested before the
            // window can be shown.
            ExecuteCommandsDuringInitialization();
        }

        private void ExecuteCommandsDuringInitialization()
        {
            viewModel.ReadSoftwareVersionCommand.Execute(null);
            viewModel.ReadFirmwareVersionCommand.Execute(null);
        }
    }
}
