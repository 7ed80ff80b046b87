/*
 * Starts the WPF application: the constructor loads log4net settings from log4net.config and
 * registers a handler that logs any exception left unhandled in the app domain. OnStartup then
 * builds the main view model and window, makes that window the application's main window and shows
 * it. Startup and exit are each marked in the log.
 */
using System;
using System.IO;
using System.Windows;
using IXSALIA.Journal.RGBW200SW.UI.View;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;
using log4net.Config;

namespace IXSALIA.Journal.RGBW200SW.UI
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App
    {
        private static readonly ILogger logger = LoggingFactory.GetLogger<App>();

        public App()
        {
            // The relative path is resolved against the process's current directory, which need
            // not be the executable's folder.
            XmlConfigurator.Configure(new FileInfo("log4net.config"));
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Error(e.ExceptionObject);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            logger.Info("*** application started ***");

            MainWindow mainWindow = GetMainWindow();

            Current.MainWindow = mainWindow;
            Current.MainWindow.Show();
        }

        private MainWindow GetMainWindow()
        {
            var viewModel = new MainViewModel();
            return new MainWindow(viewModel);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            logger.Info("*** application terminated ***");
            base.OnExit(e);
        }
    }
}
