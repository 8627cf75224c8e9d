/*
 * Abstract base for loading states that stand for an error; it adds only the constructor.
 */
namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public abstract class ErrorLoadingState : LoadingState
    {
        protected ErrorLoadingState(SplashScreen splashScreen, string description) 
            : base(splashScreen, description)
        {
        }
    }
}
