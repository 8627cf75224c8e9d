/*
 * Runs the resource-loading step of startup. It awaits
 * SplashScreen.ResourceLoadingEntity.StartLoadingAsync and, only if that finishes without an
 * exception, hands LoadingCompletedSuccessfullyState with the same description to
 * SplashScreen.SetState. Any exception goes to HandleFileException, and no next state is set here.
 */
using System;
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public class InitResourcesState : LoadingState
    {
        public InitResourcesState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override async Task StartLoadingActionAsync()
        {
            try
            {
                await SplashScreen.ResourceLoadingEntity.StartLoadingAsync().ConfigureAwait(false);
                SplashScreen.SetState(new LoadingCompletedSuccessfullyState(SplashScreen, Description));
            }
            catch (Exception ex)
            {
                HandleFileException(ex);
            }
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
