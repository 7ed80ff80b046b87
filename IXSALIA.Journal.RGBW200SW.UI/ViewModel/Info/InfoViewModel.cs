using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info.Command;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info
{
    /// <summary>
    /// Diese Klasse nimmt die Daten für das Geräteinformationenfenster auf und bietet die Funktionen für
    /// das Geräteinformationenfenster an.
    /// </summary>
    public class InfoViewModel : BaseViewModel
    {
        public readonly RGBW200 Device;

        /// <summary>
        /// These placeholders are shown until the read commands overwrite them; the firmware
        /// version keeps its dash when it cannot be read.
        /// </summary>
        private string firmwareVersion = "-";
        private string softwareVersion = "2.0";

        /// <summary>
        /// Device must be set before InitCommands, since the firmware command reads it at execution
        /// time.
        /// </summary>
        public InfoViewModel(RGBW200 device)
        {
            Device = device;

            InitCommands();
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                firmwareVersion = value;
                OnPropertyChanged("FirmwareVersion");
            }
        }

        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set
            {
                softwareVersion = value;
                OnPropertyChanged("SoftwareVersion");
            }
        }

        /// <summary>
        /// Dieser Befehl liest die Versionsnummer der Software ein.
        /// </summary>
        public ReadSoftwareVersionCommand ReadSoftwareVersionCommand { get; set; }

        /// <summary>
        /// Dieser Befehl liest die Versionsnummer der Firmware aus der Steuereinheit ein.
        /// </summary>
        public ReadFirmwareVersionCommand ReadFirmwareVersionCommand { get; set; }

        private void InitCommands()
        {
            ReadSoftwareVersionCommand = new ReadSoftwareVersionCommand(this);
            ReadFirmwareVersionCommand = new ReadFirmwareVersionCommand(this);
        }
    }
}
