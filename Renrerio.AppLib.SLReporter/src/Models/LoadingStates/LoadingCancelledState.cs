/*
 * Ends startup after a cancelled load. It waits ten seconds, then sets DialogResult to false and
 * closes the splash window on the WPF dispatcher thread. The Invoke is needed because a WPF window
 * may only be changed on the thread that owns it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public class LoadingCancelledState : LoadingState
    {
        public LoadingCancelledState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override async Task StartLoadingActionAsync()
        {
            // ConfigureAwait(false) lets the code after the delay run on a pool thread, which is
            // why the window is reached through the dispatcher.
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
