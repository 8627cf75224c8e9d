/*
 * Shows the normal-limits dialog during startup and stores the answer. A pool thread opens
 * DialogNormalLimitDefinitions modally through the dispatcher. It then sets the flags from the
 * result, saves the limits and moves on to InitResourcesState.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using Path = System.IO.Path;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    /// <summary>
    /// Asks the user which normal limits will be used as default.
    /// The answer is kept in <see cref="NormalLimits.IsConfirmed"/> and saved, so the user is asked only once.
    /// </summary>
    public class SetCustomNormalLimitsState : LoadingState
    {
        public SetCustomNormalLimitsState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override Task StartLoadingActionAsync()
        {
            return Task.Run(() =>
            {
                bool? dlgResult = null;
                // Invoke blocks this pool thread until the modal dialog closes, so dlgResult is
                // set before it is read below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogNormalLimitDefinitions dlg = new DialogNormalLimitDefinitions(SplashScreen.Settings.PathNormalLimits, SplashScreen.Settings.NormalLimits);
                    dlgResult = dlg.ShowDialog();
                });

                // A dialog closed without confirming (null or false) falls back to custom limits
                // and leaves them unconfirmed.
                if ((dlgResult == null) || (dlgResult == false))
                {
                    SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseCustom;
                    SplashScreen.Settings.NormalLimits.IsConfirmed = false;
                }
                else
                {
                    SplashScreen.Settings.NormalLimits.IsConfirmed = true;
                }
                
                // This is set whatever the answer, so InitializeNormalLimits in
                // SettingsInitializationState skips its app.config step once this has been saved.
                SplashScreen.Settings.NormalLimits.QueryAuthorization = true; // We query 1 time
                // Makes sure the folder that holds the limits file exists before Save; for a path
                // a\b\limits.xml that folder is a\b.
                FileHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(SplashScreen.Settings.NormalLimits.Path));
                SplashScreen.Settings.NormalLimits.Save();
                SplashScreen.SetState(new InitResourcesState(SplashScreen, Description));
            });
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
