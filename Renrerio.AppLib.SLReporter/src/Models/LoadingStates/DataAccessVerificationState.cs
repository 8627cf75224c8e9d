using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    /// <summary>
    /// Check if the access to shared folders is correct.
    /// </summary>
    public class DataAccessVerificationState : LoadingState
    {
        public DataAccessVerificationState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override async Task StartLoadingActionAsync()
        {
            // An empty result means every configured folder passed; otherwise only the first
            // failing folder is reported.
            IEnumerable<string> notWorkingFolders = await CheckDriveAccessAsync().ConfigureAwait(false);
            if (notWorkingFolders.Any())
            {
                string failedFolder = notWorkingFolders.First();
                DefaultLogger.Error($"Reporter unable to start, unable to access folder: \"{failedFolder}\"");
                string message = $"{SplashScreen.FindResource("m_StartupUnableAccessFolder")}{Environment.NewLine}" +
                                 $"{failedFolder}.\n\r" +
                                 $"{SplashScreen.FindResource("m_ContactSupport")}";
                // The failure state receives the folder so it can be shown to the user along with
                // the message.
                SplashScreen.SetState(new DataAccessVerificationFailedState(SplashScreen, message, failedFolder));
            }
            else
            {
                SplashScreen.SetState(new WriteAccessCheckState(SplashScreen, Description));
            }

        }

        public override Task ExitButtonOnClick()
        {
            throw new NotImplementedException();
        }

        public override Task RetryButtonOnClick()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the given check of a shared folder.
        /// If the check does not finish within 10 seconds, the folder is considered as not accessible.
        /// </summary>
        private static async Task<bool> VerifyResourceConnection(Func<bool> verifyAction)
        {
            // The check runs on a pool thread so a hung network path cannot block the wait below.
            Task<bool> isFolderConnectedTask = Task.Run(verifyAction);
            Task<bool> timeoutTask = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
                return false;
            });

            // The timeout task is not cancelled, so a hung check keeps its thread busy until it
            // returns.
            Task<bool> reconnectionTask = await Task.WhenAny(isFolderConnectedTask, timeoutTask).ConfigureAwait(false);
            // A quick negative answer is held until the 10 seconds pass, so each failed attempt
            // takes the full window before a retry.
            if (reconnectionTask == isFolderConnectedTask && reconnectionTask.Result == false)
            {
                await timeoutTask.ConfigureAwait(false);
            }

            // A timeout gives false through the timeout task's result, the same as a failed check.
            return reconnectionTask.Result;
        }

        /// <summary>
        /// Check if access to shared folder exists.
        /// The method check if content inside folder can be accessed and if files or folder in this directories can be changed.
        /// </summary>
        /// <returns>Failed folder or empty collection.</returns>
        private async Task<IEnumerable<string>> CheckDriveAccessAsync()
        {
            // With 3 attempts and two 10 second checks per folder, a folder can hold up startup
            // for about a minute.
            const int allowedRetry = 3;

            // Repeat the loop several times because the network drive can have a lost connection but not existing path.
            // wait a few seconds to the connection be established.
            Dictionary<string, Task<bool>> tasks = null;
            bool isConnectionEstablished = false;
            // Empty paths are skipped rather than failed, so an unset folder setting never blocks
            // startup.
            IEnumerable<string> pathes = GetFolderPaths().Where(path => !string.IsNullOrEmpty(path));

            for (int iterationCount = 0; iterationCount < allowedRetry && !isConnectionEstablished; iterationCount++)
            {
                // All folders are checked in parallel, and every attempt checks all of them again,
                // even those that already passed.
                tasks = pathes.ToDictionary(path => path, async path =>
                {
                    bool isChecked = await VerifyResourceConnection(() => FileHelper.CheckDirectoryExists(path)).ConfigureAwait(false);
                    if (isChecked)
                    {
                        // Write permission is only checked once the directory exists, which avoids
                        // a second wait on a missing path.
                        isChecked = await VerifyResourceConnection(() => FileHelper.CheckWritePermissionsForDirectory(path))
                            .ConfigureAwait(false);
                    }
                    return isChecked;
                });

                isConnectionEstablished = (await Task.WhenAll(tasks.Values).ConfigureAwait(false)).All(x => x);
            }

            // After the last failed attempt, only the folders that failed that attempt are
            // reported.
            return isConnectionEstablished ? Enumerable.Empty<string>() : tasks.Where(x => x.Value.Result == false).Select(x => x.Key).ToArray();
        }

        private IReadOnlyCollection<string> GetFolderPaths()
        {
            return new[] { SplashScreen.Settings.PathShareFolder, SplashScreen.Settings.PathPrivateFolder } ;
        }
    }
}
