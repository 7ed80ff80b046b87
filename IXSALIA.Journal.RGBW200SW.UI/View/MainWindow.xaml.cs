/*
 * Code-behind for the main window that binds the supplied view model and refreshes its list of
 * available COM ports while it is being constructed.
 */
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main;
using System.Windows;

namespace IXSALIA.Journal.RGBW200SW.UI.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private readonly MainViewModel viewModel;

        public MainWindow()
        {
            InitializeComponent();
        }

        public MainWindow(MainViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
            this.viewModel = viewModel;

            // The refresh is executed in the constructor, so it is requested before the window can
            // be shown.
            ExecuteCommandsDuringInitialization();
        }

        private void ExecuteCommandsDuringInitialization()
        {
            viewModel.UpdateAvailableComPortsCommand.Execute(null);
        }
    }
}
