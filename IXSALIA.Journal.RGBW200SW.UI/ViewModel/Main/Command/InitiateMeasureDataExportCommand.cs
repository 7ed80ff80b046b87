/*
 * Opens the export dialog. It requires an export path on the main view model, passes the device
 * and that path into a new export view model, and shows the dialog modally over the main window.
 */
using System;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.View;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.ExportMeasuringData;
using Application = System.Windows.Application;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
    public class InitiateMeasureDataExportCommand : BaseCommand
    {
        private readonly MainViewModel viewModel;

        public InitiateMeasureDataExportCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // Without a target path there is nothing to write, so execution throws instead of
            // opening the dialog.
            if (viewModel.MeasureDataExportFilePath == null)
                throw new InvalidOperationException();

            var innerViewModel = new ExportMeasuringDataViewModel(viewModel.Device)
                                     {
                                         MeasureDataExportFilePath = viewModel.MeasureDataExportFilePath
                                     };
            var exportWindow = new ExportMeasuringDataWindow(innerViewModel)
                                   {
                                       Owner = Application.Current.MainWindow
                                   };
            // ShowDialog blocks until the dialog is closed, so Execute returns only after the
            // export window has gone.
            exportWindow.ShowDialog();
        }
    }
}
