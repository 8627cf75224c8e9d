using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NLog;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.ClassLibrary.HL7MessageHandler;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLReportLib;
using Renrerio.ClassLibrary.StudyContainerLib;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// The main page: pending studies (queue folder) and history (archive folder) in one tree, the
    /// selected study in PageStudyInfo, and the study jobs: complete (move to the archive), publish
    /// the PDF report, export to the EHR.
    /// </summary>
    public partial class TestManagerPage : Page, ITestManagerPage
    {
        private static readonly Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");
        private readonly ITestManagerPageViewModel viewModel;
        private readonly IStudyService studyService;
        private readonly IStudyUploadService studyUploadService;
        private StudyContainer selectedStudy;
        private DateTime populatedOn;

        public TestManagerPage(ITestManagerPageViewModel viewModel, IStudyService studyService, IStudyUploadService studyUploadService)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            this.studyService = studyService;
            this.studyUploadService = studyUploadService;
            // Studies added to or removed from the pending list (device import, completion) follow in its tree.
            App.PendingDataManager.SearchItemAction += (sender, e) => viewModel.SearchPendingItems((SearchData)e.ActionItem, e.EventType, pendingItems);
            Loaded += (sender, e) =>
            {
                PopulatePendingItems();
                PopulateLocalModeHistoryItems();
            };
        }

        private static App App => (App)Application.Current;

        public MemoryMap SelectedDPNMap { get; set; }

        public void PopulatePendingItems()
        {
            pendingItems.Items.Clear();
            foreach (SearchData item in App.PendingDataManager.OrderByDescending(item => item.TestOn))
            {
                pendingItems.Items.Add(new TreeViewItem { Header = studyService.GetTreeItemHeader(item, false), Tag = item, FontWeight = FontWeights.Normal });
            }
        }

        /// <summary>
        /// History: the archived studies of the settings' period, one node per test day.
        /// </summary>
        public void PopulateLocalModeHistoryItems()
        {
            populatedOn = DateTime.Today;
            historyItems.Items.Clear();
            HistoryPeriod period = App.Settings.HistoryPeriod;
            DateTime from = period == HistoryPeriod.Last10Days ? DateTime.Today.AddDays(-10)
                : period == HistoryPeriod.Last30Days ? DateTime.Today.AddDays(-30) : DateTime.MinValue;
            foreach (var day in App.ArchiveDataManager.Where(item => item.TestOn >= from).GroupBy(item => item.TestOn.Date).OrderByDescending(g => g.Key))
            {
                var dayItem = new TreeViewItem { Header = day.Key.ToString(App.Settings.DateFormat), FontWeight = FontWeights.Normal };
                foreach (SearchData item in day.OrderByDescending(item => item.TestOn))
                {
                    dayItem.Items.Add(new TreeViewItem { Header = studyService.GetTreeItemHeader(item, true), Tag = item });
                }

                historyItems.Items.Add(dayItem);
            }
        }

        public void HideOfHistoryItems()
        {
            historyItems.Items.Clear();
        }

        /// <summary>
        /// Asks whether the study on screen, when edited, is saved before another one replaces it.
        /// </summary>
        public void QueryUserSave()
        {
            MemoryMap map = SelectedDPNMap;
            if (map == null || selectedStudy == null || !selectedStudy.IsDirty)
            {
                return;
            }

            bool save = Dispatcher.Invoke(() => new PopupInformation(App.FindResource("m_SaveChangesMessage").ToString(), App.FindResource("m_DPNStore").ToString(),
                MessageBoxButton.YesNo, MessageBoxImage.Question).ShowDialog() == true);
            if (save)
            {
                (map.IsCompleted ? App.ArchiveDataManager : App.PendingDataManager).UpdateMemMap(map, selectedStudy);
                map.Save(true);
                selectedStudy.IsDirty = false;
            }
        }

        /// <summary>
        /// After midnight the history is rebuilt so its day nodes and period move on.
        /// </summary>
        public void RunCheckAndUpdateTodayTask()
        {
            if (populatedOn != DateTime.Today)
            {
                Dispatcher.Invoke(PopulateLocalModeHistoryItems);
            }
        }

        /// <summary>
        /// A change in the archive folder (a FileSystemEventArgs from its watcher) reloads the
        /// archive and the history.
        /// </summary>
        public void ProcessArchiveWatcherEvent(object fwEvent)
        {
            if (fwEvent is FileSystemEventArgs args)
            {
                defaultLogger.Info($"Archive {args.ChangeType}: {LogHelper.EncryptFileName(args.Name)}");
            }

            App.ArchiveDataManager.Refresh(App.ArchiveDataManager.Folder, null, null);
            Dispatcher.Invoke(PopulateLocalModeHistoryItems);
        }

        /// <summary>
        /// Moves the study into the archive folder (or saves it there again) and returns its new path;
        /// a study in the archive is uploaded to the cloud (when the settings ask for it).
        /// </summary>
        public string GenerateNewPath(MemoryMap map, bool isOld, bool isUpdateNavigationTree = true, bool isMerged = false)
        {
            string selectedFilePath = map.FilePath;
            string newFilePath = Path.Combine(App.Settings.PathArchive, map.FileName);
            Directory.CreateDirectory(App.Settings.PathArchive);
            viewModel.GenerateNewPath(map, selectedFilePath, newFilePath, map.FileName, isOld, isMerged);
            studyUploadService.MarkStudyForUpload(map);
            Task.Run(() => studyUploadService.SyncStudiesNeedingUpload(App.Settings));

            SearchData pending = App.PendingDataManager.Find(map.FileName, false);
            if (pending != null)
            {
                App.PendingDataManager.Remove(pending);
                pending.SourceFile = Path.GetFileName(newFilePath);
                App.ArchiveDataManager.Insert(0, pending);
            }

            if (isUpdateNavigationTree)
            {
                Dispatcher.Invoke(() =>
                {
                    PopulatePendingItems();
                    PopulateLocalModeHistoryItems();
                });
            }

            return newFilePath;
        }

        public Task<string?> GenerateNewPathAsync(MemoryMap map)
        {
            return Task.Run<string?>(() => GenerateNewPath(map, false));
        }

        /// <summary>
        /// Writes the study's PDF report into the reports folder, and opens it when asked.
        /// </summary>
        public Task<string?> PublishStudyReportAsync(MemoryMap map, StudyContainer study, bool doOpenFileInBrowser = true)
        {
            return Task.Run<string?>(() =>
            {
                Settings settings = App.Settings;
                Directory.CreateDirectory(settings.PathReports);
                PdfReportGenerator generator = Services.StudyService.CreateReportGenerator(map, study, settings);
                generator.Generate();
                defaultLogger.Info("Published report " + LogHelper.EncryptFileName(map.FileName));
                if (doOpenFileInBrowser)
                {
                    Process.Start(generator.ReportName);
                }

                return generator.ReportName;
            });
        }

        /// <summary>
        /// Export to the EHR: the study's data and its PDF report (Base64) as an HL7 message file in
        /// the exports folder.
        /// </summary>
        public async Task ExportEmrAsync(MemoryMap map)
        {
            Settings settings = App.Settings;
            StudyContainer study = DataManager.FillStudyContainer(map, settings.IsTemperatureCompensationEnabled);
            study.ExtData = map;
            string pdfPath = await PublishStudyReportAsync(map, study, false).ConfigureAwait(false);
            var data = new EMRExportData(map, settings.PathTechnicians, settings.PathPhysicianProfiles, settings.NormalLimits.NormalLimitsType);
            string name = Path.GetFileName(pdfPath);
            var handler = new HL7MessageHandlerBase(data, name, Convert.ToBase64String(File.ReadAllBytes(pdfPath)));
            handler.SaveFile(Path.Combine(settings.PathExports, Path.ChangeExtension(map.FileName, ".hl7")), false);
            defaultLogger.Info("Exported study " + LogHelper.EncryptFileName(map.FileName));
        }

        /// <summary>
        /// Selects the tree item of a study (a new test from the device).
        /// </summary>
        public void SelectItem(SearchData item)
        {
            TreeViewItem found = pendingItems.Items.OfType<TreeViewItem>().FirstOrDefault(t => t.Tag is SearchData data && data.SourceFile == item.SourceFile);
            if (found != null)
            {
                found.IsSelected = true;
            }
        }

        /// <summary>
        /// The date of the patient's (same ID) latest archived study before this one; null if none.
        /// </summary>
        public static DateTime? GetPreviousStudyDate(MemoryMap map)
        {
            string id = map.PktSubject.Id.Trim();
            return App.ArchiveDataManager.Where(item => item.Id == id && item.TestOn < map.StudyDate)
                .Select(item => (DateTime?)item.TestOn).DefaultIfEmpty(null).Max();
        }

        private void TvStudies_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!((e.NewValue as TreeViewItem)?.Tag is SearchData item))
            {
                return;
            }

            QueryUserSave();
            DataManager dataManager = pendingItems.Items.Contains(e.NewValue) ? App.PendingDataManager : App.ArchiveDataManager;
            try
            {
                var map = new MemoryMap(Path.Combine(dataManager.Folder, item.SourceFile), false);
                selectedStudy = DataManager.FillStudyContainer(map, App.Settings.IsTemperatureCompensationEnabled);
                selectedStudy.ExtData = map;
                SelectedDPNMap = map;
                frameStudy.Navigate(new PageStudyInfo(selectedStudy));
            }
            catch (Exception ex)
            {
                defaultLogger.Error(ex, "Unable to open study");
                new PopupInformation($"{App.FindResource("m_MissingStudyContent")} - {ex.Message}", App.FindResource("m_DPNStore").ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog();
            }
        }

        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDPNMap != null && !SelectedDPNMap.IsCompleted)
            {
                App.PendingDataManager.UpdateMemMap(SelectedDPNMap, selectedStudy);
                SelectedDPNMap.Save(true);
                selectedStudy.IsDirty = false;
                SelectedDPNMap = new MemoryMap(GenerateNewPath(SelectedDPNMap, false), false);
            }
        }

        private async void BtnReport_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDPNMap != null)
            {
                await PublishStudyReportAsync(SelectedDPNMap, selectedStudy).ConfigureAwait(true);
            }
        }

        private async void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDPNMap != null)
            {
                await ExportEmrAsync(SelectedDPNMap).ConfigureAwait(true);
            }
        }
    }
}
