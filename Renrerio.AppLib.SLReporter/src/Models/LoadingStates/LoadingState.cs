using System;
using System.Threading.Tasks;
using NLog;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    /// <summary>
    /// One step of the splash screen's start procedure. A state does its work in
    /// StartLoadingActionAsync and moves the splash screen on with SplashScreen.SetState.
    /// </summary>
    public abstract class LoadingState
    {
        protected static Logger DefaultLogger { get; } = LogHelper.GetLogger("DefaultLogger");

        protected LoadingState(SplashScreen splashScreen, string description)
        {
            SplashScreen = splashScreen;
            Description = description;
        }

        public string Description { get; }

        public SplashScreen SplashScreen { get; }

        public abstract Task StartLoadingActionAsync();

        public abstract Task RetryButtonOnClick();

        public abstract Task ExitButtonOnClick();

        /// <summary>
        /// Logs a failure of a start step and ends the start through the failed state.
        /// </summary>
        protected void HandleFileException(Exception ex)
        {
            DefaultLogger.Error(ex, "Reporter unable to start");
            string message = ex is UnauthorizedAccessException
                ? $"{SplashScreen.FindResource("m_AccessToPathIsDenied")} {ex.Message}"
                : $"{SplashScreen.FindResource("m_UnhandledException")} - {ex.Message}";
            SplashScreen.SetState(new LoadingFailedState(SplashScreen, message));
        }
    }
}
