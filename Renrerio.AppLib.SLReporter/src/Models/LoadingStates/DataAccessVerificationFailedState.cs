using System.Threading.Tasks;
using System.Windows;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    /// <summary>
    /// A shared folder could not be reached: the message is shown, then the user either retries the
    /// check (Retry) or ends the start (Cancel).
    /// </summary>
    public class DataAccessVerificationFailedState : ErrorLoadingState
    {
        public DataAccessVerificationFailedState(SplashScreen splashScreen, string description, string failedFolder)
            : base(splashScreen, description)
        {
        }

        public override Task StartLoadingActionAsync()
        {
            return Task.Run(() => Application.Current.Dispatcher.Invoke(() =>
                new PopupInformation(Description, SplashScreen.Title, MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog()));
        }

        public override Task RetryButtonOnClick()
        {
            SplashScreen.SetState(new DataAccessVerificationState(SplashScreen, SplashScreen.FindResource("m_StartupProcedureProcess").ToString()));
            return Task.CompletedTask;
        }

        public override Task ExitButtonOnClick()
        {
            SplashScreen.SetState(new LoadingCancelledState(SplashScreen, Description));
            return Task.CompletedTask;
        }
    }
}
