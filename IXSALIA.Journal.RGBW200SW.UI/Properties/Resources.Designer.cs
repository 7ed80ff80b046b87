using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace IXSALIA.Journal.RGBW200SW.UI.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    var temp = new ResourceManager("IXSALIA.Journal.RGBW200SW.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string BootloaderCouldNotBeStartedSuccessfully
        {
            get { return ResourceManager.GetString("BootloaderCouldNotBeStartedSuccessfully", resourceCulture); }
        }

        public static string BootloaderWasStartedSuccessfully
        {
            get { return ResourceManager.GetString("BootloaderWasStartedSuccessfully", resourceCulture); }
        }

        public static string CannotConnectWithoutSelectedCom
        {
            get { return ResourceManager.GetString("CannotConnectWithoutSelectedCom", resourceCulture); }
        }

        public static string CannotDisconnect
        {
            get { return ResourceManager.GetString("CannotDisconnect", resourceCulture); }
        }

        public static string CouldNotExportMeasureData
        {
            get { return ResourceManager.GetString("CouldNotExportMeasureData", resourceCulture); }
        }

        public static string CouldNotReadFirmwareVersion
        {
            get { return ResourceManager.GetString("CouldNotReadFirmwareVersion", resourceCulture); }
        }

        public static string CouldNotResetMeasureData
        {
            get { return ResourceManager.GetString("CouldNotResetMeasureData", resourceCulture); }
        }

        public static string CouldNotSaveMeasureDataExportFile
        {
            get { return ResourceManager.GetString("CouldNotSaveMeasureDataExportFile", resourceCulture); }
        }

        public static string ErrorOccurredMessageTitle
        {
            get { return ResourceManager.GetString("ErrorOccurredMessageTitle", resourceCulture); }
        }

        public static string ExportMeasureDataRead
        {
            get { return ResourceManager.GetString("ExportMeasureDataRead", resourceCulture); }
        }

        public static string ExportMeasureDataSave
        {
            get { return ResourceManager.GetString("ExportMeasureDataSave", resourceCulture); }
        }

        public static string ExportMeasureDataSuccessful
        {
            get { return ResourceManager.GetString("ExportMeasureDataSuccessful", resourceCulture); }
        }

        public static string FactoryResetCouldNotBePerformedSuccessfully
        {
            get { return ResourceManager.GetString("FactoryResetCouldNotBePerformedSuccessfully", resourceCulture); }
        }

        public static string FactoryResetWasPerformedSuccessfully
        {
            get { return ResourceManager.GetString("FactoryResetWasPerformedSuccessfully", resourceCulture); }
        }

        public static string FirmwareUpdateCouldNotBePerformed
        {
            get { return ResourceManager.GetString("FirmwareUpdateCouldNotBePerformed", resourceCulture); }
        }

        public static string FirmwareUpdateWasPerformedSuccessfully
        {
            get { return ResourceManager.GetString("FirmwareUpdateWasPerformedSuccessfully", resourceCulture); }
        }

        public static string FirmwareUpdateWasPerformedSuccessfullyWithReadVersion
        {
            get { return ResourceManager.GetString("FirmwareUpdateWasPerformedSuccessfullyWithReadVersion", resourceCulture); }
        }

        public static string InformationOccurredMessageTitle
        {
            get { return ResourceManager.GetString("InformationOccurredMessageTitle", resourceCulture); }
        }

        public static string ResettedMeasureDataSuccessfully
        {
            get { return ResourceManager.GetString("ResettedMeasureDataSuccessfully", resourceCulture); }
        }

        public static string ShouldBootloaderBeStarted
        {
            get { return ResourceManager.GetString("ShouldBootloaderBeStarted", resourceCulture); }
        }

        public static string ShouldBootloaderBeStartedTitle
        {
            get { return ResourceManager.GetString("ShouldBootloaderBeStartedTitle", resourceCulture); }
        }

        public static string ShouldFactoryResetBePerformed
        {
            get { return ResourceManager.GetString("ShouldFactoryResetBePerformed", resourceCulture); }
        }

        public static string ShouldFactoryResetBePerformedTitle
        {
            get { return ResourceManager.GetString("ShouldFactoryResetBePerformedTitle", resourceCulture); }
        }

        public static string ShouldMeasureDataBeResetted
        {
            get { return ResourceManager.GetString("ShouldMeasureDataBeResetted", resourceCulture); }
        }

        public static string ShouldMeasureDataBeResettedTitle
        {
            get { return ResourceManager.GetString("ShouldMeasureDataBeResettedTitle", resourceCulture); }
        }

        public static string WarnungOccurredMessageTitle
        {
            get { return ResourceManager.GetString("WarnungOccurredMessageTitle", resourceCulture); }
        }
    }
}
