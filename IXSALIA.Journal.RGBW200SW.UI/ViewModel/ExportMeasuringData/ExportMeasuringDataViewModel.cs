using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.ExportMeasuringData.Command;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.ExportMeasuringData
{
    /// <summary>
    /// Diese Klasse nimmt die Daten für das Messdatenexportfenster auf und bietet
    /// alle notwendigen Funktionen für das Messdatenexportfenster an.
    /// </summary>
    public class ExportMeasuringDataViewModel : BaseViewModel
    {
        /// <summary>
        /// Progress starts as determinate at 0 until the read phase reports.
        /// </summary>
        private bool isProgressBarIndeterminate = false;
        private int progress = 0;
        private string operation;
        /// <summary>
        /// The device instance is shared with the main window; commands register handlers on it.
        /// </summary>
        public readonly RGBW200 Device;

        public ExportMeasuringDataViewModel(RGBW200 device)
        {
            Device = device;
            InitCommands();
        }

        /// <summary>
        /// Diese Eigenschaft gibt den Dateipfad an, unter dem die Messwerte zu speichern sind.
        /// </summary>
        public string MeasureDataExportFilePath { get; set; }

        /// <summary>
        /// Mit dieser Eigenschaft wird gesteuert, ob das Fenster geschlossen werden darf.
        /// </summary>
        public bool IsClosingAllowed { get; set; }

        /// <summary>
        /// Diese Eigenschaft dient der Steuerung der Fortschrittsanzeige.
        /// </summary>
        public bool IsProgressBarIndeterminate
        {
            get { return isProgressBarIndeterminate; }
            set
            {
                isProgressBarIndeterminate = value;
                OnPropertyChanged("IsProgressBarIndeterminate");
            }
        }

        /// <summary>
        /// Diese Eigenschaft speichert den Fortschritt der gerade ausgeführten Operation und dient der
        /// Anzeige in der Fortschrittsanzeige.
        /// </summary>
        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Diese Eigenschaft zeigt die Art der aktuell ausgeführten Operation an.
        /// </summary>
        public string Operation
        {
            get { return operation; }
            set
            {
                operation = value;
                OnPropertyChanged("Operation");
            }
        }

        /// <summary>
        /// Dieser Befehl veranlasst den Datenexport.
        /// </summary>
        public PerformMeasureDataExportCommand PerformMeasureDataExportCommand { get; set; }

        /// <summary>
        /// Commands hold a reference back to this view model, so they are created after Device is
        /// assigned.
        /// </summary>
        private void InitCommands()
        {
            PerformMeasureDataExportCommand = new PerformMeasureDataExportCommand(this);
        }
    }
}
