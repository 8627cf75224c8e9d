/*
 * Shows and edits the report details of one study: the technician, the physician and practice, the
 * note, the clinical interpretation, and the amplitude and conduction velocity results per leg.
 * The constructor wires the handlers, and Page_Loaded then fills the physician and technician
 * combo boxes from profile files. It next rebuilds the results packet from the app's normal-limit
 * settings, writes per-leg values and normal limits into a small grid, and renders an
 * interpretation chart bitmap. Edits flow back into the StudyContainer through the bound
 * properties and event handlers, and the setters, radio and note handlers log each change twice.
 * The study, its MemoryMap and the App singleton are the shared state, and UpdateSources refreshes
 * bound controls after code writes to the study directly.
 */
namespace Renrerio.AppLib.SLReporter
{
    using NLog;

    using Renrerio.AppLib.SLReporter.Comparators;
    using Renrerio.AppLib.SLReporter.Interfaces;
    using Renrerio.ClassLibrary.SLDataStore;
    using Renrerio.ClassLibrary.SLPacketLib;
    using Renrerio.ClassLibrary.SLReportLib;
    using Renrerio.ClassLibrary.StudyContainerLib;
    using Renrerio.ClassLibrary.SysCoreLib;
    using Renrerio.DataContracts;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    using Font = System.Drawing.Font;

    /// <summary>
    /// PageStudyInfo.xaml.cs
    /// </summary>
    public partial class PageStudyInfo : Page, ISourceUpdater<PageStudyInfo>
    {
        /// <summary>
        /// Day, month, four-digit year, hours, minutes and seconds with no separators; used only in
        /// the second log line of each change, together with the device serial.
        /// </summary>
        private const string DATETIME_FORMAT = "ddMMyyyyHHmmss";
        /// <summary>
        /// Appended to an amplitude or velocity shown in the grid when a positive normal limit
        /// exists and the value is below it.
        /// </summary>
        private const string CABNORMALTAG = "*";
        /// <summary>
        /// Shown in place of a value that is NaN or absent.
        /// </summary>
        private const string NO_VALUE_LABEL = "--";
        /// <summary>
        /// Joins a profile's Addr1 and Addr2 into one line, both when filling the first address box
        /// and when matching a saved study against profiles, so the two places must stay in step.
        /// </summary>
        private const string ADDRESS_SPLITTER = ", ";
        /// <summary>
        /// Amplitude text for an absent limb when an amplitude normal limit exists; it is "0"
        /// followed by the abnormal tag, while "0" alone is used when there is no limit.
        /// </summary>
        private const string UNDETECTED = "0*";

        /// <summary>
        /// A safe logger that wont log any protected health information
        /// </summary>
        private static Logger safeLogger = LogHelper.GetLogger("SafeLogger");

        /// <summary>
        /// A logger that can log protected health information
        /// </summary>
        private static Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");
        
        /// <summary>
        /// Font name that will be used when it is not defined on 'CommonTextStyles'.
        /// </summary>
        private const string DefaultFontName = "Times New Roman";

        /// <summary>
        /// Name of the style that the interpretation chart will use for fonts.
        /// </summary>
        private const string InterpretationChartStyleKey = "CommonTextStyles";

        /// <summary>
        /// Font size that will be used when it is not defined on 'CommonTextStyles'.
        /// </summary>
        private const float DefaultFontSize = 14.0F;

        /// <summary>
        /// Releases the GDI bitmap handle that GetBitmapSource obtains from Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #region Instance members

        /// <summary>
        /// Study shown by this page; it is null only when the constructor received null, in which
        /// case no handlers are wired.
        /// </summary>
        private StudyContainer study;
        /// <summary>
        /// The study's ExtData seen as a MemoryMap; its PktResults is replaced during load and then
        /// read by the grid and chart code.
        /// </summary>
        private MemoryMap map;
        /// <summary>
        /// The radio button last checked through this page, kept so that a second click on the same
        /// button can clear the choice.
        /// </summary>
        private RadioButton checkedButton;
        /// <summary>
        /// Technician list loaded from the path in the settings; rebuilt each time LoadPTechnicians
        /// runs.
        /// </summary>
        private Technicians technicians;
        /// <summary>
        /// Physician profiles loaded from the path in the settings; rebuilt each time
        /// LoadPhysicianProfiles runs.
        /// </summary>
        private PhyProfiles physicians;
        /// <summary>
        /// Orders both profile lists before they are added to their combo boxes.
        /// </summary>
        private ProfileComparator profileComparator;

        #endregion

        #region Constructor, destructor

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="study">Study container.</param>
        public PageStudyInfo(StudyContainer study)
        {
            // Must run first, because every following step reads controls created by the XAML.
            this.InitializeComponent();

            this.study = study;
            this.map = null;
            this.profileComparator = new ProfileComparator();

            // With a null study the page stays blank: no load handler, no bindings context and no
            // app-level subscriptions.
            if (study != null)
            {
                // Explicit cast, so an ExtData that is not a MemoryMap throws here rather than
                // later.
                this.map = (MemoryMap)this.study.ExtData;
                App app = (App)Application.Current;

                this.Loaded += this.Page_Loaded;

                this.txtNote.LostFocus += this.TxtNote_LostFocus;

                // One handler serves all five interpretation radio buttons; Rb_Click tells them
                // apart by control name.
                RoutedEventHandler rb_clickHandler = new RoutedEventHandler(this.Rb_Click);
                this.rbNormal.Click += rb_clickHandler;
                this.rbMild.Click += rb_clickHandler;
                this.rbModerate.Click += rb_clickHandler;
                this.rbSevere.Click += rb_clickHandler;
                this.rbOther.Click += rb_clickHandler;

                // Relabels the severity buttons before the page is shown, based on the software
                // revision of the first NCT segment.
                this.SetInterpretationNames();

                 RoutedEventHandler textFocus = new RoutedEventHandler(this.TxtBox_GotFocus);
                this.txtAddress1.GotFocus += textFocus;
                this.txtAddress2.GotFocus += textFocus;
                this.txtNote.GotFocus += textFocus;

                // FindResource throws when the key is missing, so these resource keys must exist
                // in the page or application resources.
                this.txtNote.ToolTip = this.FindResource("m_InsertInterpretationNote").ToString();
                this.txtNote.PreviewMouseRightButtonDown += this.TxtNoteOnMouseRightButtonDown;
                this.btnNotes.Click += this.BtnNotes_Click;

                this.cmbPhysician.SelectionChanged += this.CmbPhysician_SelectionChanged;
                this.cmbTechnician.SelectionChanged += this.CmbTechnician_SelectionChanged;

                // The severity scale is shown only for the severity chart option; the
                // interpretation guide chart is handled separately in
                // PopulateAmplitudeAndConductionVelocity.
                if (app.Settings.ReportChartOptionSelected == ReportChartOption.SeverityChart)
                {
                    this.SeverityScale.Visibility = Visibility.Visible;
                }
                else
                {
                    this.SeverityScale.Visibility = Visibility.Collapsed;
                }

                // The App keeps one handler per list, so the previous page's subscription is
                // removed before this page's is added; only the most recently constructed page
                // reacts to profile changes.
                if (app.PhyProfileHander != null)
                {
                    app.PhysicianProfiles.PropertyChanged -= app.PhyProfileHander;
                }

                app.PhyProfileHander = new PropertyChangedEventHandler(this.PhysicianProfiles_PropertyChanged);
                app.PhysicianProfiles.PropertyChanged += app.PhyProfileHander;

                // Same replacement as for physician profiles, so technician list changes reach
                // only this page.
                if (app.TechnicianHander != null)
                {
                    app.Technicians.PropertyChanged -= app.TechnicianHander;
                }

                app.TechnicianHander = new PropertyChangedEventHandler(this.Technicians_PropertyChanged);
                app.Technicians.PropertyChanged += app.TechnicianHander;

                // Bindings in the XAML resolve against the properties of this page, and
                // UpdateSources relies on the DataContext being this page.
                this.DataContext = this;

                // attacing this event only after all the initial setups are done
                this.imterpretChartBorder.SizeChanged += (sender, args) => this.ResizeImage();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Practice information
        /// </summary>
        public string Practice
        {
            // Reads straight from the study settings, so UpdateSources shows any value written
            // there by the physician selection handler.
            get
            {
                return this.study.Settings.Practice;
            }

            // Any manual edit of a practice field means the text no longer matches the selected
            // profile, so the selection is dropped and the fields become editable again.
            set
            {
                this.study.Settings.Practice = value;
                if (this.cmbPhysician.SelectedIndex != -1)
                {
                    this.DeselectPhysician();
                }

                var app = (App)Application.Current;
                // The first log line names the patient and the test time in the user's display
                // format; the second uses only the compact date and the serial of map entry 0's
                // device, which must therefore have a device packet.
                unsafeLogger.Info("Changed practice name for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed practice name for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// Address information
        /// </summary>
        public string Address
        {
            // Backs the first address box, which holds the profile's Addr1 and Addr2 joined by ",
            // " when both are present.
            get
            {
                return this.study.Settings.PracticeAddress1;
            }

            // Same rule as Practice: changing the address drops any selected physician profile.
            set
            {
                this.study.Settings.PracticeAddress1 = value;
                if (this.cmbPhysician.SelectedIndex != -1)
                {
                    this.DeselectPhysician();
                }

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed address for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed address for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// Address information 2
        /// </summary>
        public string City
        {
            // Backs the second address box, which matches a profile's Addr3.
            get
            {
                return this.study.Settings.PraticeAddress2;
            }

            // Same rule as Practice: changing the second address line drops any selected physician
            // profile.
            set
            {
                this.study.Settings.PraticeAddress2 = value;
                if (this.cmbPhysician.SelectedIndex != -1)
                {
                    this.DeselectPhysician();
                }

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed address for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed address for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// Technician name
        /// </summary>
        public string Technician
        {
            // Name stored on the study, whether chosen from the combo box or typed freely.
            get
            {
                return this.study.TestTechnician;
            }

            // After storing the name, the combo box item whose content equals it exactly
            // (case-sensitive) is selected; with duplicates the last match wins. Selecting raises
            // CmbTechnician_SelectionChanged, which writes the same name back and makes the combo
            // box read-only.
            set
            {
                this.study.TestTechnician = value;
                foreach (ComboBoxItem item in this.cmbTechnician.Items)
                {
                    if (item.Content.ToString() == this.study.TestTechnician)
                    {
                        this.cmbTechnician.SelectedItem = item;
                    }
                }

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed technician for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed technician for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// Physician name
        /// </summary>
        public string Physician
        {
            // Name stored on the study, whether taken from a profile or typed freely.
            get
            {
                return this.study.TestPhysician;
            }

            // Unlike the practice fields, the profile selection is dropped only when the new name
            // differs from the selected item's text, so re-entering the same name keeps the
            // profile.
            set
            {
                this.study.TestPhysician = value;
                // beside above statement, we also need to dimmensize the data source(Physician profile), if not match
                ComboBoxItem physician = (ComboBoxItem)this.cmbPhysician.SelectedItem;
                if (physician != null && physician.Content.ToString() != this.study.TestPhysician)
                {
                    this.DeselectPhysician();
                }

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed physician for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed physician for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// NPI number of the study physician
        /// </summary>
        public string NPINumber
        {
            // Filled from a profile's NPINumber when a physician profile is selected.
            get
            {
                return this.study.NPINumber;
            }

            // Does not deselect the physician profile, unlike the practice and address setters.
            set
            {
                this.study.NPINumber = value;
                var app = (App)Application.Current;
                unsafeLogger.Info("Changed NPI number for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed NPI number for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order matters: profiles and technicians are matched first, then PktResults is
        /// rebuilt, and only then are the grid and chart drawn from it. The interpretation radio
        /// button is checked before CheckedButton records it for the click-toggle logic.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.study == null)
            {
                return;
            }

            App app = (App)Application.Current;

            // Shown in the app's configured date and time formats joined by a space.
            this.txtTestedOn.Text = this.study.TestDate.ToString(string.Format("{0} {1}", app.Settings.DateFormat, app.Settings.TimeFormat));

            this.txtTestedOn.IsEnabled = false;

            this.LoadPhysicianProfiles(app);
            this.LoadPTechnicians(app);
            this.PopulateResultsValuesAndLowerLimitNormalInformation(app);
            this.PopulateAmplitudeAndConductionVelocity(app);
            this.PopulateClinicalInterpretation();

            this.txtNote.Text = this.study.StudyNote;

            this.txtNote.IsEnabled = false;
            // This chained assignment leaves all six boxes enabled, including the tested-on and
            // note boxes set to false just above.
            this.txtNPI.IsEnabled = this.txtTestedOn.IsEnabled = this.txtPractice.IsEnabled = this.txtNote.IsEnabled = this.txtAddress2.IsEnabled = this.txtAddress1.IsEnabled = true;
            // Pulls the bound properties back into the controls so they show the study values
            // after the profile and technician matching above.
            this.UpdateSources();
            this.CheckedButton();

            // All practice and address labels and boxes are hidden together unless the practice
            // feature is enabled in the settings.
            this.txtAddress1.Visibility = this.txtAddress2.Visibility = this.labelAddress2.Visibility = this.labelAddress1.Visibility = this.txtPractice.Visibility = this.labelPractice.Visibility = app.Settings.IsPracticeEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Records the first checked button in the order normal, mild, moderate, severe, other; if
        /// none is checked, checkedButton keeps its previous value, which is null on first load.
        /// </summary>
        private void CheckedButton()
        {
            if (this.rbNormal.IsChecked == true)
            {
                this.checkedButton = this.rbNormal;
            }
            else if (this.rbMild.IsChecked == true)
            {
                this.checkedButton = this.rbMild;
            }
            else if (this.rbModerate.IsChecked == true)
            {
                this.checkedButton = this.rbModerate;
            }
            else if (this.rbSevere.IsChecked == true)
            {
                this.checkedButton = this.rbSevere;
            }
            else if (this.rbOther.IsChecked == true)
            {
                this.checkedButton = this.rbOther;
            }
        }

        /// <summary>
        /// Populate Amplitude and Conduction velocity values
        /// </summary>
        private void PopulateAmplitudeAndConductionVelocity(App app)
        {
            // Chooses grid columns, fills the per-leg values and the normal-limit column, sets the
            // no-velocity message, and decides whether the interpretation chart or a
            // required-fields warning is shown.
            TextBlock firstLegColumn = null, secondLegColumn = null;
            TextBox ampFirstLegColumn, cvFirstLegColumn, ampSecondLegColumn = null, cvSecondLegColumn = null;

            // In a bilateral study the right leg goes to column 2 and normal limits to column 3,
            // with the left leg in column 1. Otherwise the right leg uses column 1, the same
            // column PopulateLeftLegColumn writes, and normal limits use column 2.
            if ((this.map.PktResults.Flags & ResultsFlags.IsBilateral) == ResultsFlags.IsBilateral)
            {
                firstLegColumn = this.lblCol2;
                ampFirstLegColumn = this.txtAmpCol2;
                cvFirstLegColumn = this.txtCvCol2;

                // The normal-limit column exists only when at least one of the two limits is
                // positive; the second-column variables stay null otherwise and are used only
                // under that same condition below.
                if (this.map.PktResults.AmpNormalLimit > 0 || this.map.PktResults.CVNormalLimit > 0)
                {
                    secondLegColumn = this.lblCol3;
                    ampSecondLegColumn = this.txtAmpCol3;
                    cvSecondLegColumn = this.txtCvCol3;
                }
            }
            else
            {
                firstLegColumn = this.lblCol1;
                ampFirstLegColumn = this.txtAmpCol1;
                cvFirstLegColumn = this.txtCvCol1;

                if (this.map.PktResults.AmpNormalLimit > 0 || this.map.PktResults.CVNormalLimit > 0)
                {
                    secondLegColumn = this.lblCol2;
                    ampSecondLegColumn = this.txtAmpCol2;
                    cvSecondLegColumn = this.txtCvCol2;
                }
            }

            // Only the first value column is made visible here; the other columns keep their XAML
            // visibility unless the normal-limit step below shows them.
            firstLegColumn.Visibility = ampFirstLegColumn.Visibility = cvFirstLegColumn.Visibility = Visibility.Visible;

            // retrieving sensory instances of each leg
            SensoryContainer leftSensoryRecord = null;
            SensoryContainer rightSensoryRecord = null;

            // A record marked NotValid is skipped, and when a limb has several valid records the
            // last one in the collection wins; ResizeImage repeats this same selection.
            foreach (SensoryContainer sensoryRecord in this.study.SensoryCollection)
            {
                if (sensoryRecord.Limb == Limb.Left && sensoryRecord.WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    leftSensoryRecord = sensoryRecord;
                }
                else if (sensoryRecord.Limb == Limb.Right && sensoryRecord.WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    rightSensoryRecord = sensoryRecord;
                }
            }

            // With neither amplitude available there is nothing to show, so the values, guide,
            // chart and warnings are all hidden and the rest of the method is skipped.
            if (float.IsNaN(this.map.PktResults.AmpLeft) && float.IsNaN(this.map.PktResults.AmpRight))
            {
                // at least left or right must be valid
                this.testValues.Visibility = Visibility.Collapsed;
                this.interpretationGuide.Visibility = Visibility.Collapsed;
                this.imterpretChartBorder.Visibility = Visibility.Collapsed;
                this.reqdFieldsWarningMsgs.Visibility = Visibility.Collapsed;
                return;
            }

            // The chart needs both limits; with one missing, the chart is hidden and a warning
            // names the inputs that the selected normal-limits type lacks. The Standard type shows
            // no warning.
            if (app.Settings.ReportChartOptionSelected == ReportChartOption.InterpretationGuide)
            {
                // Both limits must be positive; for example an amplitude limit of 4 with a
                // velocity limit of 0 goes to the warning branch.
                if (this.map.PktResults.AmpNormalLimit > 0 && this.map.PktResults.CVNormalLimit > 0)
                {
                    this.RenderDpnCheckInterpretationChart(app, leftSensoryRecord, rightSensoryRecord);
                }
                else
                {
                    this.interpretationGuide.Visibility = Visibility.Collapsed;
                    this.imterpretChartBorder.Visibility = Visibility.Collapsed;

                    // minimal reqd fileds for LLN and interpretation chart
                    if (app.Settings.NormalLimits.NormalLimitsType == NormalLimitsType.Standard)
                    {
                        this.reqdFieldsWarningMsgs.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.reqdFieldsWarningMsgs.Visibility = Visibility.Visible;
                    }

                    if (app.Settings.NormalLimits.NormalLimitsType == NormalLimitsType.Age_and_Height_Corrected)
                    {
                        this.needAgeAndHeight.Visibility = Visibility.Visible;
                        this.needAge.Visibility = Visibility.Collapsed;
                        this.needHeight.Visibility = Visibility.Collapsed;
                    }
                    else if (app.Settings.NormalLimits.NormalLimitsType == NormalLimitsType.Age_Corrected)
                    {
                        this.needAge.Visibility = Visibility.Visible;
                        this.needAgeAndHeight.Visibility = Visibility.Collapsed;
                        this.needHeight.Visibility = Visibility.Collapsed;
                    }
                    else if (app.Settings.NormalLimits.NormalLimitsType == NormalLimitsType.Height_Corrected)
                    {
                        this.needHeight.Visibility = Visibility.Visible;
                        this.needAgeAndHeight.Visibility = Visibility.Collapsed;
                        this.needAge.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.needAgeAndHeight.Visibility = Visibility.Collapsed;
                        this.needAge.Visibility = Visibility.Collapsed;
                        this.needHeight.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Starts false and becomes true if either leg below has a measured conduction
            // velocity; it decides whether the velocity row and its normal limit are shown.
            bool showCvLLN = false;
            this.noConductionVelocity.Text = string.Empty;

            // A left leg tested with no response or with amplitude only gets a message saying no
            // left velocity exists and the left amplitude is to be used.
            if (!float.IsNaN(this.map.PktResults.AmpLeft))
            {
                showCvLLN = this.PopulateLeftLegColumn(showCvLLN);
                if (leftSensoryRecord != null && (leftSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkNR || leftSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly))
                {
                    this.noConductionVelocity.Text = Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_NoLeftConductionVelocity;
                    this.noConductionVelocity.Text += " " + Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_UseLeftAmplitudeResult;
                }
            }

            // The right-leg message replaces any left one, and when both legs lack a velocity a
            // combined both-legs message replaces it again.
            if (!float.IsNaN(this.map.PktResults.AmpRight))
            {
                showCvLLN = this.PopulateRightLegColumn(firstLegColumn, ampFirstLegColumn, cvFirstLegColumn, showCvLLN);
                if (rightSensoryRecord != null && (rightSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkNR || rightSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly))
                {
                    this.noConductionVelocity.Text = Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_NoRightConductionVelocity;
                    this.noConductionVelocity.Text += " " + Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_UseRightAmplitudeResult;

                    if (leftSensoryRecord != null && (leftSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkNR || leftSensoryRecord.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly))
                    {
                        this.noConductionVelocity.Text = Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_NoRightAndLeftConductionVelocity;
                        this.noConductionVelocity.Text += " " + Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_UseRightAndLeftAmplitudeResult;
                    }
                }
            }

            this.lblCv.Visibility = showCvLLN ? Visibility.Visible : Visibility.Collapsed;

            // The normal-limit column is filled for every normal-limits option other than
            // LowerLimitOfNormal.
            if (app.Settings.NormalLimits.UseRecommended != NormalLimitsOption.LowerLimitOfNormal)
            {
                if (this.map.PktResults.AmpNormalLimit > 0 || this.map.PktResults.CVNormalLimit > 0)
                {
                    secondLegColumn.Text = this.FindResource("m_NormalLimit").ToString();
                    // Limits are rounded to whole numbers; a non-positive limit is left blank, and
                    // the velocity limit is also blank when no leg has a measured velocity.
                    ampSecondLegColumn.Text = this.map.PktResults.AmpNormalLimit > 0 ? this.map.PktResults.AmpNormalLimit.ToString("0") : string.Empty;
                    cvSecondLegColumn.Text = this.map.PktResults.CVNormalLimit > 0 && showCvLLN ? this.map.PktResults.CVNormalLimit.ToString("0") : string.Empty;
                    secondLegColumn.Visibility = ampSecondLegColumn.Visibility = cvSecondLegColumn.Visibility = Visibility.Visible;
                }
            }

            // if LLN doesn't exist, hide corresponding amplitude column of new and old data
            if (this.lblCv.Visibility == Visibility.Collapsed)
            {
                // With no velocity shown, all three velocity boxes and the border below them are
                // hidden, whichever columns were used above.
                this.txtCvCol1.Visibility = 
                this.txtCvCol2.Visibility = 
                this.txtCvCol3.Visibility = 
                this.downBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Populate results clinical interpretation
        /// </summary>
        private void PopulateClinicalInterpretation()
        {
            // A stored code outside the five listed values leaves every radio button unchecked.
            switch ((ClinicalInterpretation)this.study.InterpretationCode)
            {
                case ClinicalInterpretation.Normal:
                    this.rbNormal.IsChecked = true;
                    break;
                case ClinicalInterpretation.MildDPN:
                    this.rbMild.IsChecked = true;
                    break;
                case ClinicalInterpretation.ModerateDPN:
                    this.rbModerate.IsChecked = true;
                    break;
                case ClinicalInterpretation.SevereDPN:
                    this.rbSevere.IsChecked = true;
                    break;
                case ClinicalInterpretation.Other:
                    this.rbOther.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// populates the amp and cv values of the right limb into its UI elements
        /// </summary>
        /// <param name="lblRight">Label header for the right limb column</param>
        /// <param name="ampRight">UI element for setting right limb's amp value</param>
        /// <param name="cvRight">UI element for setting right limb's amp value</param>
        /// <param name="showCvLLN">false; if cv is not taken or undetected</param>
        /// <returns>true; if showCvLLN is true and if rightlimb amp value is detected/taken</returns>
        private bool PopulateRightLegColumn(TextBlock lblRight, TextBox ampRight, TextBox cvRight, bool showCvLLN)
        {
            // Takes its controls as arguments because the right leg's column depends on whether
            // the study is bilateral.
            lblRight.Text = this.FindResource("m_RightLeg").ToString();

            // Example: an amplitude limit of 4 with a right amplitude of 3.2 yields the tag, shown
            // as "3*" after rounding. A NaN value never compares below the limit, so it gets no
            // tag.
            string ampCabnormalTag = this.map.PktResults.AmpNormalLimit > 0 && this.map.PktResults.AmpRight < this.map.PktResults.AmpNormalLimit ? CABNORMALTAG : string.Empty;
            string cvCabnormalTag = this.map.PktResults.CVNormalLimit > 0 && this.map.PktResults.CVRight < this.map.PktResults.CVNormalLimit ? CABNORMALTAG : string.Empty;

            // An absent right limb ignores the measured values, shows a zero amplitude and no
            // velocity, and leaves showCvLLN unchanged.
            if ((this.map.PktResults.Flags & ResultsFlags.IsAbsentRight) == ResultsFlags.IsAbsentRight)
            {
                ampRight.Text = (this.map.PktResults.AmpNormalLimit > 0) ? UNDETECTED : "0";
                cvRight.Text = NO_VALUE_LABEL;
            }
            else
            {
                // ToString("0") rounds to a whole number, and a NaN is replaced by "--", so a
                // missing velocity shows as "--" with no tag.
                ampRight.Text = this.map.PktResults.AmpRight.ToString("0").Replace("NaN", NO_VALUE_LABEL) + ampCabnormalTag;
                cvRight.Text = this.map.PktResults.CVRight.ToString("0").Replace("NaN", NO_VALUE_LABEL) + cvCabnormalTag;

                // A measured right velocity turns the velocity row on; the flag is only ever
                // raised here, never lowered.
                if ((!float.IsNaN(this.map.PktResults.CVRight)))
                {
                    showCvLLN = true;
                }
            }

            return showCvLLN;
        }

        /// <summary>
        /// populates the amp and cv values of the left limb into its UI elements
        /// </summary>
        /// <param name="showCvLLN">false; if cv is not taken or undetected</param>
        /// <returns>true; if showCvLLN is true and if leftlimb amp value is detected/taken</returns>
        private bool PopulateLeftLegColumn(bool showCvLLN)
        {
            // Always writes column 1, whether or not the study is bilateral.
            this.lblCol1.Text = this.FindResource("m_LeftLeg").ToString();

            // Same tagging rule as the right leg: a positive limit and a value below it.
            string ampCabnormalTag = this.map.PktResults.AmpNormalLimit > 0 && this.map.PktResults.AmpLeft < this.map.PktResults.AmpNormalLimit ? CABNORMALTAG : string.Empty;
            string cvCabnormalTag = this.map.PktResults.CVNormalLimit > 0 && this.map.PktResults.CVLeft < this.map.PktResults.CVNormalLimit ? CABNORMALTAG : string.Empty;

            // An absent left limb shows a zero amplitude (tagged when an amplitude limit exists)
            // and "--" for velocity.
            if ((this.map.PktResults.Flags & ResultsFlags.IsAbsentLeft) == ResultsFlags.IsAbsentLeft)
            {
                this.txtAmpCol1.Text = (this.map.PktResults.AmpNormalLimit > 0) ? UNDETECTED : "0";
                this.txtCvCol1.Text = NO_VALUE_LABEL;
            }
            else
            {
                this.txtAmpCol1.Text = this.map.PktResults.AmpLeft.ToString("0").Replace("NaN", NO_VALUE_LABEL) + ampCabnormalTag;
                this.txtCvCol1.Text = this.map.PktResults.CVLeft.ToString("0").Replace("NaN", NO_VALUE_LABEL) + cvCabnormalTag;
                // A measured left velocity turns the velocity row on, and the right leg can only
                // keep it on.
                if ((!float.IsNaN(this.map.PktResults.CVLeft)))
                {
                    showCvLLN = true;
                }
            }

            return showCvLLN;
        }

        /// <summary>
        /// Render the interpretation chart first rendered into a bitmap and then defined as the border background.
        /// </summary>
        /// <remarks>
        /// We cannot use Border background image as it does not resize that well. Hince, the two step process.
        /// </remarks>
        private void RenderDpnCheckInterpretationChart(App app, SensoryContainer leftLimb, SensoryContainer rightLimb)
        {
            // Each limb starts as NaN and gets values from the first matching case: absent gives 0
            // and 0; amplitude only gives the peak-to-peak amplitude with a fixed velocity of 20;
            // otherwise the record's amplitude and report velocity are used, but only when a
            // record and an amplitude exist.
            float leftAmp = float.NaN, leftCv = float.NaN, rightAmp = float.NaN, rightCv = float.NaN;

            if ((this.map.PktResults.Flags & ResultsFlags.IsAbsentLeft) == ResultsFlags.IsAbsentLeft)
            {
                leftAmp = 0;
                leftCv = 0;
            }
            else if (leftLimb != null && leftLimb.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly)
            {
                leftCv = 20;
                leftAmp = leftLimb.AmpPeakToPeak;
            }
            else if (!float.IsNaN(this.map.PktResults.AmpLeft) && leftLimb != null)
            {
                leftAmp = leftLimb.AmpPeakToPeak;
                leftCv = leftLimb.ReportCV;
            }

            if ((this.map.PktResults.Flags & ResultsFlags.IsAbsentRight) == ResultsFlags.IsAbsentRight)
            {
                rightAmp = 0;
                rightCv = 0;
            }
            else if (rightLimb != null && rightLimb.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly)
            {
                rightCv = 20;
                rightAmp = rightLimb.AmpPeakToPeak;
            }
            else if (!float.IsNaN(this.map.PktResults.AmpRight) && rightLimb != null)
            {
                rightAmp = rightLimb.AmpPeakToPeak;
                rightCv = rightLimb.ReportCV;
            }

            // Draws only when at least one limb has both values. A limb left as NaN, such as a
            // right leg with no valid record, is still passed to the chart generator.
            if ((!float.IsNaN(leftAmp) && !float.IsNaN(leftCv)) || (!float.IsNaN(rightAmp) && !float.IsNaN(rightCv)))
            {
                // The chart is square, using the shorter side of the border but never less than
                // the image's MinWidth. Example: a 300 by 250 border gives 250, and before layout
                // a zero size falls back to MinWidth.
                int squareSize = Convert.ToInt32(Math.Min(this.imterpretChartBorder.ActualWidth, this.imterpretChartBorder.ActualHeight));
               
                 squareSize = Convert.ToInt32(Math.Max(squareSize, this.imterpretChart.MinWidth));

                Font chartFont = null;
                Style style = this.FindResource(InterpretationChartStyleKey) as Style;
                if (style != null)
                {
                    // Font family and size come from the setters of the CommonTextStyles style,
                    // with the defaults used when a setter is absent. Sizes taken from the style
                    // are treated as pixels.
                    string fontName = style.Setters.Cast<Setter>().FirstOrDefault(s => s.Property == TextElement.FontFamilyProperty)?.Value.ToString() ?? DefaultFontName;

                    float fontSize = Convert.ToSingle(style.Setters.Cast<Setter>().FirstOrDefault(s => s.Property == TextElement.FontSizeProperty)?.Value ?? DefaultFontSize);

                    chartFont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                }
                else
                {
                    // This branch runs when the resource found under that key is not a Style; the
                    // two-argument Font constructor measures the size in points rather than
                    // pixels.
                    chartFont = new Font(DefaultFontName, DefaultFontSize);
                }

                // Uses the current PktResults limits, so the chart follows the results rebuilt
                // during load; each resize reruns this method and builds a new bitmap.
                Bitmap interpretationChart = PdfReportGenerator.GetDpnCheckInterpretatioChart(leftAmp, leftCv, rightAmp, rightCv, (float)this.map.PktResults.AmpNormalLimit, (float)this.map.PktResults.CVNormalLimit, chartFont, squareSize);

                this.imterpretChart.Source = GetBitmapSource(interpretationChart);

                // When no bitmap came back, visibility is left as it was.
                if (this.imterpretChart.Source != null)
                {
                    this.interpretationGuide.Visibility = Visibility.Visible;
                    this.imterpretChartBorder.Visibility = Visibility.Visible;
                    this.reqdFieldsWarningMsgs.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns null for a null bitmap. The finally block frees the handle even when creating
        /// the BitmapSource throws.
        /// </summary>
        private static BitmapSource GetBitmapSource(Bitmap bmp)
        {
            if (bmp != null)
            {
                // The HBITMAP handle returned by GetHbitmap is a GDI object; the BitmapSource holds
                // its own copy, so the handle is released here.
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }

            return null;
        }

        /// <summary>
        /// Populate results values and lower limit normal information
        /// </summary>
        private void PopulateResultsValuesAndLowerLimitNormalInformation(App app)
        {
            // Device firmware revision and type are taken from the last test in the map that has a
            // device packet and select which normal limits apply.
            PktDevice memMapGeneralDevice = this.map.Last(test => test.PktDevice != null).PktDevice;
            // Both limits depend on the firmware major revision and the device kind of that last
            // device packet. Last throws if no entry in the map has a device packet.
            ParameterNormalLimit ampParameterLimit = app.Settings.NormalLimits.GetAmplitudeNormalLimit((int)memMapGeneralDevice.FwRevMajor, memMapGeneralDevice.GetGenDevice);
            ParameterNormalLimit cvParameterLimit = app.Settings.NormalLimits.GetConductionVelocityNormalLimit((int)memMapGeneralDevice.FwRevMajor, memMapGeneralDevice.GetGenDevice);
            // The velocity warning labels apply only under the two options limited to completed
            // studies.
            bool isCmpApply = app.Settings.NormalLimits.UseRecommended == NormalLimitsOption.FixedThresholdForCompletedStudiesOnly || app.Settings.NormalLimits.UseRecommended == NormalLimitsOption.CompletedStudiesNegativeAndPositive;
            
            // Completed maps go to the archive manager and the rest to the pending manager; this
            // happens before PktResults is rebuilt from the map.
            if (this.map.IsCompleted)
            {
                app.ArchiveDataManager.UpdateMemMap(this.map, this.study);
            }
            else
            {
                app.PendingDataManager.UpdateMemMap(this.map, this.study);
            }
            
            // Replaces the results on the shared map, and every later read of map.PktResults on
            // this page, including the grid, chart and resize, uses this object.
            this.map.PktResults = new PktResults(this.map, ampParameterLimit, cvParameterLimit);

            // The warning labels are shown only when a completed-studies option applies and the
            // new results report the constant-cutoff warning.
            if (isCmpApply && this.map.PktResults.IsWarningConstantCutoff)
            {
                this.lblCvWarning1.Visibility = this.lblCvWarning2.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblCvWarning1.Visibility = this.lblCvWarning2.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Load technicians.
        /// </summary>
        /// <param name="app">App instance.</param>
        private void LoadPTechnicians(App app)
        {
            // Runs through the dispatcher so the combo box is rebuilt on its thread, whichever
            // thread raised the technician change.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.technicians = new Technicians(app.Settings.PathTechnicians);

                // Matching is case-insensitive, and TestTechnician must not be null. A match
                // raises SelectionChanged, whose handler copies the item's spelling into the study
                // and makes the box read-only.
                string technician = this.study.TestTechnician.ToLower();
                // Clearing first lets repeated loads, including those from
                // Technicians_PropertyChanged, rebuild the list without duplicates.
                this.cmbTechnician.Items.Clear();

                List<Technician> sorted = this.technicians.ToList();
                sorted.Sort(this.profileComparator);

                foreach (Technician item in sorted)
                {
                    ComboBoxItem i = new ComboBoxItem
                    {
                        Content = item.Name,
                        Tag = item
                    };
                    this.cmbTechnician.Items.Add(i);

                    if (technician == item.Name.ToLower())
                    {
                        this.cmbTechnician.SelectedItem = i; // To avoid a call to PropertyChanged
                    }
                }
            });
        }

        /// <summary>
        /// Load physician profiles.
        /// </summary>
        /// <param name="app">App instance.</param>
        private void LoadPhysicianProfiles(App app)
        {
            // Runs through the dispatcher for the same reason as LoadPTechnicians.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.physicians = new PhyProfiles(app.Settings.PathPhysicianProfiles);

                string physician = this.study.TestPhysician.ToLower();
                // The NPI may be null; comparing a profile NPI against null with Equals simply
                // gives no match.
                string npiNumber = this.study.NPINumber?.ToLower();
                string practiceName = this.study.Settings.Practice.ToLower();
                string practiceAddress1 = this.study.Settings.PracticeAddress1.ToLower();
                // TestPhysician, Practice and both practice addresses must be non-null here, as
                // each is lower-cased.
                string practiceAddress2 = this.study.Settings.PraticeAddress2.ToLower();

                this.cmbPhysician.Items.Clear();
                
                List<PhyProfile> sorted = this.physicians.ToList();
                sorted.Sort(this.profileComparator);

                foreach (PhyProfile item in sorted)
                {
                    ComboBoxItem i = new ComboBoxItem
                    {
                        Content = item.Name,
                        Tag = item
                    };
                    this.cmbPhysician.Items.Add(i);

                    // The NPI comparison is exact against the lower-cased study value, while the
                    // other fields are compared after lower-casing both sides.
                    bool isNpiMatched = item.NPINumber.Equals(npiNumber);
                    // Rebuilds the first address the way CmbPhysician_SelectionChanged wrote it.
                    // Example: Addr1 "A" and Addr2 "B" give "a, b"; with Addr2 blank the result is
                    // just "a".
                    bool isAddress1Matched = string.Concat(item.Addr1, !string.IsNullOrWhiteSpace(item.Addr1) && !string.IsNullOrWhiteSpace(item.Addr2) ? ADDRESS_SPLITTER : string.Empty, item.Addr2).ToLower() == practiceAddress1;

                    // A profile is selected only when all five fields match, so a study saved from
                    // a profile reopens with that profile and its fields locked, and any mismatch
                    // leaves the fields editable.
                    if (item.Name.ToLower() == physician &&
                        item.PracticeName.ToLower() == practiceName &&
                        isNpiMatched && isAddress1Matched &&
                        item.Addr3.ToLower() == practiceAddress2)
                    {
                        // study physician was saved.
                        this.cmbPhysician.SelectedItem = i; // To avoid a call to PropertyChanged
                        this.DisablePhysicianFields();
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the physician list after the profiles change; if the study no longer matches
        /// any profile, the free-text name is restored and the fields are unlocked.
        /// </summary>
        private void PhysicianProfiles_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            App app = (App)Application.Current;
            this.LoadPhysicianProfiles(app);

            // we are currently, rectify auto filling => reset keeping provided values
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.cmbPhysician.SelectedIndex == -1)
                {
                    this.DeselectPhysician();
                }
            });
        }

        /// <summary>
        /// TestPhysician data may not be available in the physician profile candidate, hence we need to deselect.
        /// </summary>
        private void DeselectPhysician()
        {
            // Setting the index to -1 raises SelectionChanged with no selected item, and that
            // handler does nothing in that case.
            this.cmbPhysician.SelectedIndex = -1;
            // Puts the study's stored name back as free text once no profile item is selected,
            // and lets the physician fields be edited again.
            this.cmbPhysician.Text = this.study.TestPhysician;
            this.cmbPhysician.IsReadOnly = this.txtNPI.IsReadOnly = this.txtAddress1.IsReadOnly = this.txtAddress2.IsReadOnly = this.txtPractice.IsReadOnly = false;
        }

        /// <summary>
        /// Rebuilds the technician list after a change; with no matching item, the stored name is
        /// put back as text in the editable box.
        /// </summary>
        private void Technicians_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            App app = (App)Application.Current;
            this.LoadPTechnicians(app);

            // we are currently, rectify auto filling => reset keeping provided values
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.cmbTechnician.SelectedIndex == -1)
                {
                    this.cmbTechnician.Text = this.study.TestTechnician;
                }
            });
        }

        /// <summary>
        /// Also runs when loading code selects a matching profile, so selection here always writes
        /// the profile name into TestPhysician.
        /// </summary>
        private void CmbPhysician_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem selectedPhysician = (ComboBoxItem)this.cmbPhysician.SelectedItem;

            if (selectedPhysician != null)
            {
                this.study.TestPhysician = (string)selectedPhysician.Content;

                // Items come only from LoadPhysicianProfiles, whose Tag is always the PhyProfile,
                // so this branch copies the practice, NPI and addresses into both the text boxes
                // and the study, then locks them.
                if (selectedPhysician.Tag != null)
                {
                    PhyProfile profile = (PhyProfile)selectedPhysician.Tag;

                    this.txtPractice.Text = profile.PracticeName;
                    this.txtNPI.Text = profile.NPINumber;
                    // Uses the same ", " joining rule that LoadPhysicianProfiles uses to match, so
                    // a study saved after this selection re-selects the profile on its next load.
                    this.txtAddress1.Text = profile.Addr1 + (!string.IsNullOrWhiteSpace(profile.Addr1) && !string.IsNullOrWhiteSpace(profile.Addr2) ? ADDRESS_SPLITTER : string.Empty) + profile.Addr2;
                    this.txtAddress2.Text = profile.Addr3;

                    this.study.Settings.Practice = this.txtPractice.Text;
                    this.study.NPINumber = this.txtNPI.Text;
                    this.study.Settings.PracticeAddress1 = this.txtAddress1.Text;
                    this.study.Settings.PraticeAddress2 = this.txtAddress2.Text;

                    this.DisablePhysicianFields();
                }

                // Refreshes bound controls because the study was written directly rather than
                // through the property setters.
                this.UpdateSources();
            }
        }

        /// <summary>
        /// Prevents user from changing physician fields when a predefined physician is selected
        /// </summary>
        private void DisablePhysicianFields()
        {
            // Reversed only by DeselectPhysician, which runs when a practice field, the physician
            // name or the profile list changes.
            this.cmbPhysician.IsReadOnly = true;
            this.txtNPI.IsReadOnly = true;
            this.txtAddress1.IsReadOnly = true;
            this.txtAddress2.IsReadOnly = true;
            this.txtPractice.IsReadOnly = true;
        }

        /// <summary>
        /// After a technician is chosen the combo box becomes read-only; it is made editable again
        /// only by rebuilding or clearing elsewhere.
        /// </summary>
        private void CmbTechnician_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem technician = (ComboBoxItem)this.cmbTechnician.SelectedItem;

            if (technician != null)
            {
                this.study.TestTechnician = (string)technician.Content;
                this.UpdateSources();
                this.cmbTechnician.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Libary buttonclick
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Routed event arguments</param>
        private void BtnNotes_Click(object sender, RoutedEventArgs e)
        {
            this.ShowNotesLibrary();
        }

        /// <summary>
        /// Opens the snippet dialog only when the app has snippets, places it near the right side
        /// of the main window, and appends the chosen snippet to the note. It returns true only
        /// when a snippet was inserted.
        /// </summary>
        private bool ShowNotesLibrary()
        {
            bool handled = false;
            App app = (App)Application.Current;
            if (app.Snippets != null && app.Snippets.Count > 0)
            {
                DialogInsertSnippet dialog = new DialogInsertSnippet();

                // Position it relatively to the parent window.
                Window parent = Window.GetWindow(this.txtNote);
                // The dialog sits 370 pixels left of the main window's right edge and 70 pixels
                // below the parent's top, measured from the parent window's position.
                dialog.Left = parent.Left + (Application.Current.MainWindow.ActualWidth - 370);
                dialog.Top = parent.Top + 70;

                dialog.ShowDialog();

                if (dialog.SelectedSnippet != null)
                {
                    var snippet = dialog.SelectedSnippet;
                    // Trailing whitespace is removed and one newline added before the snippet.
                    // Example: "abc  " plus prose "xyz" gives "abc", a newline, "xyz" and a
                    // newline; an empty note gives just "xyz" and a newline.
                    var text = this.txtNote.Text.TrimEnd();
                    if (text.Length > 0)
                    {
                        text += Environment.NewLine;
                    }

                    this.txtNote.Text = text + snippet.Prose + Environment.NewLine;
                    this.txtNote.Focus();

                    // Puts the caret after the inserted text so typing continues at the end.
                    this.txtNote.CaretIndex = this.txtNote.Text.Length;
                    handled = true;
                }
            }

            return handled;
        }

        /// <summary>
        /// A right-button press on the note opens the snippet library.
        /// </summary>
        private void TxtNoteOnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ShowNotesLibrary();
        }

        #region Clinical interpretation

        /// <summary>
        /// Keys are the radio buttons' XAML names, so renaming a button breaks the lookup in
        /// Rb_Click with a KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, ClinicalInterpretation> ClinicalInterpretationsRbs =
            new Dictionary<string, ClinicalInterpretation>
            {
                { "rbNormal", ClinicalInterpretation.Normal }, { "rbMild", ClinicalInterpretation.MildDPN }, { "rbModerate", ClinicalInterpretation.ModerateDPN }, { "rbSevere", ClinicalInterpretation.SevereDPN }, { "rbOther", ClinicalInterpretation.Other }
            };

        /// <summary>
        /// Makes the radio buttons toggle: a click on the button already recorded in checkedButton
        /// unchecks it and clears the interpretation, and any other click checks that button. The
        /// result is stored on the study as a byte.
        /// </summary>
        private void Rb_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            if (rb != null && rb.IsEnabled)
            {
                // Example: with Mild recorded, clicking Mild again unchecks it and stores Null;
                // clicking Severe instead checks Severe and stores SevereDPN.
                if (rb.Equals(this.checkedButton))
                {
                    rb.IsChecked = false;
                    this.checkedButton = null;
                }
                else
                {
                    rb.IsChecked = true;
                    this.checkedButton = rb;
                }

                // A cleared choice is stored as ClinicalInterpretation.Null.
                ClinicalInterpretation code = this.checkedButton != null ? ClinicalInterpretationsRbs[rb.Name] : ClinicalInterpretation.Null;

                // The study is written only when the code changes, but the change is logged on
                // every enabled click.
                if ((int)code != this.study.InterpretationCode)
                {
                    this.study.InterpretationCode = (byte)code;
                }

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed interpretation for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed interpretation for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        #endregion
        /// <summary>
        /// The note is saved only on losing focus, and only when the box is enabled and its text
        /// differs from the stored note; text typed without leaving the box is not yet in the
        /// study.
        /// </summary>
        private void TxtNote_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtNote.IsEnabled && this.study.StudyNote != this.txtNote.Text)
            {
                this.study.StudyNote = this.txtNote.Text;

                var app = (App)Application.Current;
                unsafeLogger.Info("Changed interpretation notes for study " + this.study.PatientId + " " + this.study.TestDate.ToString(app.Settings.DateFormat + " " + app.Settings.TimeFormat));
                safeLogger.Info("Changed interpretation notes for study " + this.study.TestDate.ToString(DATETIME_FORMAT) + "_" + (this.study.ExtData as MemoryMap)[0].PktDevice.SerialNbr);
            }
        }

        /// <summary>
        /// Selecting the whole text on focus lets a typed value replace the old one in the address
        /// and note boxes.
        /// </summary>
        private void TxtBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.IsEnabled)
                {
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// Resize image
        /// </summary>
        private void ResizeImage()
        {
            // Uses the same limb choice as PopulateAmplitudeAndConductionVelocity: the last record
            // per limb that is not NotValid.
            SensoryContainer leftLimb = null;
            SensoryContainer rightLimb = null;

            foreach (SensoryContainer sensoryRecord in this.study.SensoryCollection)
            {
                if (sensoryRecord.Limb == Limb.Left && sensoryRecord.WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    leftLimb = sensoryRecord;
                }
                else if (sensoryRecord.Limb == Limb.Right && sensoryRecord.WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    rightLimb = sensoryRecord;
                }
            }

            // Runs on every size change of the chart border and redraws at the new square size
            // from the current PktResults.
            this.RenderDpnCheckInterpretationChart((App)Application.Current, leftLimb, rightLimb);
        }

        /// <summary>
        /// Update sources
        /// </summary>
        public void UpdateSources()
        {
            // The DataContext is this page, set in the constructor. Each binding returned has its
            // validation errors cleared and its target re-read from the source, so values written
            // straight to the study appear in the controls.
            foreach (BindingExpression beTextBox in BindingOperations.GetSourceUpdatingBindings((DependencyObject)this.DataContext))
            {
                Validation.ClearInvalid(beTextBox);
                beTextBox.UpdateTarget();
            }
        }

        private void SetInterpretationNames()
        {
            // Studies whose first NCT segment has a software major revision above 1 relabel mild,
            // moderate and severe with the PN resource strings; otherwise the XAML labels stay.
            if (this.study.NctSegments.Count > 0 && this.study.NctSegments.First().SwRevMajor > 1)
            {
                this.rbMild.Content = this.FindResource("m_MildPN").ToString();
                this.rbModerate.Content = this.FindResource("m_ModeratePN").ToString();
                this.rbSevere.Content = this.FindResource("m_SeverePN").ToString();
            }
        }

        #endregion
    }
}
