/*
 * Ends startup after a successful load. A pool task hops onto the WPF dispatcher, sets
 * DialogResult to true and closes the splash window. Dispatcher.Invoke blocks until that delegate
 * has run, so the returned task completes only after the window has been closed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public class LoadingCompletedSuccessfullyState : LoadingState
    {
        public LoadingCompletedSuccessfullyState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override Task StartLoadingActionAsync()
        {
            return Task.Run(() => Application.Current.Dispatcher.Invoke(() =>
            {
                SplashScreen.DialogResult = true;
                SplashScreen.Close();
            }));
        }

        public override Task RetryButtonOnClick()
        {
            throw new NotImplementedException();
        }

        public override Task ExitButtonOnClick()
        {
            throw new NotImplementedException();
        }
    }
}
