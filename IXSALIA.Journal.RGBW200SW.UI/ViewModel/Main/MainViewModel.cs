/*
 * Holds the main window's state: the device, the COM port list and the chosen port, the connection
 * flag, and the two chosen file paths. It also owns every command object. Each setter raises
 * PropertyChanged for its own property and for any computed property that reads it, so bindings to
 * the two "Startable" flags refresh. The constructor creates the device, builds the commands with
 * this instance, and then subscribes to the device's connection events. Those events are the only
 * path shown here that sets IsConnected.
 */
using System.Collections.Generic;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command;
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.Communication.Event;


namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// The only device instance, created in the constructor and handed to the commands through
        /// this view model.
        /// </summary>
        public readonly RGBW200 Device;
        private IEnumerable<string> availableComPorts;
        private string selectedComPort;
        private bool isConnected;
        private string firmwareUpdateFilePath;
        private string measureDataExportFilePath;

        public IEnumerable<string> AvailableComPorts
        {
            get { return availableComPorts; }
            set
            {
                availableComPorts = value;
                OnPropertyChanged("AvailableComPorts");
            }
        }

        public string SelectedComPort
        {
            get { return selectedComPort; }
            set
            {
                selectedComPort = value;
                OnPropertyChanged("SelectedComPort");
            }
        }

        /// <summary>
        /// Both Startable flags read IsConnected, so the setter also raises change events for them.
        /// Without those events, bound controls would keep their old enabled state after a connect
        /// or disconnect.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                OnPropertyChanged("IsConnected");
                OnPropertyChanged("IsFirmwareUpdateStartable");
                OnPropertyChanged("IsMeasureDataExportStartable");
            }
        }

        /// <summary>
        /// Also notifies IsMeasureDataExportStartable, which reads this path.
        /// </summary>
        public string MeasureDataExportFilePath
        {
            get { return measureDataExportFilePath; }
            set
            {
                measureDataExportFilePath = value;
                OnPropertyChanged("MeasureDataExportFilePath");
                OnPropertyChanged("IsMeasureDataExportStartable");
            }
        }

        /// <summary>
        /// True only when connected and a path is set; for example, connected with a null path
        /// gives false. An empty string still counts as set.
        /// </summary>
        public bool IsMeasureDataExportStartable
        {
            get { return IsConnected && MeasureDataExportFilePath != null; }
        }

        /// <summary>
        /// Also notifies IsFirmwareUpdateStartable, which reads this path.
        /// </summary>
        public string FirmwareUpdateFilePath
        {
            get { return firmwareUpdateFilePath; }
            set
            {
                firmwareUpdateFilePath = value;
                OnPropertyChanged("FirmwareUpdateFilePath");
                OnPropertyChanged("IsFirmwareUpdateStartable");
            }
        }

        /// <summary>
        /// Uses the same rule as IsMeasureDataExportStartable but checks the firmware file path.
        /// </summary>
        public bool IsFirmwareUpdateStartable
        {
            get { return IsConnected && FirmwareUpdateFilePath != null; }
        }

        public UpdateAvailableComPortsCommand UpdateAvailableComPortsCommand { get; set; }
        public OpenInfoDialogCommand OpenInfoDialogCommand { get; set; }
        public ToggleDeviceConnectionStateCommand ToggleDeviceConnectionStateCommand { get; set; }
        public PerformFactoryResetCommand PerformFactoryResetCommand { get; set; }
        public SelectFileForFirmwareUpdateCommand SelectFileForFirmwareUpdateCommand { get; set; }
        public InitiateFirmwareUpdateCommand InitiateFirmwareUpdateCommand { get; set; }
        public StartBootloaderCommand StartBootloaderCommand { get; set; }
        public SelectFileForMeasureDataExportFileCommand SelectFileForMeasureDataExportFileCommand { get; set; }
        public InitiateMeasureDataExportCommand InitiateMeasureDataExportCommand { get; set; }
		public ResetMeasureDataCommand ResetMeasureDataCommand { get; set; }

        /// <summary>
        /// Commands are built before the event subscription, so all of them exist before any
        /// connection event can reach this object.
        /// </summary>
        public MainViewModel()
        {
            Device = new RGBW200();
            InitCommands();
            Device.ConnectionStateChanged += ConnectionStateChanged;
        }

        /// <summary>
        /// Each command gets this instance and reaches the device and the paths through it.
        /// </summary>
        private void InitCommands()
        {
            UpdateAvailableComPortsCommand = new UpdateAvailableComPortsCommand(this);
            OpenInfoDialogCommand = new OpenInfoDialogCommand(this);
            ToggleDeviceConnectionStateCommand = new ToggleDeviceConnectionStateCommand(this);
            ResetMeasureDataCommand = new ResetMeasureDataCommand(this);
            PerformFactoryResetCommand = new PerformFactoryResetCommand(this);
            SelectFileForFirmwareUpdateCommand = new SelectFileForFirmwareUpdateCommand(this);
            InitiateFirmwareUpdateCommand = new InitiateFirmwareUpdateCommand(this);
            StartBootloaderCommand = new StartBootloaderCommand(this);
            SelectFileForMeasureDataExportFileCommand = new SelectFileForMeasureDataExportFileCommand(this);
            InitiateMeasureDataExportCommand = new InitiateMeasureDataExportCommand(this);
        }

        /// <summary>
        /// Copies the device's reported state into IsConnected, which raises the change events for
        /// the dependent flags.
        /// </summary>
        private void ConnectionStateChanged(object sender, ConnectionStateEventArgs args)
        {
            IsConnected = args.IsConnected;
        }
    }
}
