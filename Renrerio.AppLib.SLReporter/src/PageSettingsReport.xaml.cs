/*
 * Shows and edits report settings for a settings popup: date and time formats, measurement units,
 * the report's chart choice, the default physician profile and three include flags. The
 * constructor builds the format tables and fills every control from the shared Settings object
 * while each control is disabled. It then creates the handler delegates and attaches them. After
 * that, each handler writes one user change straight back into Settings and ignores disabled
 * controls. Loaded sets the final enabled state from the lock flags, and the page is its own
 * DataContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.DataContracts;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
	/// Interaction logic for PageSettingsReport.xaml
	/// </summary>
	public partial class PageSettingsReport
    {
        /// <summary>
        /// Shared with the parent popup; every handler writes into this object rather than keeping
        /// local copies.
        /// </summary>
        private readonly Settings settings;
        /// <summary>
        /// Loaded from the path held in settings; only its default entry is read, to fill the
        /// profile text boxes.
        /// </summary>
        private readonly PhyProfiles profiles;

        /// <summary>
        /// Format strings used as combo item tags and stored in settings.DateFormat;
        /// dtFormatSelections holds the matching display labels at the same indexes.
        /// </summary>
        private string[] dtFormats;

        private string[] dtFormatSelections;

        /// <summary>
        /// Same pairing as the date arrays: tmFormats are the stored tags and tmFormatSelections
        /// the labels shown, index for index.
        /// </summary>
        private string[] tmFormats;

        private string[] tmFormatSelections;

        /// <summary>
        /// These delegates must be filled by InitializeDelegates before WireEventHandlers
        /// subscribes them, since subscribing a null field adds no handler.
        /// </summary>
        private SelectionChangedEventHandler cmbSetngDateFormat_SelectionChangedDel;
        private SelectionChangedEventHandler cmbSetngTimeFormat_SelectionChangedDel;
        private RoutedEventHandler measurement_Click;
        private RoutedEventHandler profile_LostFocus;
        private RoutedEventHandler reportChartChoice_Click;

        public PageSettingsReport(PopupSettings parent)
        {
            // settings is needed by the PhyProfiles constructor below, so it is assigned before
            // anything else.
            settings = parent.Settings;
            InitializeComponent();
            profiles = new PhyProfiles(settings.PathPhysicianProfiles);

            // The format arrays must exist before PopulateUISettings, which looks the stored
            // formats up in them.
            InitializeDateFormatsArrays();
            InitializeTimeFormatArrays();
            PopulateUISettings();

            // Setup delegates and wire-up event-handlers.
            InitializeDelegates();
            // Handlers are attached only after the controls are filled, so the initial selections
            // and checks do not write back into settings.
            WireEventHandlers();

            // Wire up the 'LOADED' event.
            Loaded += Page_Loaded;

            // Set the Page DataContext to this.
            DataContext = this;
        }

        #region Events and Event Handlers.

        private static void ClinName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Shared GotFocus handler for all five profile text boxes; selecting the whole text
            // lets typing replace it.
            if (sender is TextBox) (sender as TextBox).SelectAll();
        }

        /// <summary>
		/// Load the data for a combo-box with an array of values and tags.
		/// </summary>
		/// <param name="cmb">The combo-box to load.</param>
		/// <param name="values">The values that will appear in the combo-box.</param>
		/// <param name="tags">The tag data associated with each combo-box value.</param>
		/// <param name="sel">The currently selected item.</param>
		private static void LoadComboBoxContent(ComboBox cmb, string[] values, string[] tags, int sel)
        {
            // values and tags are parallel arrays: item i shows values[i] and carries tags[i], so
            // tags must be at least as long as values. Setting SelectedIndex raises
            // SelectionChanged if a handler is attached, which is why callers disable the combo
            // first.
            cmb.Items.Clear();
            for (var i = 0; i < values.Length; i++)
            {
                var cbi = new ComboBoxItem();
                cbi.Tag = tags[i];
                cbi.Content = values[i];
                cmb.Items.Add(cbi);
            }
            cmb.SelectedIndex = sel;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            #region Verify Controls Initialize IsEnabled as per settings.

            // Subscribed on Loaded; every other handler is attached in the constructor by
            // WireEventHandlers.
            btnEditSnippets.Click += BtnEditSnippets_Click;

            // Enable the controls per the Settings values.
            // A control stays enabled unless both IsLockLocalUser and IsSecureRemoteInstall are
            // set. This runs on Loaded, after PopulateUISettings re-enabled everything in the
            // constructor.
            rbMeasureUS.IsEnabled = rbMeasureMetric.IsEnabled = rbSeverityScale.IsEnabled = rbInterpretationGuide.IsEnabled = rbNeitherChart.IsEnabled = chkTechnicianOption.IsEnabled = chkWeightOption.IsEnabled = chkPracticeOption.IsEnabled = !settings.IsLockLocalUser || !settings.IsSecureRemoteInstall;
            // The weight check box is hidden whatever the settings, though its check state is
            // still loaded from IsWeightEnabled.
            chkWeightOption.Visibility = Visibility.Collapsed;

            #endregion Verify Controls Initialize IsEnabled as per settings.
        }

        /// <summary>
        /// Pass-through to settings; with DataContext set to this page, a binding on this property
        /// reads and writes the settings flag directly.
        /// </summary>
        public bool IsTechnicianIncluded
        {
            get => settings.IsTechnicianIncluded;
            set => settings.IsTechnicianIncluded = value;
        }

        public bool IsWeightEnabled
        {
            get => settings.IsWeightEnabled;
            set => settings.IsWeightEnabled = value;
        }

        public bool IsPracticeEnabled
        {
            get => settings.IsPracticeEnabled;
            set => settings.IsPracticeEnabled = value;
        }
        #region Snippet Editor

        private void BtnEditSnippets_Click(object sender, RoutedEventArgs e)
        {
            // Marks the click handled so it does not bubble further; ShowDialog blocks until the
            // snippet editor closes.
            e.Handled = true;

            var dg = new DialogEditSnippets() { };
            dg.ShowDialog();
        }

        #endregion

        /// <summary>
		/// Event Handler Date Format selection changed.
		/// </summary>
		private void CmbSetngDateFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmb = sender as ComboBox;
            // The IsEnabled check skips selections made while PopulateUISettings has the combo
            // disabled, and SelectedIndex -1 leaves nothing to store. The stored value is the tag,
            // which is the format string, not the shown label.
            if (cmb.IsEnabled && cmb.SelectedIndex >= 0)
            {
                var cbi = (ComboBoxItem)cmb.SelectedItem;
                settings.DateFormat = (string)cbi.Tag;
            }
        }

        private void CmbSetngTimeFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as the date handler: only an enabled combo with a selection stores its
            // tag, here into settings.TimeFormat.
            var cmb = sender as ComboBox;
            if (cmb.IsEnabled && cmb.SelectedIndex >= 0)
            {
                var cbi = (ComboBoxItem)cmb.SelectedItem;
                settings.TimeFormat = (string)cbi.Tag;
            }
        }

        private void Measurement_Click(object sender, RoutedEventArgs e)
        {
            // Shared by both unit buttons; it reads which button is checked rather than which was
            // clicked, and it leaves the setting unchanged if neither is checked.
            var rb = (RadioButton)sender;
            if (rb.IsEnabled)
            {
                if (rbMeasureUS.IsChecked == true)
                {
                    settings.MeasurementUnits = MeasureUnits.US;
                }
                else if (rbMeasureMetric.IsChecked == true)
                {
                    settings.MeasurementUnits = MeasureUnits.Metric;
                }
            }
        }

        private void Profile_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                var tb = (TextBox)sender;
                if (tb.IsEnabled)
                {
                    // The control's Name decides which settings field gets the text; names not
                    // listed change nothing.
                    switch (tb.Name)
                    {
                        case "clinName":
                            settings.Clinician = tb.Text;
                            break;
                        case "practName":
                            settings.Practice = tb.Text;
                            break;
                        case "addr1":
                            settings.Address1 = tb.Text;
                            break;
                        case "addr2":
                            settings.Address2 = tb.Text;
                            break;
                        case "addr3":
                            settings.Address3 = tb.Text;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void ReportOptionSelected_Click(object sender, RoutedEventArgs e)
        {
            // Shared by the three chart buttons; like the units handler, it checks the group's
            // state rather than the sender, and it ignores disabled senders.
            var rb = (RadioButton)sender;
            if (rb.IsEnabled)
            {
                if (rbSeverityScale.IsChecked == true)
                {
                    settings.ReportChartOptionSelected = ReportChartOption.SeverityChart;
                }
                else if (rbNeitherChart.IsChecked == true)
                {
                    settings.ReportChartOptionSelected = ReportChartOption.None;
                }
                else // the default is rbInterpretationGuide.IsChecked == true
                {
                    settings.ReportChartOptionSelected = ReportChartOption.InterpretationGuide;
                }
            }
        }

        #endregion Events and Event Handlers.

        private void PopulateUISettings()
        {
            #region Date-Time Format

            var self = this;
            // Disabled while loading so the handler's IsEnabled guard ignores the programmatic
            // selection.
            self.cmbSetngDateFormat.IsEnabled = false;

            // IndexOf returns -1 when the stored format is not in the table, and the clamp turns
            // that into 0, the first entry. For example, a stored "d MMM yyyy" selects the current
            // culture's pattern, while a stored "MM-dd-yyyy" selects its own index.
            var i = Array.IndexOf(dtFormats, settings.DateFormat);
            i = i > 0 ? i : 0;
            LoadComboBoxContent(self.cmbSetngDateFormat, dtFormatSelections, dtFormats, i);

            self.cmbSetngDateFormat.IsEnabled = true;
            self.cmbSetngTimeFormat.IsEnabled = false;

            // Same lookup and clamp for time: an unknown stored format falls back to index 0,
            // "HH:mm:ss".
            i = Array.IndexOf(tmFormats, settings.TimeFormat);
            i = i > 0 ? i : 0;
            LoadComboBoxContent(self.cmbSetngTimeFormat, tmFormatSelections, tmFormats, i);
            self.cmbSetngTimeFormat.IsEnabled = true;

            self.rbMeasureUS.IsEnabled = false;
            self.rbMeasureMetric.IsEnabled = false;

            // Any value other than US checks Metric.
            if (settings.MeasurementUnits == MeasureUnits.US) self.rbMeasureUS.IsChecked = true;
            else self.rbMeasureMetric.IsChecked = true;

            self.rbMeasureUS.IsEnabled = true;
            self.rbMeasureMetric.IsEnabled = true;

            #region Report options

            var scaleRb = self.rbSeverityScale;
            var guideRb = self.rbInterpretationGuide;
            var neitherRb = self.rbNeitherChart;
            // The chart radio buttons are disabled while the stored option is checked. Any value
            // other than SeverityChart or None checks Interpretation Guide, which matches the
            // handler's else branch.
            self.rbInterpretationGuide.IsEnabled = self.rbNeitherChart.IsEnabled = scaleRb.IsEnabled = false;

            if (settings.ReportChartOptionSelected == ReportChartOption.SeverityChart) self.rbSeverityScale.IsChecked = true;
            else if (settings.ReportChartOptionSelected == ReportChartOption.None) self.rbNeitherChart.IsChecked = true;
            else self.rbInterpretationGuide.IsChecked = true;

            self.rbSeverityScale.IsEnabled = scaleRb.IsEnabled = self.rbInterpretationGuide.IsEnabled = self.rbNeitherChart.IsEnabled = guideRb.IsEnabled = neitherRb.IsEnabled = true;

            #endregion Report options

            #region Physician Profile

            var app = (App)Application.Current;
            // Only the first profile flagged IsDefault is used; with none, all six boxes are
            // blanked so no earlier values remain.
            var p = profiles.Where(x => x.IsDefault == true).FirstOrDefault();
            if (p != null)
            {
                self.clinName.Text = p.Name;
                self.npi.Text = p.NPINumber;
                self.practName.Text = p.PracticeName;
                self.addr1.Text = p.Addr1;
                self.addr2.Text = p.Addr2;
                self.addr3.Text = p.Addr3;
            }
            else
            {
                self.clinName.Text = string.Empty;
                self.npi.Text = string.Empty;
                self.practName.Text = string.Empty;
                self.addr1.Text = string.Empty;
                self.addr2.Text = string.Empty;
                self.addr3.Text = string.Empty;
            }

            #endregion Physician Profile
            // Check states are set directly from settings; unlike the other controls, these are
            // not disabled while being set.
            self.chkWeightOption.IsChecked = settings.IsWeightEnabled;
            self.chkPracticeOption.IsChecked = settings.IsPracticeEnabled;
            self.chkTechnicianOption.IsChecked = settings.IsTechnicianIncluded;

            #endregion Date-Time Format
        }

        /// <summary>
		/// Initialize the time format arrays.
		/// </summary>
		private void InitializeTimeFormatArrays()
        {
            // Tags stored in settings.TimeFormat; order matters because index 0 is the fallback
            // for unknown values.
            tmFormats = new string[]{ "HH:mm:ss", "HH:mm", "h:mm:ss", "h:mm", "h:mm:ss tt", "h:mm tt" };

            // Generate the selection labels.
            var dtWrk = new DateTime(DateTime.Today.Year, 3, 4, 15, 30, 55);
            // Labels come from a fixed time of 15:30:55 in the invariant culture, so "HH:mm" shows
            // "15:30", "h:mm:ss" shows "3:30:55" and "h:mm tt" shows "3:30 PM", whatever the
            // user's culture.
            tmFormatSelections = tmFormats.Select(tf => dtWrk.ToString(tf, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
		/// Initialize the date formats arrays from both the current culture and a list of common formats.
		/// </summary>
		private void InitializeDateFormatsArrays()
        {
            // Create a list of COMMON date formats.
            var dtWorking = new List<string>();

            // Add the CURRENT CULTURE format.
            var ci = Thread.CurrentThread.CurrentCulture;
            // The culture's short date pattern goes first, so it is index 0 and the fallback for
            // unknown stored formats. If it equals one of the fixed patterns below, Distinct keeps
            // only this first copy.
            dtWorking.Add(ci.DateTimeFormat.ShortDatePattern);

            // The fixed patterns vary month and day padding and the separator (slash, space, dash,
            // dot); all of them put the month before the day.
            dtWorking.Add("M/d/yyyy");
            dtWorking.Add("MM/dd/yyyy");
            dtWorking.Add("M/dd/yyyy");
            dtWorking.Add("M d yyyy");
            dtWorking.Add("MM dd yyyy");
            dtWorking.Add("M dd yyyy");
            dtWorking.Add("M-d-yyyy");
            dtWorking.Add("MM-dd-yyyy");
            dtWorking.Add("M-dd-yyyy");
            dtWorking.Add("M.d.yyyy");
            dtWorking.Add("MM.dd.yyyy");
            dtWorking.Add("M.dd.yyyy");

            // Convert the list of date TAGS to a string array of distinct dates.
            dtFormats = dtWorking.Distinct().ToArray();

            // Generate the selection labels.
            dtFormatSelections = dtFormats.Select(DateTime.Now.Date.ToString).ToArray();
        }

        /// <summary>
		/// Initialize the event-handler delegate variables.
		/// </summary>
		private void InitializeDelegates()
        {
            // Form level events
            cmbSetngDateFormat_SelectionChangedDel = new SelectionChangedEventHandler(CmbSetngDateFormat_SelectionChanged);
            cmbSetngTimeFormat_SelectionChangedDel = new SelectionChangedEventHandler(CmbSetngTimeFormat_SelectionChanged);
            measurement_Click = new RoutedEventHandler(Measurement_Click);
            profile_LostFocus = new RoutedEventHandler(Profile_LostFocus);
            reportChartChoice_Click = new RoutedEventHandler(ReportOptionSelected_Click);
        }

        /// <summary>
		/// Wire-up all of the event handlers.
		/// </summary>
		private void WireEventHandlers()
        {
            // Form level events
            var self = this;
            // One GotFocus delegate serves all five profile boxes; the npi box gets neither
            // GotFocus nor LostFocus handling here.
            RoutedEventHandler gotFocus_Handler = new RoutedEventHandler(ClinName_GotFocus);
            self.cmbSetngDateFormat.SelectionChanged += cmbSetngDateFormat_SelectionChangedDel;
            self.cmbSetngTimeFormat.SelectionChanged += cmbSetngTimeFormat_SelectionChangedDel;
            // Both unit buttons share one delegate, as do the three chart buttons, because each
            // handler reads the whole group's state.
            self.rbMeasureMetric.Click += measurement_Click;
            self.rbMeasureUS.Click += measurement_Click;
            self.rbInterpretationGuide.Click += reportChartChoice_Click;
            self.rbSeverityScale.Click += reportChartChoice_Click;
            self.rbNeitherChart.Click += reportChartChoice_Click;
            // LostFocus rather than per-keystroke events, so settings is updated once, when the
            // box is left.
            self.clinName.LostFocus += profile_LostFocus;
            self.practName.LostFocus += profile_LostFocus;
            self.addr1.LostFocus += profile_LostFocus;
            self.addr2.LostFocus += profile_LostFocus;
            self.addr3.LostFocus += profile_LostFocus;
            self.clinName.GotFocus += gotFocus_Handler;
            self.practName.GotFocus += gotFocus_Handler;
            self.addr1.GotFocus += gotFocus_Handler;
            self.addr2.GotFocus += gotFocus_Handler;
            self.addr3.GotFocus += gotFocus_Handler;
        }
    }
}
