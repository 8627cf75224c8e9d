/*
 * Splash window that drives startup through a chain of loading states, starting with a data-access
 * check and displaying the current state through bindings to this window. Once the window is
 * loaded, a background loop runs the current state's loading action and keeps going while that
 * action replaces the state with another one. The Retry and Cancel buttons first await the current
 * state's handler and then start the loop again. Any exception escaping the loop is shown in a
 * popup on the UI thread, after which the window closes with a false dialog result.
 */
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models.LoadingStates;
using Renrerio.ClassLibrary.SLDataStore;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly App app;

        public IResourceLoadingEntity ResourceLoadingEntity { get; }

        private LoadingState loadingState;
        public LoadingState LoadingState
        {
            get { return this.loadingState; }
            // The setter can run on the background loop's thread, so the panel change goes through
            // the Dispatcher.
            set
            {
                this.loadingState = value;
                this.OnPropertyChanged();
                // Retry and Cancel act only in a failed-start state.
                Dispatcher.Invoke(() => PanelRetry.Visibility = value is ErrorLoadingState ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        public Settings Settings
        {
            get
            {
                return this.app.Settings;
            }
        }

        /// <summary>
        /// Lets code inside the assembly that holds this window, such as a state given it in the
        /// constructor, replace the current state.
        /// </summary>
        internal void SetState(LoadingState state) => LoadingState = state;

        private SplashScreen()
        {   
            // DataContext is set before InitializeComponent so XAML bindings resolve against this
            // window from the start.
            DataContext = this;
            InitializeComponent();
            app = (App)Application.Current;

            this.labelProductName.Content = AssemblyAttributes.AssemblyProduct;
            this.labelVersion.Content = $"{app.FindResource("m_Version")} {AssemblyAttributes.AssemblyVersion}";
            this.labelCopyright.Content = app.FindResource("m_Copyright")?.ToString();
            this.labelCompanyName.Content = AssemblyAttributes.AssemblyCompany;

            this.Title = app.FindResource("m_MainWindowTitle")?.ToString();

            // First step
            LoadingState = new DataAccessVerificationState(this, (FindResource("m_StartupProcedureProcess")).ToString());

            this.Loaded += SplashScreen_Loaded;
        }

        public SplashScreen(IResourceLoadingEntity resourceLoadingEntity) : this() => ResourceLoadingEntity = resourceLoadingEntity;

        private async void CancelButton_Click(object sender, EventArgs e)
        {
            await LoadingState.ExitButtonOnClick().ConfigureAwait(false);

            // Restarting the loop lets a state set by the button handler run its loading action.
            this.InitProcessStateTask();
        }

        private async void RetryButton_Click(object sender, EventArgs e)
        {
            await LoadingState.RetryButtonOnClick().ConfigureAwait(false);

            this.InitProcessStateTask();
        }

        private void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitProcessStateTask();
        }

        private void InitProcessStateTask()
        {
            // Not awaited, so failures are handled only by the catch inside ProcessStateAction.
            Task.Run(
                async () =>
                {

                    await this.ProcessStateAction().ConfigureAwait(false);
                });
        }

        /// <summary>
        /// Full splash screen intialization process
        /// </summary>
        private async Task ProcessStateAction()
        {
            try
            {
                LoadingState processedState;

                do
                {
                    // Example: state A runs and sets B while it works, so A differs from B and the
                    // loop runs B; if B finishes without setting another state, the loop ends.
                    processedState = this.LoadingState;

                    await processedState.StartLoadingActionAsync().ConfigureAwait(false);
                }
                while (processedState != this.LoadingState);
            }
            catch (Exception ex)
            {
                // FindResource needs the window's own thread, so the title is built there too.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string title = $"{"DPNCheckReporter"} {this.FindResource("m_Exception")}";
                    new PopupInformation($"{this.FindResource("m_UnhandledException")} - {ex.Message}", title, MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog();
                    // A false DialogResult tells the caller of ShowDialog that startup failed.
                    this.DialogResult = false;
                    this.Close();
                });
            }
        }

        #region - Implement INotify interface -

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
