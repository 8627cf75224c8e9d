using Renrerio.ClassLibrary.SLDataStore;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renrerio.AppLib.SLReporter.Models
{
    /// <summary>
    /// Model of the data displayed by the EHRSettingsView UserControl.
    /// </summary>
    public class EHRSettingsModel : INotifyPropertyChanged
    {
        private Settings settings;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Consctructor.  Contructs the EHRSettingsModel object.
        /// </summary>
        public EHRSettingsModel(Settings settings)
        {
            this.settings = settings;

            // The value read here is the current state, so the setter's guard leaves the
            // destination unchanged.
            this.IsExportToEHROn = (this.settings.ExportDestination == ExportDestination.ToEHR);
            // Trimmed text is written back into settings if it differs, and null stays null. The
            // port is kept as text and is not checked to be numeric here.
            this.IpAddress = this.settings.IpAddress?.Trim();
            this.PortNumber = this.settings.PortNumber?.Trim();
        }

        /// <summary>
        /// IsExportToEHROn property.  A boolean property that inticates if the export to EHR is On or Off.
        /// </summary>
        public bool IsExportToEHROn
        {
            get
            {
                return (settings.ExportDestination == ExportDestination.ToEHR);
            }

            set
            {
                if (value != (settings.ExportDestination == ExportDestination.ToEHR))
                {
                    // Off always means File. On always means EMR, replacing File or any other
                    // destination.
                    if (value) settings.ExportDestination = ExportDestination.ToEHR;
                    else settings.ExportDestination = ExportDestination.ToFile;

                    OnPropertyChanged();
                    // IsExportToEHREnabled reads the destination, so its bound fields must be
                    // refreshed when the destination changes.
                    OnPropertyChanged("IsExportToEHREnabled");
                    OnPropertyChanged("IsExportToFileOn");
                }
            }
        }

        /// <summary>
        /// IsExportToFileOn property.  A boolean property that inticates if the export goes to a file.
        /// </summary>
        public bool IsExportToFileOn
        {
            get
            {
                return (settings.ExportDestination == ExportDestination.ToFile);
            }
        }

        /// <summary>
        /// IsExportDestinationEnabled property.  Indicates if the export destination can be changed.
        /// </summary>
        public bool IsExportDestinationEnabled
        {
            get
            {
                // Enable the export destination unless locked in secure install mode
                return !(settings.IsLockLocalUser && settings.IsSecureRemoteInstall);
            }
        }

        /// <summary>
        /// IsExportToEHREnabled property.  Indicates if the EHR fields are enabled.
        /// </summary>
        public bool IsExportToEHREnabled
        {
            // True only when the destination is unlocked and set to EMR. A File destination, or a
            // locked secure install, gives false.
            get { return (IsExportDestinationEnabled && settings.ExportDestination == ExportDestination.ToEHR); }
        }

        /// <summary>
        /// IpAddress property.  A string property that is the IpAddress
        /// </summary>
        public string IpAddress
        {
            get { return (settings.IpAddress); }
            set
            {
                // Comparison is by value, so setting the same text raises no event.
                if (value != settings.IpAddress)
                {
                    settings.IpAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// PortNumber property.  A string property that is the PortNumber
        /// </summary>
        public string PortNumber
        {
            get { return (settings.PortNumber); }
            set
            {
                if (value != settings.PortNumber)
                {
                    settings.PortNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        // Create the OnPropertyChanged method to raise the event
        // The calling member's name will be used as the parameter.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }//end class
}//end namespace
