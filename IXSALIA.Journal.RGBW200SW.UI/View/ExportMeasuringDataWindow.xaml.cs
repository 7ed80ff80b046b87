/*
 * Code-behind for a window that takes an export view model as its DataContext, starts the
 * measure-data export by executing the view model's command from the ContentRendered handler, and
 * cancels closing while the view model reports IsClosingAllowed as false.
 */
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.ExportMeasuringData;
using log4net;
using System;
using System.Windows;

namespace IXSALIA.Journal.RGBW200SW.UI.View
{
    /// <summary>
    /// Interaktionslogik für ExportMeasuringDataWindow.xaml
    /// </summary>
    public partial class ExportMeasuringDataWindow : Window
    {
        private readonly ExportMeasuringDataViewModel viewModel;

        public ExportMeasuringDataWindow()
        {
            InitializeComponent();
        }

        public ExportMeasuringDataWindow(ExportMeasuringDataViewModel viewModel)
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
            // The cancel flag is the negation of IsClosingAllowed, so every close request is
            // refused for as long as the view model keeps that flag false.
            e.Cancel = !viewModel.IsClosingAllowed;
        }

        private void ExecuteCommandsDuringInitialization()
        {
            viewModel.PerformMeasureDataExportCommand.Execute(null);
        }
    }
}
