/*
 * Ends startup after a failed load. It waits ten seconds, then sets DialogResult to false and
 * closes the splash window on the WPF dispatcher thread. The ten-second wait comes before the
 * close, and the window is touched only on the UI thread that owns it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public class LoadingFailedState : LoadingState
    {
        public LoadingFailedState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override async Task StartLoadingActionAsync()
        {
            await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
            await Task.Run(() => { Application.Current.Dispatcher.Invoke(() =>
            {
                SplashScreen.DialogResult = false;
                SplashScreen.Close();
            }); }).ConfigureAwait(false);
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
