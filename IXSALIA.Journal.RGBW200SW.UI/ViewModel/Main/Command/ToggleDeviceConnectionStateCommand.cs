/*
 * Connects to or disconnects from the main view model's device, depending on the device's current
 * state. Execute asks the device itself, not the view model's IsConnected flag, which side to
 * take. Connect needs a selected COM port; without one it shows an information box and stops. Each
 * failure shows an error box and is logged with the exception, and each success is logged. The
 * view model's IsConnected flag is not set here; it follows from the device's
 * ConnectionStateChanged event.
 */
using System;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main;
using IXSALIA.Journal.RGBW200SW.UI.Properties;
using IXSALIA.Journal.RGBW200SW.Utils.Logging;
using IXSALIA.Journal.RGBW200SW.UI.Utils;


namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
	public class ToggleDeviceConnectionStateCommand : BaseCommand
	{
		private readonly MainViewModel viewModel;
		/// <summary>
		/// A single logger is shared by all instances of this command.
		/// </summary>
		private static ILogger logger = LoggingFactory.GetLogger<ToggleDeviceConnectionStateCommand>();

		public ToggleDeviceConnectionStateCommand(MainViewModel viewModel)
		{
			this.viewModel = viewModel;
		}

		public override void Execute(object parameter)
		{
			if (viewModel.Device.IsConnected)
			{
				Disconnect();
			}
			else
			{
				Connect();
			}
		}

		private void Connect()
		{
            // SelectedComPort is null when the port scan found no ports, because
            // UpdateAvailableComPortsCommand then selects FirstOrDefault of an empty list.
            if (viewModel.SelectedComPort == null)
            {
                MessageBoxUtils.ShowInformation(Resources.CannotConnectWithoutSelectedCom);
                return;
            }

            // The port is copied to a local so that the log lines name the same port that was used
            // for the connect call.
            string comPort = viewModel.SelectedComPort;
			try
			{
                viewModel.Device.Connect(comPort);
			}
            catch (Exception exception)
            {
                MessageBoxUtils.ShowError(Resources.CannotDisconnect);
                logger.Error("could not connect with device (" + comPort + ")", exception);
                // Returning here keeps the success line from being logged after a failure.
                return;
            }
            logger.Info("connected with device (" + comPort + ")");
		}

        private void Disconnect()
        {
            try
            {
                viewModel.Device.Disconnect();
            }
            catch (Exception exception)
            {
                MessageBoxUtils.ShowError(Resources.CannotDisconnect);
                logger.Error("could not disconnect from device", exception);
                return;
            }
            logger.Info("disconnected from device");
        }
	}
}
