using Renrerio.ClassLibrary.SLDataStore;
using System.ComponentModel;

namespace Renrerio.AppLib.SLReporter.Models
{
    /// <summary>
    /// Model of the data displayed by the SecuritySettingsView UserControl.
    /// </summary>
    class SecuritySettingsModel : INotifyPropertyChanged
    {
        private Settings settings;
        private bool userSecurity;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Consctructor.  Contructs the SecuritySettingsModel object.
        /// </summary>
        /// <param name="settings"></param>
        public SecuritySettingsModel(Settings settings)
        {
            this.settings = settings;

            // User security is copied once from the shared SecuritySettings instance. Later
            // changes there are not seen, and setting IsUserSecurityOn only updates this model's
            // field.
            if (SecuritySettings.GetInstance().IsUserSecurityOn)
            {
                IsUserSecurityOn = true;
            }
            else
            {
                IsUserSecurityOn = false;
            }

            // This reassigns the stored values to themselves. No handler can be attached yet, so
            // nothing observes these events.
            IsLockLocalUserOn = this.settings.IsLockLocalUser;

            IsSecureRemoteInstallOn = this.settings.IsSecureRemoteInstall;
        }

        /// <summary>
        /// IsUserSecurityOn property.  A boolean property that inticates if the user security
        /// is on or off.
        /// </summary>
        public bool IsUserSecurityOn
        {
            get
            {
                return userSecurity;
            }

            set
            {
                // There is no equality check, so every assignment raises the event, even when the
                // value is unchanged.
                userSecurity = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsUserSecurityOff property.  A boolean property that inticates if the user security
        /// is on or off.
        /// </summary>
        public bool IsUserSecurityOff
        {
            get
            {
                return (!userSecurity);
            }
        }

        #region SLReporter - Local Mode

        /// <summary>
        /// IsLockLocalUserOn property.  Gets and sets the IsLockLocalUser setting in the settings object.
        /// </summary>
        public bool IsLockLocalUserOn
        {
            get
            {
                return (settings.IsLockLocalUser);
            }

            set
            {
                // This writes straight to the shared settings. The Cloud and EHR models read this
                // flag on demand but get no notification from here.
                settings.IsLockLocalUser = value;

                OnPropertyChanged();
                // The Off property is derived from the same flag, so it is raised alongside.
                OnPropertyChanged("IsLockLocalUserOff");
            }
        }

        /// <summary>
        /// IsLockLocalUserOff property.  Gets the oposite of the IsLockLocalUser setting 
        /// in the settings object.
        /// </summary>
        public bool IsLockLocalUserOff
        {
            get
            {
                return !(settings.IsLockLocalUser);
            }
        }

        #endregion

        #region Secure Remote Install
        /// <summary>
        /// IsSecureRemoteInstallOn property.  Gets and sets the IsSecureRemoteInstall setting in the settings object.
        /// </summary>
        public bool IsSecureRemoteInstallOn
        {
            get
            {
                return (settings.IsSecureRemoteInstall);
            }

            set
            {
                // Together with IsLockLocalUser, this flag disables the Cloud upload and EHR
                // destination controls when both are set.
                settings.IsSecureRemoteInstall = value;

                OnPropertyChanged();
                OnPropertyChanged("IsSecureRemoteInstallOff");
            }
        }

        /// <summary>
        /// IsSecureRemoteInstallOff property.  Gets the oposite of the IsSecureRemoteInstall setting 
        /// in the settings object.
        /// </summary>
        public bool IsSecureRemoteInstallOff
        {
            get
            {
                return !(settings.IsSecureRemoteInstall);
            }
        }

        #endregion

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
