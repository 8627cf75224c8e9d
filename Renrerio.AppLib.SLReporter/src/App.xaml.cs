/*
 * Starts the reporter. OnStartup resolves the data location from app.config, loads the settings
 * file and the culture, then shows the splash screen; the splash screen is given this App as its
 * loading entity, and StartLoadingAsync fills the shared profiles, technicians, snippets and data
 * managers. After the optional login it migrates the upload database, builds the study services
 * and the main window, and starts a background cloud sync. It then connects the file watchers to a
 * task manager and sets up a network-loss watcher. Other windows read the shared state through
 * App's properties and its IApplicationService getters, which are null until the splash screen's
 * loading has run.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using DPNCheck.Repository;
using DPNCheck.Repository.Repositories;
using DPNCheck.Repository.Services;
using Microsoft.EntityFrameworkCore;
using NLog;
using Renrerio.AppLib.SLReporter.Comparators;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Services;
using Renrerio.AppLib.SLReporter.Watchers;
using Renrerio.AppLib.SysCoreLib;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// The program's start: reads app.config and the settings file, runs the splash screen's loading
    /// states, asks for the login when user security is on, then opens the main window.
    /// </summary>
    public partial class App : Application, IApplicationService, IResourceLoadingEntity
    {
        /// <summary>
        /// Key of the appSettings entry naming the data location; when the entry is absent, the
        /// settings' default private folder is used.
        /// </summary>
        private const string CONFIG_DATALOCATION = "DataLocation";
        /// <summary>
        /// The settings XML file is read from the data location, not from the program folder.
        /// </summary>
        private const string XML_FILE_SETTINGS = "SLReporterStng.xml";

        private static readonly Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");

        /// <summary>
        /// Kept in a field so the three watchers stay referenced while the app runs.
        /// </summary>
        private FileSystemWatcher[] watchers;

        /// <summary>
        /// Culture of the user interface, from the settings' language and date format.
        /// </summary>
        public static CultureInfo Language { get; set; } = CultureInfo.CurrentCulture;

        public Settings Settings { get; private set; }
        public string DataLocation { get; private set; }
        /// <summary>
        /// Both of these are subfolders of the data location, derived in OnStartup; they are not
        /// created there.
        /// </summary>
        public string PulseQueuePath { get; private set; }
        public string DownloadWip { get; private set; }
        public bool IsDeviceConnected { get; set; }

        /// <summary>
        /// These five are null until StartLoadingAsync has run, and they are assigned on a pool
        /// thread.
        /// </summary>
        public PhyProfiles PhysicianProfiles { get; private set; }
        public Technicians Technicians { get; private set; }
        public TextSnippets Snippets { get; set; }
        public DataManager PendingDataManager { get; private set; }
        public DataManager ArchiveDataManager { get; private set; }

        /// <summary>
        /// The one page handler kept on PhysicianProfiles / Technicians (see PageStudyInfo).
        /// </summary>
        public PropertyChangedEventHandler PhyProfileHander { get; set; }
        public PropertyChangedEventHandler TechnicianHander { get; set; }

        public int DeviceSerialNbr { get; set; }
        /// <summary>
        /// Major is cast to byte, so values above 255 wrap: a major version of 258 gives 2.
        /// </summary>
        public byte ClientMajorRev => (byte)AssemblyAttributes.AssemblyVersion.Major;
        public byte ClientMinorRev => (byte)AssemblyAttributes.AssemblyVersion.Minor;
        public int ClientBuild => AssemblyAttributes.AssemblyVersion.Build;

        /// <summary>
        /// Null when MainWindow is not a WindowMain, for example before OnStartup assigns it.
        /// </summary>
        WindowMain IApplicationService.MainWindow => MainWindow as WindowMain;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The data location holds the settings file; the private folder defaults to it.
            DataLocation = ConfigurationManager.AppSettings[CONFIG_DATALOCATION] ?? Settings.DefaultPrivateFolder;
            // Assigned before new Settings(...) runs, so the default in force while the settings
            // file loads is the resolved data location.
            Settings.DefaultPrivateFolder = DataLocation;
            PulseQueuePath = Path.Combine(DataLocation, "pulsequeue");
            DownloadWip = Path.Combine(DataLocation, "downloadwip");
            Settings = new Settings(Path.Combine(DataLocation, XML_FILE_SETTINGS));

            // Without a language, Language stays the current culture and DateFormat is not
            // applied. A new CultureInfo is writable, so setting ShortDatePattern on it works; for
            // example "en-US" with "dd.MM.yyyy" shows short dates with the day first.
            if (!string.IsNullOrEmpty(Settings.SelectLanguage))
            {
                Language = new CultureInfo(Settings.SelectLanguage);
                Language.DateTimeFormat.ShortDatePattern = Settings.DateFormat;
            }

            // Sets both the formatting culture and the UI resource culture of this thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = Language;
            defaultLogger.Info("DPNCheck Reporter started, data location " + DataLocation);

            // ShowDialog returns a nullable bool, so both false and null end the app here.
            if (new SplashScreen(this).ShowDialog() != true)
            {
                defaultLogger.Info("Start cancelled or failed");
                Shutdown();
                return;
            }

            // The login's lock (three failures, SecuritySettings.TryToLoginCount) stays in force.
            if (SecuritySettings.GetInstance().IsUserSecurityOn)
            {
                var login = new DialogLogin();
                if (!login.IsBlocked)
                {
                    login.ShowDialog();
                }

                if (!login.IsAuthorized)
                {
                    Shutdown();
                    return;
                }
            }

            var dispatcher = new ApplicationDispatcher();
            var fileWrapper = new FileWrapper();
            var fileHelper = new FileHelper(fileWrapper);
            var clock = new Clock();
            // Created before the study service, which takes it, and before the window is shown;
            // the database migration inside runs on this UI thread.
            IStudyUploadService studyUploadService = CreateStudyUploadService();
            var studyService = new StudyService(this, dispatcher, fileHelper, clock, new DateComparator(clock), new SettingsService(), studyUploadService);
            var main = new WindowMain(new TestManagerPage(new TestManagerPageViewModel(studyService, dispatcher, fileHelper, fileWrapper), studyService, studyUploadService));
            MainWindow = main;
            // From here on, closing the main window ends the application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            main.Show();
            // Not awaited and run on a pool thread, so the window opens without waiting for the
            // sync.
            Task.Run(() => studyUploadService.SyncStudiesNeedingUpload(Settings));

            // Device import (USB buffers) and the file watchers' reloads run through the task manager.
            var taskManager = new TaskManager(this, studyService, new StudyServiceHelper(this, studyUploadService, fileHelper, new MemoryMapHelper()));
            // The profiles and technicians paths name files, so Watch splits each into its folder
            // and file name and watches only that file.
            watchers = new[]
            {
                Watch(Path.Combine(Settings.PathArchive, "*.nmx"), TaskCmd.FileWatcherEvent, taskManager),
                Watch(Settings.PathPhysicianProfiles, TaskCmd.PhyProfilesWatcherEvent, taskManager),
                Watch(Settings.PathTechnicians, TaskCmd.TechniciansWatcherEvent, taskManager),
            };
            // Started only after the watchers are registered.
            taskManager.Start();

            // The data folders may be network shares: their loss is reported.
            var networkLostWatcher = new NetworkLostWatcher();
            // Only these two folders are tracked.
            networkLostWatcher.RegisterPathForTracking(Settings.PathShareFolder);
            networkLostWatcher.RegisterPathForTracking(Settings.PathPrivateFolder);
            networkLostWatcher.NetworkAvailabilityChanged += (sender, args) =>
            {
                if (networkLostWatcher.IsConnectionLost)
                {
                    // The event may come from another thread, so the popup is shown through the UI
                    // dispatcher; both paths are listed whichever one was lost.
                    Dispatcher.Invoke(() => new PopupInformation($"{FindResource("m_FolderDoesNotExist")}{Environment.NewLine}{Settings.PathShareFolder}{Environment.NewLine}{Settings.PathPrivateFolder}",
                        FindResource("m_DPNStore").ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog());
                }
            };
            networkLostWatcher.Start();
        }

        /// <summary>
        /// Hands each change of the files matching pathAndFilter (folder and name or pattern) to the task manager.
        /// </summary>
        private static FileSystemWatcher Watch(string pathAndFilter, TaskCmd taskCmd, ITaskManager taskManager)
        {
            // For example "C:\Data\Archive\*.nmx" gives the folder "C:\Data\Archive" and the
            // filter "*.nmx". FileSystemWatcher throws for a folder that does not exist, which
            // would end OnStartup.
            var watcher = new FileSystemWatcher(Path.GetDirectoryName(pathAndFilter), Path.GetFileName(pathAndFilter));
            // Each event becomes a TaskRequest carrying its event args, and the task manager does
            // the work of handling it.
            FileSystemEventHandler enqueue = (sender, e) => taskManager.Enqueue(new TaskRequest(taskCmd, e));
            watcher.Created += enqueue;
            watcher.Changed += enqueue;
            watcher.Deleted += enqueue;
            // Renamed takes a RenamedEventHandler, so the FileSystemEventHandler is wrapped in a
            // lambda; RenamedEventArgs derives from FileSystemEventArgs.
            watcher.Renamed += (sender, e) => enqueue(sender, e);
            // No events are raised before this is set.
            watcher.EnableRaisingEvents = true;
            return watcher;
        }

        /// <summary>
        /// The cloud upload chain: study uploads kept in the SQLite database of the data location
        /// (migrated here), sent through the cloud client (app.config CloudBaseAddress).
        /// </summary>
        private IStudyUploadService CreateStudyUploadService()
        {
            // The database file is dpncheck.db in the data location; these options are passed on
            // to the repository.
            var dbOptions = new DbContextOptionsBuilder<DataContext>().UseSqlite($"Data Source={Path.Combine(DataLocation, "dpncheck.db")}");
            using (var context = new DataContext(dbOptions.Options))
            {
                // Creates the file if it is missing and applies pending migrations in id order,
                // starting with CreateStudyUploads on a new database. The context is disposed at
                // once, and the repository receives the options rather than this context.
                context.Database.Migrate();
            }

            var loggerService = new LoggerService();
            var httpService = new HttpService();
            // Not awaited; it uses the same HttpService that the cloud sync uses.
            Task.Run(() => new VersionReportingService(loggerService, httpService, this).LogCloudApiVersion());
            var studyUploadService = new StudyUploadService(new StudyUploadRepository(dbOptions), loggerService, this,
                new CloudSyncService(httpService, loggerService), new DateFormatterService());
            // Logs the studies still to upload; OnStartup starts the actual sync after the window
            // opens.
            studyUploadService.LogStudiesNeedingUpload();
            return studyUploadService;
        }

        /// <summary>
        /// Loads what the screens share (InitResourcesState): profiles, technicians, snippets and
        /// the pending and archived studies.
        /// </summary>
        public Task StartLoadingAsync()
        {
            // An exception in any of the loads faults the returned task, and the properties after
            // the failing one stay unset.
            return Task.Run(() =>
            {
                PhysicianProfiles = new PhyProfiles(Settings.PathPhysicianProfiles);
                Technicians = new Technicians(Settings.PathTechnicians);
                Snippets = new TextSnippets(Settings.PathInterpretationLib);
                PendingDataManager = new DataManager(Settings.PathQueue);
                ArchiveDataManager = new DataManager(Settings.PathArchive);
            });
        }

        /// <summary>
        /// These getters return the current properties, which are null before loading.
        /// </summary>
        public DataManager GetPendingDataManager() => PendingDataManager;

        public DataManager GetArchiveDataManager() => ArchiveDataManager;

        public Settings GetCurrentSettings() => Settings;

        /// <summary>
        /// Null until the main window is a WindowMain.
        /// </summary>
        public ITestManagerPage GetTestManagerPage() => (MainWindow as WindowMain)?.PageTestMgr;

        /// <summary>
        /// Uses the settings passed in, not App.Settings.
        /// </summary>
        public ParameterNormalLimit GetAmplitudeNormalLimit(Settings settings, int fwRevMajor, GenDevice getGenDevice) =>
            settings.NormalLimits.GetAmplitudeNormalLimit(fwRevMajor, getGenDevice);

        public ParameterNormalLimit GetConductionVelocityNormalLimit(Settings settings, int fwRevMajor, GenDevice getGenDevice) =>
            settings.NormalLimits.GetConductionVelocityNormalLimit(fwRevMajor, getGenDevice);
    }
}
