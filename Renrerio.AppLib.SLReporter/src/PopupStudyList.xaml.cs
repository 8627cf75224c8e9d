/*
 * Shows a study list window that gathers studies from the application's archive and pending data
 * managers and filters them by the search type chosen at construction. That type is a value picked
 * from a combo box (ID, name, physician, practice or technician), a date range, or all studies.
 * Every path ends in PopulateGrid, which turns each study with at least one usable left or right
 * test into a grid row, newest first. Selecting a row fills the detail panel, and buttons open or
 * regenerate the study's PDF report, export it to EMR through the parent window's test manager
 * page, or write the whole grid to a file. The field srchItems is shared between grid filling and
 * list export. The async handlers resume with ConfigureAwait(false), so their dialogs and resource
 * lookups go through the Dispatcher.
 */
using Renrerio.AppLib.SLReporter.Comparators;
using Renrerio.AppLib.SLReporter.Enums;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NLog;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using StudyContainer = Renrerio.ClassLibrary.StudyContainerLib.StudyContainer;
using System.Configuration;
using Renrerio.ClassLibrary.StudyContainerLib;
using System.Windows.Forms;
using Renrerio.DataContracts;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PopupStudyList.xaml
    /// </summary>
    public partial class PopupStudyList : Window
    {
        /// <summary>
        /// Messages with a plain study file name go to UnsafeLogger, while SafeLogger gets the same
        /// message with the name passed through LogHelper.EncryptFileName.
        /// </summary>
        private static Logger safeLogger = LogHelper.GetLogger("SafeLogger");
        private static Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");

        private const string DATETIME_FORMAT = "ddMMyyyyHHmmss";
        private const string ID_LABEL = "ID:";

        private const string VALUE_NOT_SET_DEFAULT_TEXT = "--";
        private const string AMP_CV_FORMAT = "0.0";

        private const string XML_FILE_SETTINGS = "SLReporterStng.xml";
        private const string CONFIGURATION_DATALOCATION_PROPERTY = "DataLocation";

        private const string CYES = "yes";
        private const string SETTING_EXPORT_LIST = "ExportList";

        /// <summary>
        /// Wires the handlers and configures the export button before SetUpSearch runs, because
        /// SetUpSearch may already fill the grid and select its first row.
        /// </summary>
        public PopupStudyList(SearchType typeSrch, WindowMain parent)
        {
            InitializeComponent();
            Closed += PopupStudyList_Closed;
            dgStudies.SelectionChanged += DgStudies_SelectionChanged;
            btnListExport.Click += BtnListExport_Click;

            // Stays disabled until DgStudies_SelectionChanged sees a selected row with a map.
            ShowReportButton.IsEnabled = false;
            caller = parent;

            // The list export button shows only when the ExportList app setting equals "yes",
            // compared case-insensitively, so a missing setting leaves it hidden.
            btnListExport.Visibility = Visibility.Hidden;
            if (CYES.Equals(ConfigurationManager.AppSettings[SETTING_EXPORT_LIST], StringComparison.InvariantCultureIgnoreCase))
            {
                btnListExport.Visibility = Visibility.Visible;
            }

            SetUpSearch(typeSrch);
        }

        /// <summary>
        /// Set once by SetUpSearch and read again by CmbItems_SelectionChanged to choose the filter
        /// predicate there.
        /// </summary>
        internal SearchType TypeSrch;

        /// <summary>
        /// Distinct uses the default case-sensitive comparison, so "Dr A" and "dr a" are both
        /// offered, although the physician, practice and technician filters later compare in lower
        /// case and match both.
        /// </summary>
        private static IEnumerable<string> GetSearchItem(IEnumerable<StudyListModel> list, Func<StudyListModel, string> predicat)
        {
            return list.Select(predicat).Distinct().ToArray();
        }

        /// <summary>
        /// Newest-first list of the studies most recently considered, rebuilt by
        /// FilterStudyListModels and PopulateGrid and set to null when the combo loses its
        /// selection. It can include studies that produced no grid row, and BtnListExport_Click
        /// refuses to export when it is null or empty.
        /// </summary>
        private IList<StudyListModel> srchItems;
        /// <summary>
        /// Parent window; its PageTestMgr performs EMR export and report regeneration, and its
        /// PopupNcsResults reference is cleared when this window closes.
        /// </summary>
        private WindowMain caller;

        #region Sorting

        /// <summary>
        /// Replaces the DataGrid's built-in sort: the handler toggles the column direction itself
        /// and installs a custom comparer on the grid's default collection view.
        /// </summary>
        private void DataGrid_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            // The default view of the List set as ItemsSource is a ListCollectionView, which is
            // what makes CustomSort available.
            var lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(dgStudies.ItemsSource);

            // A column that has never been sorted has a null SortDirection and takes the else
            // branch, so the first click sorts ascending and each later click flips the direction.
            if (e.Column != null && e.Column.CanUserSort)
            {
                if (e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    // An NcsResults built with a direction flag (false here, for descending) and
                    // the column's sort member path serves as the comparer.
                    lcv.CustomSort = new NcsResults(false, e.Column.SortMemberPath.ToString());
                    e.Column.SortDirection = ListSortDirection.Descending;
                }                    
                else
                {
                    lcv.CustomSort = new NcsResults(true, e.Column.SortMemberPath.ToString());
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }

                // Marking the event handled stops the DataGrid from applying its own sort on top
                // of the custom one.
                e.Handled = true;
            }

        }

        #endregion

        #region Setup

        /// <summary>
        /// Builds the combo entries from only those studies that have a usable test, so each
        /// offered value leads to at least one row.
        /// </summary>
        private void SetUpSearch(SearchType searchType)
        {
            TypeSrch = searchType;

            App context = (App)Application.Current;

            // Pending studies are marked IsNew, and each model keeps its own data manager so the
            // source folder can be resolved per study.
            IEnumerable<StudyListModel> archived = context.ArchiveDataManager.Select(searchItem =>
                    new StudyListModel
                    {
                        StudyData = searchItem,
                        DataManager = context.ArchiveDataManager
                    }
                );

            IEnumerable<StudyListModel> pending = context.PendingDataManager.Select(searchItem =>
                    new StudyListModel
                    {
                        StudyData = searchItem,
                        DataManager = context.PendingDataManager,
                        IsNew = true
                    }
                );

            // Newest TestOn first; FilterStudyListModels keeps this order in its result.
            List<StudyListModel> collection = archived.Concat(pending).OrderByDescending(searchItem => searchItem.StudyData.TestOn).ToList();

            // Runs for every search type, so it also loads each usable study's data and sets
            // srchItems, even for date range and all, which do not use the returned set.
            LinkedList<StudyListModel> validDataSet = FilterStudyListModels(collection);

            switch (TypeSrch)
            {
                case SearchType.ById:

                    // The ID list gets no default content, so a blank ID appears as an empty combo
                    // entry.
                    IEnumerable<string> ids  = GetSearchItem(validDataSet, ncsItem => ncsItem.StudyData.Id);
                    
                    SetUpSearchCommon(
                        label: ID_LABEL,
                        cmbItemsMinWidth: 120,
                        items: ids);

                    break;

                case SearchType.ByName:

                    // Studies whose last name is blank are left out, and each entry reads "Last,
                    // First", or just "Last" when the first name is empty;
                    // CmbItems_SelectionChanged splits this text back on the comma.
                    IEnumerable<string> names = GetSearchItem(
                        list: validDataSet.Where(searchItem => searchItem.StudyData.LastName.Trim().Length > 0),
                        predicat: ncsItem => ncsItem.StudyData.LastName + (ncsItem.StudyData.FirstName.Length > 0 ? ", " + ncsItem.StudyData.FirstName : string.Empty));

                    SetUpSearchCommon(
                        label: (string)FindResource("m_Name") + ":",
                        cmbItemsMinWidth: 175,
                        items: names);

                    break;

                case SearchType.ByPhysician:

                    IEnumerable<string> physicians = GetSearchItem(validDataSet, ncsItem => ncsItem.StudyData.Physician);

                    // Blank physician values show as the localized N/A text, which
                    // CmbItems_SelectionChanged turns back into an empty string before filtering.
                    SetUpSearchCommon(
                        label: (string)FindResource("m_PhysicianColon"),
                        cmbItemsMinWidth: 175,
                        items: physicians,
                        defaultContent: (string)FindResource("m_N_A"));

                    break;

                case SearchType.ByPractice:

                    IEnumerable<string> practices = GetSearchItem(validDataSet, ncsItem => ncsItem.StudyData.Practice);

                    SetUpSearchCommon(
                        label: (string)FindResource("m_PracticeColon"),
                        cmbItemsMinWidth: 175,
                        items: practices,
                        defaultContent: (string)FindResource("m_N_A"));

                    break;

                // Date range and all searches hide the combo box and fill the grid directly,
                // without a combo selection.
                case SearchType.ByDateRange:

                    SetUpSearchByDateRange();

                    break;

                case SearchType.ByTechnician:

                    IEnumerable<string> technicians = GetSearchItem(validDataSet, ncsItem => ncsItem.StudyData.Technician);

                    SetUpSearchCommon(
                        label: (string)FindResource("m_TechnicianColon"),
                        cmbItemsMinWidth: 175,
                        items: technicians,
                        defaultContent: (string)FindResource("m_N_A"));

                    break;

                case SearchType.All:

                    SetUpSearchByAll();

                    break;
            }
        }

        #region EMR

        /// <summary>
        /// Does nothing unless the selected row is an NcsResults with a map and the parent window
        /// has a test manager page.
        /// </summary>
        private async void BtnEMR_Click(object sender, RoutedEventArgs e)
        {
            MemoryMap exportedMap = null;
            try
            {
                // exportedMap is set before the export starts so the catch block can log its file
                // name; if the failure comes earlier it is still null and the log shows an empty
                // name.
                if ((dgStudies.SelectedItem is NcsResults listItem) && (listItem.Map != null))
                {
                    ITestManagerPage pageTestManager = caller?.PageTestMgr;

                    if (pageTestManager != null)
                    {
                        var memoryMap = pageTestManager.SelectedDPNMap;
                        // The page's selected map is swapped to this study only for the export and
                        // restored afterwards, also when the export throws.
                        exportedMap = pageTestManager.SelectedDPNMap = listItem.Map;

                        try
                        {
                            await pageTestManager.ExportEmrAsync(exportedMap).ConfigureAwait(false);
                        }
                        finally
                        {
                            pageTestManager.SelectedDPNMap = memoryMap;
                        }
                        // The await above resumes off the UI thread, so the history refresh on the
                        // page is marshalled back through the Dispatcher.
                        Application.Current.Dispatcher.Invoke(pageTestManager.PopulateLocalModeHistoryItems);
                    }
                }
            }

            catch (Exception ex)
            {
                // The plain file name goes only to the unsafe log. The safe log gets the name
                // through EncryptFileName. The user is told through the Dispatcher, as the export
                // may have ended off the UI thread.
                unsafeLogger.Info($"Study File Name {exportedMap?.FileName}, Export is failed");
                safeLogger.Info($"Study File Name {LogHelper.EncryptFileName(exportedMap?.FileName)}, Export is failed");
                Application.Current.Dispatcher.Invoke(() => new PopupInformation($"{FindResource("m_WriteFileFailed")} - {ex.Message}", btnExport.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog());
            }
        }

        #endregion

        /// <summary>
        /// Opens the existing PDF report for the selected study, or offers to regenerate it when
        /// none is found.
        /// </summary>
        private async void BtnRpt_Click(object sender, RoutedEventArgs e)
        {
            // Returns quietly when no row, or a row without a map, is selected.
            if (!(dgStudies.SelectedItem is NcsResults listItem) || (listItem.Map == null)) return;

            String pathReports = ((App)Application.Current).Settings.PathReports;
            // The report name is the study file name with the file path's extension removed; for a
            // map whose FileName is "s1.ext" the search below looks for "s1.pdf".
            String ncsRptName = listItem.Map.FileName.Replace(Path.GetExtension(listItem.Map.FilePath), string.Empty);

            // After this await the method may continue off the UI thread, which is why the dialogs
            // and resource lookups further down go through the Dispatcher.
            if (await FileHelper.CheckDirectoryExistsAsync(pathReports).ConfigureAwait(false))
            {
                FileInfo fileInfo = new DirectoryInfo(pathReports)
                    .GetFiles($"{ncsRptName}.pdf")
                    .FirstOrDefault();

                if (fileInfo != null)
                {
                    // The PDF path itself is started as the process, leaving the viewer choice to
                    // the system's file association; the method returns once it is launched.
                    Process rptViewer = new Process
                    {
                        StartInfo =
                        {
                            FileName = fileInfo.FullName,
                            CreateNoWindow = true
                        }
                    };

                    rptViewer.Start();
                    return;
                }
            }

            // Reached when the reports folder is missing or has no matching PDF; the Yes/No answer
            // decides whether the report is rebuilt, and a closed dialog counts as No.
            bool result = false;
            Application.Current.Dispatcher.Invoke(() => {
                result = new PopupInformation(FindResource("m_UnableFindReport").ToString(), FindResource("m_ShowReport").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question).ShowDialog().GetValueOrDefault();                
            });

            if (!result) return;

            // The full study container is built from the row's map with the current temperature
            // compensation setting, so regenerated values follow that setting.
            StudyContainer ncsFullContainer = DataManager.FillStudyContainer(
                                mapSL: listItem.Map,
                                isTemperatureCompensationEnabled: ((App)Application.Current).Settings.IsTemperatureCompensationEnabled);

            // The container carries the map as ExtData; it is replaced with the regenerated map
            // before publishing.
            ncsFullContainer.ExtData = listItem.Map;

            try
            {
                ITestManagerPage testManagerPage = caller?.PageTestMgr;

                // A missing test manager page is raised as an exception so it reaches the same
                // error dialog as publishing failures.
                if (testManagerPage == null) throw new Exception(Application.Current.Dispatcher.Invoke(() => FindResource("m_TestManagerPageMissing").ToString()));
                var currentNcsMap = testManagerPage.SelectedDPNMap;

                testManagerPage.SelectedDPNMap = listItem.Map;
                try
                {
                    // Regeneration writes to a new path. The list item, the container and the page
                    // all point at the new map before publishing, and the page selection is
                    // restored afterwards, also when publishing throws.
                    var newNcsMap = new MemoryMap(await testManagerPage.GenerateNewPathAsync(listItem.Map).ConfigureAwait(false), false);
                    ncsFullContainer.ExtData = listItem.Map = testManagerPage.SelectedDPNMap = newNcsMap;

                    await testManagerPage.PublishStudyReportAsync(newNcsMap, ncsFullContainer, true).ConfigureAwait(false);
                }
                finally
                {
                    testManagerPage.SelectedDPNMap = currentNcsMap;
                }
            }
            catch (Exception emrEx)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var msg = $"{FindResource("m_DocumentPrintFailed")} - {emrEx.Message}";
                    new PopupInformation(msg, FindResource("m_ShowReport").ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog();
                });
            }
        }

        /// <summary>
        /// Writes every current grid row to a user-chosen file, one line per row under a localized
        /// header line.
        /// </summary>
        private void BtnListExport_Click(object sender, RoutedEventArgs e)
        {
            // srchItems is null or empty when no search produced studies, and then only a warning
            // is shown.
            if ((srchItems == null) || (srchItems.Count <= 0))
            {
                new PopupInformation(FindResource("m_EmptyListNothingExport").ToString(),
                    FindResource("m_ExportList").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning).ShowDialog();
                return;
            }

            SaveFileDialog fileDialogToSave = new SaveFileDialog();
            // The settings file lives under the DataLocation app setting, falling back to the
            // default private folder when that setting is absent.
            Settings settings = new Settings(Path.Combine(ConfigurationManager.AppSettings[CONFIGURATION_DATALOCATION_PROPERTY] ??
                                    Settings.DefaultPrivateFolder, XML_FILE_SETTINGS));

            // The dialog starts in the shared folder when it exists and otherwise in the private
            // folder.
            string initialDirectory = FileHelper.CheckDirectoryExists(settings.PathShareFolder)
                ? settings.PathShareFolder
                : settings.PathPrivateFolder;

            fileDialogToSave.InitialDirectory = initialDirectory;

            // The file name of the last successful export is offered again, without its folder, so
            // the initial directory above still applies.
            if (!string.IsNullOrEmpty(Renrerio.AppLib.SLReporter.Properties.Settings.Default.PathExportList))
            {
                fileDialogToSave.FileName = Path.GetFileName(Renrerio.AppLib.SLReporter.Properties.Settings.Default.PathExportList);
            }

            fileDialogToSave.Filter = $"{FindResource("m_AttributeDialogFilterCsv")}";

            System.Windows.Forms.DialogResult saveDialogResult = fileDialogToSave.ShowDialog();

            // Cancelling the dialog or leaving the name empty ends the export without writing
            // anything.
            if ((saveDialogResult != System.Windows.Forms.DialogResult.OK) || (fileDialogToSave.FileName.Length <= 0)) return;

            string fileNameToSave = fileDialogToSave.FileName;

            try
            {
                // An existing file is deleted before being recreated; FileMode.Create would also
                // truncate it, and either step can throw into the catch below.
                if (FileHelper.CheckFileExists(fileNameToSave)) File.Delete(fileNameToSave);

                // Write data to text stream
                using (var sw = new StreamWriter(File.Open(fileNameToSave, FileMode.Create), System.Text.Encoding.Unicode))
                {
                    // Write column header to text stream
                    sw.WriteLine((string)FindResource("m_Attribute"));

                    // Write list information to text stream
                    var list = (List<NcsResults>)dgStudies.ItemsSource;
                    App context = (App)Application.Current;

                    // Each row formats itself with the application's date and time formats; the
                    // rows are written in the grid's source list order, not in any custom sort
                    // shown on screen.
                    foreach (NcsResults listItem in list)
                    {
                        sw.WriteLine(listItem.ToString(context.Settings.DateFormat, context.Settings.TimeFormat));
                    }
                }

                // The remembered path is updated only after the file is written completely, so a
                // failed export keeps the previous name.
                Renrerio.AppLib.SLReporter.Properties.Settings.Default.PathExportList = fileNameToSave;
            }
            catch (Exception ex)
            {
                new PopupInformation(
                    $"{FindResource("m_WriteFileFailed")} - {ex.Message}",
                    FindResource("m_ExportList").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error).ShowDialog();
            }

        }

        /// <summary>
        /// Shared by both date pickers; it rejects a range whose start is after its end and
        /// otherwise saves the range and reloads the grid.
        /// </summary>
        private void DtRange_SelectedDateChanged(Object sender, SelectionChangedEventArgs e)
        {
            // A cleared picker falls back to the saved date, so an empty field does not empty the
            // range.
            DateTime fromDateTime = dtpFrom.SelectedDate ?? Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate;
            DateTime toDateTime = dtpTo.SelectedDate ?? Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate;

            if (fromDateTime > toDateTime)
            {
                // Only the picker that changed is reset to its saved value; setting SelectedDate
                // raises SelectedDateChanged again, so the reset value passes back through this
                // handler.
                if (sender == dtpFrom)
                {
                    dtpFrom.SelectedDate = Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate;
                }
                else
                {
                    dtpTo.SelectedDate = Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate;
                }

                new PopupInformation($"{FindResource("m_InvalidDateRange")}.",
                    FindResource("m_Search").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error).ShowDialog();
            }
            else
            {
                // The saved dates become the fallbacks and reset values for later changes and the
                // seed values the next time a date range search opens.
                Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate = fromDateTime;
                Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate = toDateTime;
                PopulateStudyList(Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate,
                    Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate);
            }
        }

        /// <summary>
        /// Reloads the archive and pending studies on each call, so the date search reflects the
        /// data managers' current content.
        /// </summary>
        private void PopulateStudyList(DateTime dtFrom, DateTime dtTo)
        {
            App context = (App)Application.Current;

            IEnumerable<StudyListModel> archived = context.ArchiveDataManager.Select(searchItem =>
                new StudyListModel
                {
                    StudyData = searchItem,
                    DataManager = context.ArchiveDataManager
                }
            );

            IEnumerable<StudyListModel> pending = context.PendingDataManager.Select(searchItem =>
                new StudyListModel
                {
                    StudyData = searchItem,
                    DataManager = context.PendingDataManager,
                    IsNew = true
                }
            );

            // The end bound is exclusive at midnight after dtTo, so the whole To day counts: with
            // To set to a day D, a test at 23:59 on D is kept and one at 00:00 on D+1 is not.
            IEnumerable<StudyListModel> filtered = archived.Concat(pending).Where(searchItem =>
                searchItem.StudyData.TestOn >= dtFrom && searchItem.StudyData.TestOn < dtTo.AddDays(1));

            PopulateGrid(filtered);
        }

        /// <summary>
        /// Resets every detail field to the placeholder, including the amplitude and velocity
        /// fields, and empties the note.
        /// </summary>
        private void SetDgStudiesDefualtValues()
        {
            txtDate.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtName.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtPtId.Text = VALUE_NOT_SET_DEFAULT_TEXT;

            txtPtGender.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtPtAge.Text = VALUE_NOT_SET_DEFAULT_TEXT;

            txtPhysician.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtPractice.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtTechnician.Text = VALUE_NOT_SET_DEFAULT_TEXT;

            txtLeftAmp.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtLeftCV.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtRightAmp.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtRightCV.Text = VALUE_NOT_SET_DEFAULT_TEXT;

            txtInterSel.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            txtNote.Text = string.Empty;
        }

        /// <summary>
        /// Fills the detail panel from the selected row, or blanks it when the grid has no rows or
        /// the selection has no map.
        /// </summary>
        private void DgStudies_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Runs when PopulateGrid empties the grid, so the detail panel shows placeholders
            // rather than the last study.
            if (dgStudies.ItemsSource == null || dgStudies.Items.Count == 0)
            {
                SetDgStudiesDefualtValues();
                return;
            }
            
            // Only NcsResultsModel rows with a map are shown in detail, and only this branch
            // enables the report button.
            if ((dgStudies.SelectedItem is NcsResultsModel item) && (item.Map != null))
            {
                ShowReportButton.IsEnabled = true;
                txtDate.Text = item.NcsDate;

                // Missing name, physician, practice and technician show a padded placeholder, and
                // missing age a shorter one.
                const string v_emptyValue = "   --   ";
                txtName.Text = string.IsNullOrEmpty(item.Name) ? v_emptyValue : item.Name;
                txtPtId.Text = item.Id;

                txtPhysician.Text = string.IsNullOrEmpty(item.Physician) ? v_emptyValue : item.Physician;
                txtPractice.Text = string.IsNullOrEmpty(item.Practice) ? v_emptyValue : item.Practice;
                txtTechnician.Text = string.IsNullOrEmpty(item.Technician) ? v_emptyValue : item.Technician;

                // PopulateGrid has already translated Gender, and text that is not a Gender name
                // is returned unchanged, so translating it a second time here leaves it as it is.
                txtPtGender.Text = GetTranslatedGenderName(item.Gender);
                txtPtAge.Text = string.IsNullOrEmpty(item.Age) ? " -- " : item.Age;

                txtInterSel.Text = item.Interpretation;
                txtNote.Text = item.Map.PktSubject.Notes;
                txtNote.Visibility = Visibility.Visible;

                txtLeftAmp.Text = item.LeftAmp;
                txtLeftCV.Text = item.LeftCV;

                txtRightAmp.Text = item.RightAmp;
                txtRightCV.Text = item.RightCV;
            }
            else
            {
                // This branch leaves the amplitude and velocity fields and the report button as
                // they were and hides the note box.
                txtDate.Text = VALUE_NOT_SET_DEFAULT_TEXT;

                txtName.Text = VALUE_NOT_SET_DEFAULT_TEXT;

                txtPtId.Text = VALUE_NOT_SET_DEFAULT_TEXT;

                txtPtGender.Text = VALUE_NOT_SET_DEFAULT_TEXT;
                txtPtAge.Text = VALUE_NOT_SET_DEFAULT_TEXT;

                txtPhysician.Text = VALUE_NOT_SET_DEFAULT_TEXT;
                txtPractice.Text = VALUE_NOT_SET_DEFAULT_TEXT;
                txtTechnician.Text = VALUE_NOT_SET_DEFAULT_TEXT;

                txtInterSel.Text = VALUE_NOT_SET_DEFAULT_TEXT;
                txtNote.Text = string.Empty;

                txtNote.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps an English gender name to its localized text, matching case-insensitively, so
        /// "female" returns the m_FemaleGender resource.
        /// </summary>
        private string GetTranslatedGenderName(string genderName)
        {
            // Text that does not parse as a Gender, such as text that is already translated, is
            // returned as is; Enum.TryParse also accepts numeric text.
            if (!Enum.TryParse(genderName, true, out Gender genderType))
            {
                return genderName;
            }

            switch (genderType)
            {
                case Gender.Male:
                    return (string)FindResource("m_MaleGender");
                case Gender.Female:
                    return (string)FindResource("m_FemaleGender");
            }

            // Any parsed value other than Male or Female shows as the unknown gender text.
            return (string)FindResource("m_UnknownGender");
        }

        /// <summary>
        /// Clearing the parent's reference lets the parent tell that no study list is open.
        /// </summary>
        private void PopupStudyList_Closed(Object sender, EventArgs e)
        {
            if (caller != null)
                caller.PopupNcsResults = null;
        }

        /// <summary>
        /// Turns the chosen combo entry into a predicate over SearchData and fills the grid from
        /// both data managers filtered by it.
        /// </summary>
        private void CmbItems_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (cmbItems.SelectedIndex >= 0)
            {
                ToolTip = null;

                string strItem = (string)((ComboBoxItem)cmbItems.SelectedItem).Content;

                // The N/A entry stands for blank values, so it is matched as an empty string.
                if (strItem == (string)FindResource("m_N_A")) strItem = string.Empty;

                Func<SearchData, bool> filterPredicat;

                // ByName, along with any search type that has no case here, falls to the default
                // name match.
                switch (TypeSrch)
                {
                    case SearchType.ById:

                        filterPredicat = searchItem => searchItem.Id == strItem;
                        break;

                    case SearchType.ByPhysician:

                        // Physician, practice and technician matches ignore case by lowering both
                        // sides, so one combo entry matches every casing of that value.
                        filterPredicat = searchItem => searchItem.Physician.ToLower() == strItem.ToLower();
                        break;

                    case SearchType.ByPractice:

                        filterPredicat = searchItem => searchItem.Practice.ToLower() == strItem.ToLower();
                        break;

                    case SearchType.ByTechnician:

                        filterPredicat = searchItem => searchItem.Technician.ToLower() == strItem.ToLower();
                        break;

                    default:

                        // Undoes the "Last, First" entry format: "A, B" gives last name "A" and
                        // first name "B", while a plain "A" gives "A" for both parts.
                        string[] strArray = strItem.Split(',');

                        var lastName = strArray.First().Trim();
                        var firstName = strArray.Last().Trim();

                        // With a first name both parts must match ignoring case; without one, only
                        // studies whose first name is blank match, so "A" does not also list "A,
                        // B".
                        if (strArray.Length > 1)
                        {
                            filterPredicat = searchItem => searchItem.FirstName.Equals(firstName, StringComparison.OrdinalIgnoreCase) &&
                                                           searchItem.LastName.Equals(lastName, StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            filterPredicat = searchItem => searchItem.LastName.Equals(lastName, StringComparison.OrdinalIgnoreCase) &&
                                                           string.IsNullOrWhiteSpace(searchItem.FirstName);
                        }

                        break;
                }

                // The filters run on both data managers again here, so the grid reflects their
                // current content rather than the lists built in SetUpSearch.
                App context = (App)Application.Current;

                IEnumerable<StudyListModel> arhived = context.ArchiveDataManager.Filter(filterPredicat).Select(searchItem =>
                         new StudyListModel
                         {
                             StudyData = searchItem,
                             DataManager = context.ArchiveDataManager
                         }
                     );

                IEnumerable<StudyListModel> pending = context.PendingDataManager.Filter(filterPredicat).Select(searchItem =>
                        new StudyListModel
                        {
                            StudyData = searchItem,
                            DataManager = context.PendingDataManager,
                            IsNew = true
                        }
                    );

                IEnumerable<StudyListModel> collection = arhived.Concat(pending);
                PopulateGrid(collection);
            }
            else
            {
                // A combo box with no selection clears srchItems, which makes the list export
                // refuse to run.
                srchItems = null;
            }
        }
        #endregion




        private void BtnClose_Click(Object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Keeps only studies whose map has at least one usable test, loads each kept study's data
        /// from its map, and returns them newest first.
        /// </summary>
        private LinkedList<StudyListModel> FilterStudyListModels(IEnumerable<StudyListModel> items)
        {
            LinkedList<StudyListModel> result = new LinkedList<StudyListModel>();

            // srchItems is set to the full newest-first list, including studies that fail the test
            // check below.
            srchItems = items.OrderByDescending(searchItem => searchItem.StudyData.TestOn).ToList();

            foreach (StudyListModel listItem in srchItems)
            {
                string filePath = Path.Combine(listItem.DataManager.Folder, listItem.StudyData.SourceFile);

                MemoryMap map = listItem.StudyData.SourceMap;

                // A test counts as usable when it has software results and one of the four OK
                // statuses, including the amplitude-only and not-recordable ones.
                var tests = map.Where(item => item.PktSwResults != null && (
                                    item.TestStatus == TestStatus.Ok ||
                                    item.TestStatus == TestStatus.OkLowStimCount ||
                                    item.TestStatus == TestStatus.OkAmplitudeOnly ||
                                    item.TestStatus == TestStatus.OkNR));

                // Only the most recent usable test per limb is kept; the check below needs just
                // one limb to have a test.
                var leftTest = tests.Where(item => item.Limb == (byte)Limb.Left).OrderByDescending(item => item.TestDateTime).FirstOrDefault();
                var rightTest = tests.Where(item => item.Limb == (byte)Limb.Right).OrderByDescending(item => item.TestDateTime).FirstOrDefault();

                if (leftTest != null || rightTest != null)
                {
                    listItem.StudyData.LoadData(map);
                    result.AddLast(listItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one grid row per study with a usable left or right test, ordered newest first,
        /// and updates the count label, export button and selection.
        /// </summary>
        private void PopulateGrid(IEnumerable<StudyListModel> items)
        {
            // An empty sequence clears and hides the grid and disables export without touching
            // srchItems.
            if (items != null && !items.Any())
            {
                btnListExport.IsEnabled = false;
                dgStudies.ItemsSource = null;
                lblItemsCount.Content = 0;
                dgStudies.Visibility = Visibility.Hidden;
                return;
            }

            // srchItems takes every study passed in, including those that yield no row below.
            srchItems = items.OrderByDescending(searchItem => searchItem.StudyData.TestOn).ToList();

            List<NcsResults> ncsList = new List<NcsResults>();
            App context = (App)Application.Current;

            foreach (StudyListModel listItem in srchItems)
            {
                string filePath = Path.Combine(listItem.DataManager.Folder, listItem.StudyData.SourceFile);

                MemoryMap map = listItem.StudyData.SourceMap;

                var tests = map.Where(item => item.PktSwResults != null && (
                                                item.TestStatus == TestStatus.Ok ||
                                                item.TestStatus == TestStatus.OkLowStimCount ||
                                                item.TestStatus == TestStatus.OkAmplitudeOnly ||
                                                item.TestStatus == TestStatus.OkNR));

                // Each row shows the most recent usable test for each limb, picked by
                // TestDateTime; a limb without one gets empty amplitude and velocity.
                var leftTest = tests.Where(item => item.Limb == (byte)Limb.Left).OrderByDescending(item => item.TestDateTime).FirstOrDefault();
                var rightTest = tests.Where(item => item.Limb == (byte)Limb.Right).OrderByDescending(item => item.TestDateTime).FirstOrDefault();

                // A study whose usable tests are all on neither limb is left out of the grid, so
                // the count label can be lower than the number of studies passed in.
                if (leftTest != null || rightTest != null)
                {
                    NcsResultsModel ncsResult = GetNcsResults(map, listItem.StudyData, context, leftTest, rightTest);
                    ncsResult.IsNew = listItem.IsNew;

                    ncsList.Add(ncsResult);
                }
            }

            // The count shown is the number of grid rows.
            lblItemsCount.Content = ncsList.Count();

            // Gender starts as the enum's name and is replaced here with its localized text.
            for (int i = 0; i < ncsList.Count; i++)
            {
                ncsList[i].Gender = GetTranslatedGenderName(ncsList[i].Gender);
            }

            if (ncsList.Any())
            {
                btnListExport.IsEnabled = true;
                dgStudies.ItemsSource = ncsList;
                dgStudies.Visibility = Visibility.Visible;
                // Selecting the first row raises SelectionChanged, which fills the detail panel
                // and enables the report button.
                dgStudies.SelectedIndex = 0;
            }
            else
            {
                btnListExport.IsEnabled = false;
                dgStudies.Visibility = Visibility.Hidden;
                dgStudies.ItemsSource = null;
            }
        }

        /// <summary>
        /// Shared setup for the combo-based searches: it sets the label and width, fills the combo
        /// with the sorted values and triggers the first search.
        /// </summary>
        private void SetUpSearchCommon(string label, double cmbItemsMinWidth, IEnumerable<string> items, string defaultContent = "")
        {
            lblSearch.Content = label;
            cmbItems.MinWidth = cmbItemsMinWidth;

            List<string> list = items.ToList();
            // AlphanumericComparator sets the order; the blank-to-default substitution happens
            // after sorting, so blank values stay wherever that comparator puts them.
            list.Sort(new AlphanumericComparator());

            foreach (string itemStr in list)
            {
                // A null or blank value shows as defaultContent, which is the localized N/A for
                // physician, practice and technician and an empty string for ID.
                cmbItems.Items.Add(new ComboBoxItem { Content = string.IsNullOrEmpty(itemStr?.Trim()) ? defaultContent : itemStr });
            }

            // The handler is attached before SelectedIndex is set, so selecting the first entry
            // runs the first search and fills the grid.
            cmbItems.SelectionChanged += CmbItems_SelectionChanged;
            dgStudies.Focus();

            // With no values to offer, the grid is collapsed and no search runs.
            if (cmbItems.Items.Count > 0)
            {
                cmbItems.SelectedIndex = 0;
            }
            else
            {
                dgStudies.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Swaps the combo box for the two date pickers and fills the grid from the saved range.
        /// </summary>
        private void SetUpSearchByDateRange()
        {
            lblSearch.Visibility = Visibility.Collapsed;
            cmbItems.Visibility = Visibility.Collapsed;

            // Both pickers share the same earliest selectable date.
            dtpFrom.DisplayDateStart = dtpTo.DisplayDateStart = new DateTime(1980, 01, 01);

            lblDateFrom.Visibility = dtpFrom.Visibility = Visibility.Visible;
            // Pickers are seeded from the saved dates before the handlers are attached, so seeding
            // does not run DtRange_SelectedDateChanged.
            dtpFrom.SelectedDate = Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate;

            lblDateTo.Visibility = dtpTo.Visibility = Visibility.Visible;
            dtpTo.SelectedDate = Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate;

            dtpFrom.SelectedDateChanged += DtRange_SelectedDateChanged;
            dtpTo.SelectedDateChanged += DtRange_SelectedDateChanged;

            // The first fill is done directly, since the seeding above does not go through the
            // handler.
            PopulateStudyList(Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchFromDate, Renrerio.AppLib.SLReporter.Properties.Settings.Default.SrchToDate);
            dgStudies.Focus();
        }

        /// <summary>
        /// Lists every usable study from both data managers, with no filter control shown.
        /// </summary>
        private void SetUpSearchByAll()
        {
            lblSearch.Visibility = Visibility.Collapsed;
            cmbItems.Visibility = Visibility.Collapsed;

            App context = (App)Application.Current;

            IEnumerable<StudyListModel> archive = context.ArchiveDataManager.Select(searchItem =>
                new StudyListModel
                {
                    StudyData = searchItem,
                    DataManager = context.ArchiveDataManager
                }
            );

            IEnumerable<StudyListModel> pending = context.PendingDataManager.Select(searchItem =>
                new StudyListModel
                {
                    StudyData = searchItem,
                    DataManager = context.PendingDataManager,
                    IsNew = true
                }
            );

            List<StudyListModel> collection = archive.Concat(pending).OrderByDescending(searchItem => searchItem.StudyData.TestOn).ToList();
            PopulateGrid(collection);

            // Focus moves to the grid only when PopulateGrid left rows in it.
            if (dgStudies.ItemsSource != null) dgStudies.Focus();
        }

        /// <summary>
        /// Writes a limb's amplitude and conduction velocity text through the two setters, choosing
        /// the temperature-compensated velocity when isTcOn is set and the raw one otherwise.
        /// </summary>
        private void PopulateAmplitudeAndConductionVelocity(PktTest test, bool isTcOn, Action<string> setAmplitude, Action<string> setConductionVelocity)
        {
            // Both values start empty, so a null test, or one without software results, leaves
            // that limb blank.
            setAmplitude(string.Empty);
            setConductionVelocity(string.Empty);

            if (test != null && test.PktSwResults != null)
            {
                var swResult = test.PktSwResults;

                // An amplitude below 1.5, a NaN, or the below-threshold status all show as
                // undetected, and velocity then shows the placeholder. With an OkAmplitudeOnly status
                // the amplitude still shows but velocity stays empty. For example, 1.49 shows as
                // undetected, while 1.5 shows as "1.5".
                if (test.TestStatus == TestStatus.OkNR ||
                    float.IsNaN(swResult.AmpPkToPk) ||
                    swResult.AmpPkToPk < 1.5f)
                {
                    setAmplitude((string)FindResource("m_Undetected"));
                    setConductionVelocity(VALUE_NOT_SET_DEFAULT_TEXT);
                }
                else
                {
                    setAmplitude(swResult.AmpPkToPk.ToString(AMP_CV_FORMAT));

                    if (test.TestStatus != TestStatus.OkAmplitudeOnly)
                    {
                        // Values are shown with one decimal, so a velocity of 45.26 shows as
                        // "45.3".
                        setConductionVelocity(isTcOn ? swResult.CV.ToString(AMP_CV_FORMAT) : swResult.RawCv.ToString(AMP_CV_FORMAT));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a grid row from the study's search data and its map, including interpretation
        /// text and per-limb amplitude and velocity.
        /// </summary>
        private NcsResultsModel GetNcsResults(MemoryMap ncsMap, SearchData ncsSrch, App app, PktTest leftTest, PktTest rightTest)
        {
            var result = new NcsResultsModel
            {
                Map = ncsMap,

                Id = ncsSrch.Id,
                Name = ncsSrch.LastName.Trim(),

                NcsDate = ncsSrch.TestOn.ToString(app.Settings.DateFormat),

                Gender = ncsSrch.Gender.ToString(),
                Age = ncsSrch.Age <= 0 ? VALUE_NOT_SET_DEFAULT_TEXT : ncsSrch.Age.ToString()
            };

            // The first name is appended only when it is not blank, giving "Last, First", or just
            // "Last".
            if (!string.IsNullOrEmpty(ncsSrch.FirstName?.Trim()))
            {
                result.Name += ", " + ncsSrch.FirstName.Trim();
            }

            // The first packet's client software major revision chooses the wording: below 2 uses
            // the DPN resource texts and 2 or above uses the PN ones; an empty map uses PN.
            bool isDHN = ncsMap.Count > 0 && ncsMap.First().PktClient.SwRevMajor < 2;

            switch (ncsMap.PktSubject.ClinicianInterCode)
            {
                case ClinicalInterpretation.Normal:

                    result.Interpretation = (string)FindResource("m_None");
                    break;

                case ClinicalInterpretation.MildDPN:

                    result.Interpretation = isDHN ? (string)FindResource("m_MildDPN") : (string)FindResource("m_MildPN");
                    break;

                case ClinicalInterpretation.ModerateDPN:

                    result.Interpretation = isDHN ? (string)FindResource("m_ModerateDPN") : (string)FindResource("m_ModeratePN");
                    break;

                case ClinicalInterpretation.SevereDPN:
                    result.Interpretation = isDHN ? (string)FindResource("m_SevereDPN") : (string)FindResource("m_SeverePN");
                    break;

                default:

                    // Other interpretation codes look up a resource named "m_" plus the enum name,
                    // and FindResource throws when no such resource exists.
                    result.Interpretation = (string)FindResource($"m_{ncsMap.PktSubject.ClinicianInterCode}");
                    break;
            }

            result.Physician = ncsMap.PktSubject.Physician;
            result.Practice = ncsMap.PktSettings.PracticeName;
            result.Technician = ncsMap.PktSubject.Technician;

            // Both limbs share the temperature compensation setting; the lambdas store the text
            // into the left and right fields of the row.
            PopulateAmplitudeAndConductionVelocity(leftTest, app.Settings.IsTemperatureCompensationEnabled,
                value => result.LeftAmp = value,
                value => result.LeftCV = value);

            PopulateAmplitudeAndConductionVelocity(rightTest, app.Settings.IsTemperatureCompensationEnabled,
                value => result.RightAmp = value,
                value => result.RightCV = value);

            return result;
        }
    }
}
