using Renrerio.ClassLibrary.SLDataStore;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renrerio.AppLib.SLReporter.Models
{
    /// <summary>
    /// Model of the data displayed by the CloudSettingsView UserControl.
    /// </summary>
    public class CloudSettingsModel : INotifyPropertyChanged
    {
        private Settings settings;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Consctructor.  Contructs the CloudSettingsModel object.
        /// </summary>
        public CloudSettingsModel(Settings settings)
        {
            // The model keeps no copies. Every property reads and writes this Settings instance,
            // so edits land in it directly and any other holder of the same object sees them.
            this.settings = settings;

            // This assigns the stored value to itself, so the setter's guard makes it a no-op.
            this.IsCloudUploadOn = this.settings.IsCloudUpload;
            // Assigning through the setters writes the trimmed text back into settings whenever
            // trimming changes it. A null value stays null because of the ?. operator.
            this.CustomerId = this.settings.CustomerId?.Trim();
            this.SiteName = this.settings.SiteName?.Trim();
            this.ParentGroupName = this.settings.ParentGroupName?.Trim();
            this.GrandparentGroupName = this.settings.GrandparentGroupName?.Trim();
        }

        /// <summary>
        /// IsCloudUploadOn property.  A boolean property that inticates if the Cloud Upload is On or Off.
        /// </summary>
        public bool IsCloudUploadOn
        {
            get
            {
                return (settings.IsCloudUpload);
            }

            set
            {
                if (value != settings.IsCloudUpload)
                {
                    settings.IsCloudUpload = value;
                    OnPropertyChanged();
                    // Both derived properties read IsCloudUpload, so bound controls must be told
                    // that they changed too. IsCloudUploadEnabled depends only on the lock flags
                    // and is not raised here.
                    OnPropertyChanged("IsCloudUploadOff");
                    OnPropertyChanged("IsCloudFieldEnabled");
                }
            }
        }

        /// <summary>
        /// Is CloudUploadEnabled property.  Indicates if CloudUpload is supported.
        /// </summary>
        public bool IsCloudUploadEnabled
        {
            get
            {
                // Display the upload control unless locked in secure install mode
                return !(settings.IsLockLocalUser && settings.IsSecureRemoteInstall);
            }
        }

        /// <summary>
        /// IsCloudFieldEnabled property.  Indicates if the fields text enables and disables.
        /// </summary>
        public bool IsCloudFieldEnabled
        {
            // For example, with both lock flags set the fields stay disabled even when upload is
            // on.
            get { return IsCloudUploadEnabled && IsCloudUploadOn; }
        }

        /// <summary>
        /// CustomerId property.  A string property that is the CustomerId
        /// </summary>
        public string CustomerId
        {
            get { return (settings.CustomerId); }
            set 
            {
                // String != compares by value, so only a real edit writes and notifies. Null and
                // empty differ, so replacing null with empty still counts as a change.
                if (value != settings.CustomerId)
                {
                    settings.CustomerId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// SiteName property.  A string property that is the SiteName
        /// </summary>
        public string SiteName
        {
            get { return (settings.SiteName); }
            set
            {
                if (value != settings.SiteName)
                {
                    settings.SiteName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// ParentGRoupName property.  A string property that is the ParentGroupName
        /// </summary>
        public string ParentGroupName
        {
            get { return (settings.ParentGroupName); }
            set
            {
                if (value != settings.ParentGroupName)
                {
                    settings.ParentGroupName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// GrandparentGrouName property.  A string property that is the GrandparentGroupName
        /// </summary>
        public string GrandparentGroupName
        {
            get { return (settings.GrandparentGroupName); }
            set
            {
                if (value != settings.GrandparentGroupName)
                {
                    settings.GrandparentGroupName = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// IsCloudUploadOff property.  A boolean property that indicates if the Cloud Upload is Off.
        /// </summary>
        public bool IsCloudUploadOff
        {
            get
            {
                return (!settings.IsCloudUpload);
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
