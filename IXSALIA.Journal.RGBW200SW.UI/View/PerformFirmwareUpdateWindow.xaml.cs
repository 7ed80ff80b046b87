/*
 * Code-behind for a window that binds a firmware-update view model, starts the update by executing
 * its command from the ContentRendered handler instead of the constructor, and refuses to close
 * while the view model's IsClosingAllowed is false.
 */
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.PerformFirmwareUpdate;
using System;
using System.Windows;

namespace IXSALIA.Journal.RGBW200SW.UI.View
{
    /// <summary>
    /// Interaktionslogik für PerformFirmwareUpdateWindow.xaml
    /// </summary>
    public partial class PerformFirmwareUpdateWindow
    {
        private readonly PerformFirmwareUpdateViewModel viewModel;

        public PerformFirmwareUpdateWindow()
        {
            InitializeComponent();
        }

        public PerformFirmwareUpdateWindow(PerformFirmwareUpdateViewModel viewModel)
            : this()
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            ExecuteCommandsDuringInitialization();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the view-model constructor assigns viewModel, so this handler and the update
            // command both depend on that constructor having been used.
            e.Cancel = !viewModel.IsClosingAllowed;
        }

        private void ExecuteCommandsDuringInitialization()
        {
            viewModel.PerformFirmwareUpdateCommand.Execute(null);
        }
    }
}
