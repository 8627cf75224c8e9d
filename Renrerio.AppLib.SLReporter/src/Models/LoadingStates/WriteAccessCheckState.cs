/*
 * Prepares the local and shared folders and records the sharing flags before settings are
 * initialized. On a pool thread it first moves a folder named datastore to a machine-specific name
 * and creates the application folders. It then maps five app.config keys to sharing flags on
 * app.Settings and saves them. Finally it collects each listed folder or file that fails a write
 * check. An exception from any of these steps goes to HandleFileException and stops the chain;
 * otherwise the next state is SettingsInitializationState.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    /// <summary>
    /// Check the write access to folders or files.
    /// Renames the old datastore folder to the machine specific datastore name.
    /// </summary>
    public class WriteAccessCheckState : LoadingState
    {
        /// <summary>
        /// Name of the folder under PathPrivateFolder that gets moved to the machine-specific name.
        /// </summary>
        private const string DATASTORE = "datastore";
        /// <summary>
        /// Folder under LocalApplicationData that is created and then checked, both as a folder and
        /// file by file.
        /// </summary>
        private const string LOCAL_FOLDER_NAME = "Renrerio,_Inc";
        /// <summary>
        /// Files whose path ends with this name are left out of the per-file write check.
        /// </summary>
        private const string LOG_FILE = "DPNCheckLogfile.txt";
        private const string YES_CONFIG_VALUE = "yes";

        /// <summary>
        /// appSettings keys in app.config; each one drives a single sharing flag, which is true
        /// only when its value is "yes" in any casing.
        /// </summary>
        private const string SHARE_COMPLITED_STUDIES = "Share Completed Studies";
        private const string SHARE_NOTES_COLLECTION = "Share notes Collection";
        private const string SHARE_LIST_OF_PHYSITIANS = "Share List of Physicians";
        private const string SHARE_LIST_OF_TECHNICIANS = "Share List of technicians";
        private const string SHARE_NORMAL_LIMITS = "Share normal limits";

        public WriteAccessCheckState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override Task StartLoadingActionAsync()
        {
            return Task.Run(() => {
                try
                {
                    // The folders are created before the write checks, so the checks run against
                    // folders that now exist.
                    CreateDirectoriesIfNotExist();
                    InitializeSettingForShareComponents();

                    CheckWriteAccessForFilesAndDirectories();
                }
                catch (Exception ex)
                {
                    HandleFileException(ex);
                    // Returning here skips SetState, so a failure never moves on to
                    // SettingsInitializationState.
                    return;
                }

                SplashScreen.SetState(new SettingsInitializationState(SplashScreen, Description));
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

        /// <summary>
        /// We're going to rename this datastore folder to the _unique_ name that is now given to this datastore.
        /// An existing folder with the unique name is moved to a backup folder first.
        /// </summary>
        private static void UpdateDatastoreName(Settings settings)
        {
            // On a machine named PC1, PathPrivateFolder\datastore is moved to
            // PathPrivateFolder\PC1.datastore.
            var oldDataStore = Path.Combine(settings.PathPrivateFolder, DATASTORE);
            var newDataStore = Path.Combine(settings.PathPrivateFolder, Environment.MachineName + ".datastore");

            // Nothing happens when no datastore folder exists, so after the first move later
            // starts leave the folders untouched.
            if (FileHelper.CheckDirectoryExists(oldDataStore))
            {
                if (FileHelper.CheckDirectoryExists(newDataStore))
                {
                    // The existing machine-named folder is moved aside first, because
                    // Directory.Move throws when the destination already exists.
                    RenameBackupFolder(newDataStore);
                }
                Directory.Move(oldDataStore, newDataStore);
            }
        }

        /// <summary>
        /// Rename the divided datastore directory that was created because of the new datastore name mechanism.
        /// </summary>
        private static void RenameBackupFolder(string folderName)
        {
            // Picks the first free suffix: with X.Backup1 and X.Backup2 already present, X is
            // moved to X.Backup3.
            int index = 1;
            string backupFolder = $"{folderName}.Backup{index}";
            while (Directory.Exists(backupFolder))
            {
                ++index;
                backupFolder = $"{folderName}.Backup{index}";
            }

            Directory.Move(folderName, backupFolder);
        }

        /// <summary>
        /// Create application folders if not exists.
        /// </summary>
        private void CreateDirectoriesIfNotExist()
        {
            // Casts the current WPF Application to App to reach its extra paths; the cast throws
            // if the current application is another type.
            App app = (App)System.Windows.Application.Current;
            Settings settings = SplashScreen.Settings;
            UpdateDatastoreName(settings);
            var directories = new[]
            {
                settings.PathArchive,
                settings.PathExports,
                settings.PathQueue,
                settings.PathReports,
                app.PulseQueuePath,
                settings.PathAppDownloads,
                settings.PathDeviceDownloads,
                app.DownloadWip,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LOCAL_FOLDER_NAME),
            };

            foreach (string directory in directories)
            {
                // CreateDirectory also creates missing parent folders and does nothing for one
                // that exists; a null or empty entry throws, which ends the state through
                // HandleFileException.
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Check if all app files are available.
        /// </summary>
        private IEnumerable<string> CheckWriteAccessForFilesAndDirectories()
        {
            // Collects the path of each directory or file that fails its check, so the list holds
            // failures only.
            var checkedFolderes = new List<string>();
            App app = (App)System.Windows.Application.Current;

            // Directories checked for write permission; the folder of the per-user
            // roaming-and-local config file is among them.
            var pathesForDirectories = new[]
            {
                app.DataLocation,
                SplashScreen.Settings.PathArchive,
                SplashScreen.Settings.PathExports,
                SplashScreen.Settings.PathQueue,
                SplashScreen.Settings.PathReports,
                SplashScreen.Settings.PathShareFolder,
                SplashScreen.Settings.PathDeviceDownloads,
                app.PulseQueuePath,
                app.DownloadWip,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LOCAL_FOLDER_NAME),
                Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath)
            };

            // Null or empty paths are dropped before checking, so a setting that is not set is
            // never reported.
            checkedFolderes.AddRange(pathesForDirectories.Where(p => !string.IsNullOrEmpty(p)).
                Where(p => !FileHelper.CheckWritePermissionsForDirectory(p)));

            var pathsForFiles = new[]
            {
                app.DataLocation,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LOCAL_FOLDER_NAME),
            };

            // Checks each file directly inside these two folders; GetFiles does not recurse and
            // throws if a folder is missing, and any path ending in the log file name, such as
            // oldDPNCheckLogfile.txt, is skipped.
            checkedFolderes.AddRange(pathsForFiles.
                Where(p => !string.IsNullOrEmpty(p)).
                SelectMany(Directory.GetFiles).
                Where(p => !p.EndsWith(LOG_FILE) && !FileHelper.CheckFileWriteAccess(p)));

            // Single files that must stay writable, the per-user config file included.
            var filesPathes = new[]
            {
                SplashScreen.Settings.PathPhysicianProfiles,
                SplashScreen.Settings.PathTechnicians,
                SplashScreen.Settings.PathInterpretationLib,
                SplashScreen.Settings.PathNormalLimits,
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath
            };

            checkedFolderes.AddRange(filesPathes.
                Where(p => !string.IsNullOrEmpty(p)).
                Where(p => !FileHelper.CheckFileWriteAccess(p)));

            return checkedFolderes;
        }

        private Settings InitializeSettingForShareComponents()
        {
           App app = (App)System.Windows.Application.Current;

            // A missing key reads as null, and "yes".Equals(null) is false, so an absent key turns
            // its flag off just like "no" does.
            if (YES_CONFIG_VALUE.Equals(ConfigurationManager.AppSettings[SHARE_COMPLITED_STUDIES], StringComparison.InvariantCultureIgnoreCase))
            {
                app.Settings.IsArchiveShared = true;
            }
            else
            {
                app.Settings.IsArchiveShared = false;
            }

            if (YES_CONFIG_VALUE.Equals(ConfigurationManager.AppSettings[SHARE_LIST_OF_PHYSITIANS], StringComparison.InvariantCultureIgnoreCase))
            {
                app.Settings.IsPhyProfilesShared = true;
            }
            else
            {
                app.Settings.IsPhyProfilesShared = false;
            }

            if (YES_CONFIG_VALUE.Equals(ConfigurationManager.AppSettings[SHARE_LIST_OF_TECHNICIANS], StringComparison.InvariantCultureIgnoreCase))
            {
                app.Settings.IsTechniciansShared = true;
            }
            else
            {
                app.Settings.IsTechniciansShared = false;
            }

            if (YES_CONFIG_VALUE.Equals(ConfigurationManager.AppSettings[SHARE_NOTES_COLLECTION], StringComparison.InvariantCultureIgnoreCase))
            {
                app.Settings.IsInterpretShared = true;
            }
            else
            {
                app.Settings.IsInterpretShared = false;
            }

            if (YES_CONFIG_VALUE.Equals(ConfigurationManager.AppSettings[SHARE_NORMAL_LIMITS], StringComparison.InvariantCultureIgnoreCase))
            {
                app.Settings.IsNormalLimitsShared = true;
            }
            else
            {
                app.Settings.IsNormalLimitsShared = false;
            }

            // Saved once, after all five flags have been set; the same Settings object is
            // returned.
            app.Settings.Save();

            return app.Settings;
        }
    }
}
