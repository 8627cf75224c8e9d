/*
 * Runs a login dialog that checks a username and password against the machine's domain and keeps a
 * failed-attempt counter in SecuritySettings, so the limit holds across restarts. The constructor
 * stops setup and marks the dialog blocked when the stored count has already reached the limit.
 * The Return key and the login button both go through LoginButton_OnClick, which calls TryToLogin.
 * A failure increments and saves the counter through Validate, while a success resets it to zero
 * and closes the dialog. IsAuthorized holds the outcome once the dialog closes.
 */
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using Renrerio.AppLib.SLReporter.Auth;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using NLog;
using Path = System.IO.Path;

namespace Renrerio.AppLib.SLReporter
{
    public partial class DialogLogin : Window
    {
        private readonly Settings settings;
        private readonly SecuritySettings securitySettings;
        /// <summary>
        /// Number of attempts allowed before the profile is blocked; the stored counter is compared
        /// with it on open, and before and after each try.
        /// </summary>
        private const uint TRY_TO_LOGIN_MAX_COUNT = 3;
        private static NLog.Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");

        public DialogLogin()
        {
            InitializeComponent();
            securitySettings = SecuritySettings.GetInstance();
            // Returning here leaves settings, DataContext and the key and load handlers unset, so
            // the dialog only reports the block.
            if (securitySettings.TryToLoginCount >= TRY_TO_LOGIN_MAX_COUNT)
            {
                ShowProfileWasBlockedMessage();
                IsAuthorized = false;
                IsBlocked = true;
                return;
            }

            string domainOrMachineName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string completeDomain = string.Format("{0} {1}", FindResource("m_Domain"), domainOrMachineName);
            // With no domain name, the current Windows account name is shown in place of the
            // domain label.
            domain.Text = string.IsNullOrEmpty(domainOrMachineName) ? WindowsIdentity.GetCurrent().Name : completeDomain;
            settings = ((App) Application.Current).Settings;
            DataContext = new LoginModel();
            KeyDown += OnKeyDown;
            Loaded += OnLoaded;
        }

        private void ShowProfileWasBlockedMessage()
        {
            PopupInformation popupInformation = new(FindResource("m_LoginProfileWasBlocked").ToString(),
                FindResource("m_LoginTitle").ToString(),
                MessageBoxButton.OK, MessageBoxImage.Hand);

            popupInformation.ShowDialog();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UsernameBox.Focus();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same path as the login button; Escape closes with IsAuthorized still
            // false.
            if (e.Key == Key.Return)
            {
                LoginButton_OnClick(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public bool IsAuthorized { get; private set; }

        public bool IsBlocked { get; }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so each change is copied into the model by
        /// hand.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginModel).Password = (sender as System.Windows.Controls.PasswordBox)?.Password;
        }

        private void LoginButton_OnClick(object sender, RoutedEventArgs e)
        {
            LoginModel loginModel = DataContext as LoginModel;
            string username = loginModel.Username;
            string password = loginModel.Password;
            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;

            if (securitySettings.TryToLoginCount < TRY_TO_LOGIN_MAX_COUNT)
            {
                TryToLogin(username, password, domain);
            }

            // Checked again after the attempt so that the failure reaching the limit shows the
            // block at once: with a count of 2, a wrong password raises it to 3, Validate logs
            // "Account locked", and then this branch shows the message and closes.
            if (securitySettings.TryToLoginCount >= TRY_TO_LOGIN_MAX_COUNT)
            {
                ShowProfileWasBlockedMessage();
                Close();
            }
        }

        private void TryToLogin(string username, string password, string domain)
        {
            try
            {
                IsAuthorized = AuthorizationService.GetService()
                    .Authorize(username, domain, password, WindowsAuthorizationService.GetService());
            }
            catch 
            {
                // An exception from the authorization service closes the dialog without counting
                // an attempt.
                IsAuthorized = false;
                PopupInformation popupInformation = new(FindResource("m_LoginAccessError").ToString(),
                    FindResource("m_LoginTitle").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Hand);

                popupInformation.ShowDialog();
                Close();
                return;
            }

            if (IsAuthorized == false)
            {
                securitySettings.TryToLoginCount++;
                Validate();
            }
            else
            {
                // A success clears the counter, and the directory is created first so that saving
                // to CurrentPath has a folder to write into.
                securitySettings.TryToLoginCount = 0;
                FileHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(securitySettings.CurrentPath));
                securitySettings.Save();
                Close();
            }
        }

        private void Validate()
        {
            // The increment is saved before any popup, so it is kept even if the dialog is closed
            // afterwards.
            FileHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(securitySettings.CurrentPath));
            securitySettings.Save();
            WriteInvalidLoginData();
            // At the limit, the invalid-credentials popup is skipped because LoginButton_OnClick
            // shows the blocked message next.
            if (securitySettings.TryToLoginCount < TRY_TO_LOGIN_MAX_COUNT)
            {
                PopupInformation popupInformation = new(FindResource("m_LoginInvalidUsernameOrPassword").ToString(),
                    FindResource("m_LoginTitle").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Hand);

                popupInformation.ShowDialog();
            }
        }

        private void WriteInvalidLoginData()
        {
            uint loginAttemptCount = securitySettings.TryToLoginCount;
            string message = $"Security User Login attempt failed {loginAttemptCount}";
            // Equality rather than >= means "Account locked" is added only on the attempt that
            // reaches the limit.
            if (loginAttemptCount == TRY_TO_LOGIN_MAX_COUNT)
            {
                message += ": Account locked";
            }

            defaultLogger.Info(message);
        }
    }
}
