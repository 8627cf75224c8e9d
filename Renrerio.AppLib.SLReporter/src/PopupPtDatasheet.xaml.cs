/*
 * A WPF dialog that edits the treatment part of a patient datasheet held in a MemoryMap. On load
 * it fills parameter values from the map's two report tests, and fills the goal, DPN check,
 * previous-test, medication, referral and free-text controls from the map's PktTreatment. On OK it
 * reads the same controls back into that PktTreatment, creating one if the map has none, then sets
 * DialogResult true; Cancel sets it false and closes. Click handlers wired during load keep paired
 * or grouped checkboxes mutually exclusive, and the read-back gives the first checked box
 * precedence if several are set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter {
    /// <summary>
    /// Interaction logic for PopupPtDatasheet.xaml
    /// </summary>
    public partial class PopupPtDatasheet : Window {

        /// <summary>
        /// Custom format "0" rounds to a whole number with no decimals, so an amplitude of 12.6 is
        /// shown as "13".
        /// </summary>
        private const string PEAK_TO_PEAK_AMPLITUDE_FORMAT = "0";
        private const string CONDUCTION_VELOCITY_FORMAT = "0";
        /// <summary>
        /// Placeholder for the conduction velocity value when the wave is absent or CV is NaN.
        /// </summary>
        private const string VALUE_NOT_SET_DEFAULT_TEXT = "--";
        /// <summary>
        /// Height cap for screens taller than this; PrimaryScreenHeight is in device-independent
        /// units, like Height.
        /// </summary>
        private const int DEFAULT_WINDOW_HEIGHT = 1054;
        private const double WINDOW_HEIGHT_RATIO_FOR_SMALL_SCREEN = 0.9;
        /// <summary>
        /// Record read on load and written on OK; it may be null, in which case neither the Loaded
        /// nor the OK handler is attached.
        /// </summary>
        private MemoryMap map;

        /// <summary>
        /// With a null map only Cancel is wired, so the controls keep their XAML defaults and OK
        /// does nothing.
        /// </summary>
        public PopupPtDatasheet(MemoryMap map) {
            InitializeComponent();
            this.map = map;
            if (this.map != null) {
                Loaded += PopupPtDatasheet_Loaded;
                btnOk.Click += BtnOk_Click;
            }
            btnCancel.Click += BtnCancel_Click;
            // A screen 1200 tall gets height 1054; a screen 900 tall gets 900 * 0.9 = 810, which
            // leaves room for the taskbar and title bar.
            if (SystemParameters.PrimaryScreenHeight > PopupPtDatasheet.DEFAULT_WINDOW_HEIGHT) {
                Height = PopupPtDatasheet.DEFAULT_WINDOW_HEIGHT;
            } else {
                Height = SystemParameters.PrimaryScreenHeight * PopupPtDatasheet.WINDOW_HEIGHT_RATIO_FOR_SMALL_SCREEN;
            }
        }

        /// <summary>
        /// The speciality is the checkbox caption itself, and InitializeReferralSection matches
        /// stored referrals against the same caption, so editing a caption stops older referrals
        /// from reloading. A name typed next to an unchecked box is discarded because the method
        /// returns null.
        /// </summary>
        private static Referral GetReferral(CheckBox chk, TextBox name) {
            Referral referral = new Referral();
            referral.Speciality = (string)chk.Content;
            referral.Name = name.Text.Trim();
            if (chk.IsChecked == true)
                return referral;
            return null;
        }

        /// <summary>
        /// Returns null only when all three trimmed fields are empty, so a row with just a dose,
        /// for example "   " name, "5 mg" dose and empty directions, is still kept.
        /// </summary>
        private static MedicationTheraphy GetMedTheraphy(string name, string dose, string directions) {
            MedicationTheraphy medTehrapy = new MedicationTheraphy();
            medTehrapy.Name = name.Trim();
            medTehrapy.Dose = dose.Trim();
            medTehrapy.Directions = directions.Trim();
            if (!string.IsNullOrEmpty(medTehrapy.Name) || !string.IsNullOrEmpty(medTehrapy.Dose) || !string.IsNullOrEmpty(medTehrapy.Directions))
                return medTehrapy;
            return null;
        }

        /// <summary>
        /// Box 1 wins if both are checked; neither checked gives PtTreatmentGoal.Null, which
        /// reloads as both boxes cleared.
        /// </summary>
        private static PtTreatmentGoal GetGoal(CheckBox chk1, CheckBox chk2) {
            if (chk1.IsChecked == true)
                return PtTreatmentGoal.Achieving;
            if (chk2.IsChecked == true)
                return PtTreatmentGoal.NeedsImprovement;
            return PtTreatmentGoal.Null;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Writes into the map's PktTreatment object in place rather than building a copy. Nothing
        /// here writes a file; the dialog only fills the record and reports the result through
        /// DialogResult.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e) {
            MedicationTheraphy medTheraphy;
            Referral referral;

            // Created on demand so a map with no previous treatment gets one on its first OK.
            if (this.map.PktTreatment == null)
                this.map.PktTreatment = new PktTreatment();
            PktTreatment treatment = this.map.PktTreatment;

            treatment.CheckFeet = GetGoal(this.chk1chkfeet, this.chk2chkfeet);
            treatment.CleanFeet = GetGoal(this.chk1dryfeet, this.chk2dryfeet);
            treatment.Footwear = GetGoal(this.chk1footwear, this.chk2footwear);
            treatment.LoseWeight = GetGoal(this.chk1weight, this.chk2weight);
            treatment.LowerA1c = GetGoal(this.chk1LowerA1c, this.chk2LowerA1c);
            treatment.LowerBP = GetGoal(this.chk1bp, this.chk2bp);
            treatment.LowerTriglycerides = GetGoal(this.chk1triglycerides, this.chk2triglycerides);
            treatment.ProtectFeet = GetGoal(this.chk1profeet, this.chk2profeet);
            treatment.NoSmoking = GetGoal(this.chk1smoking, this.chk2smoking);
            treatment.SkinMoisterizer = GetGoal(this.chk1moist, this.chk2moist);
            // Normal takes precedence over Abnormal; neither checked gives Null.
            treatment.DPNCheckResults = this.chkNormal.IsChecked == true ?
                                PtDPNCheckupResults.Normal :
                                this.chkAbnormal.IsChecked == true ?
                                PtDPNCheckupResults.Abnormal :
                                PtDPNCheckupResults.Null;
            // Empty or whitespace text stores -1, the value InitializeTestResultsSection treats as
            // no previous date. Text that parses under neither rule also stores -1.
            if (!string.IsNullOrEmpty(this.txtLastTestDate.Text.Trim())) {
                DateTime lastTestDate;
                // Parses first with Settings.DateFormat, the format the load side shows, and
                // falls back to the current culture's rules for other typed dates.
                if (DateTime.TryParseExact(this.txtLastTestDate.Text, ((App)Application.Current).Settings.DateFormat, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out lastTestDate) ||
                    DateTime.TryParse(this.txtLastTestDate.Text, out lastTestDate))
                    treatment.PrevTestDate = UnixUtcTime.ToUnixUtcTime(lastTestDate);
                else
                    treatment.PrevTestDate = -1;
            }
            else {
                treatment.PrevTestDate = -1;
            }
            // Precedence is Same, then Improved, then Worse; none checked gives Null.
            treatment.ResultsChange = this.chkSame.IsChecked == true ?
                                    PtDPNResultsChange.Same :
                                    this.chkImproved.IsChecked == true ?
                                    PtDPNResultsChange.Improved :
                                    this.chkWorse.IsChecked == true ?
                                    PtDPNResultsChange.Worse :
                                    PtDPNResultsChange.Null;
            // The list is cleared and rebuilt from the three rows in order, and blank rows are
            // skipped. For example, with row 1 blank and row 2 filled, the row 2 entry lands at
            // index 0 and reloads into row 1.
            treatment.MedTheraphies.Clear();
            medTheraphy = GetMedTheraphy(this.txtMedName1.Text, this.txtMedDose1.Text, this.txtMedDesc1.Text);
            if (medTheraphy != null)
                treatment.MedTheraphies.Add(medTheraphy);
            medTheraphy = GetMedTheraphy(this.txtMedName2.Text, this.txtMedDose2.Text, this.txtMedDesc2.Text);
            if (medTheraphy != null)
                treatment.MedTheraphies.Add(medTheraphy);
            medTheraphy = GetMedTheraphy(this.txtMedName3.Text, this.txtMedDose3.Text, this.txtMedDesc3.Text);
            if (medTheraphy != null)
                treatment.MedTheraphies.Add(medTheraphy);
            // Rebuilt the same way, in the fixed order Endocrinology, Podiatry, Neurology, with
            // unchecked boxes skipped.
            treatment.Referrals.Clear();
            referral = GetReferral(chkEndocrinology, txtEndocrinology);
            if (referral != null)
                treatment.Referrals.Add(referral);
            referral = GetReferral(chkPodiatry, txtPodiatry);
            if (referral != null)
                treatment.Referrals.Add(referral);
            referral = GetReferral(chkNeurology, txtNeurology);
            if (referral != null)
                treatment.Referrals.Add(referral);
            // Stored as typed, without the trimming applied to the other text fields.
            treatment.Other = this.txtOther.Text;
            // Makes sure the folder of the map's current path exists. Setting DialogResult on a
            // window shown with ShowDialog also closes it, so no Close call follows.
            FileHelper.CreateDirectoryIfNotExists(System.IO.Path.GetDirectoryName(this.map.CurrentPath));
            this.DialogResult = true;
        }

        /// <summary>
        /// Runs only when a map was supplied. Each section restores its own controls, and the
        /// checkbox handlers are attached after the values are set.
        /// </summary>
        private void PopupPtDatasheet_Loaded(object sender, RoutedEventArgs e) {
            InitializeTestParamResultsSection();
            InitializeTestResultsSection();
            InitializeTreatmentStatusSection();
            InitializeMedTheraphySection();
            InitializeReferralSection();
            // With no treatment the text is null, which the TextBox shows as empty.
            txtOther.Text = this.map.PktTreatment?.Other;
            InitializeTextGotFocus();
        }

        /// <summary>
        /// GetReportTests yields up to two tests, and the cases are handled like this. Both
        /// present: two value columns. Only the first: the second column's labels stay hidden. Only
        /// the second: its values go in column 1 under its own caption. Neither: column 1 keeps its
        /// XAML text.
        /// </summary>
        private void InitializeTestParamResultsSection() {
            PktTest[] tests = new PktTest[2];
            this.map.GetReportTests(out tests[0], out tests[1]);
            this.blkParam2.Visibility = this.blkAmp2.Visibility = this.blkCV2.Visibility = Visibility.Collapsed;

            if (tests[0] != null) {
                InitializeTestParamResultsAmpCv(tests[0], this.blkAmp1Val, this.blkCV1, this.blkCV1Val);
                if (tests[1] != null) {
                    // Both the labels and the value blocks of column 2 are shown again here.
                    this.blkParam2.Visibility = this.blkAmp2Val.Visibility = this.blkCV2Val.Visibility = Visibility.Visible;
                    this.blkAmp2.Visibility = this.blkCV2.Visibility = Visibility.Visible;
                    InitializeTestParamResultsAmpCv(tests[1], this.blkAmp2Val, this.blkCV2, this.blkCV2Val);
                }
            } else if (tests[1] != null) {
                InitializeTestParamResultsAmpCv(tests[1], this.blkAmp1Val, this.blkCV1, this.blkCV1Val);
                // Copies the second test's caption so the values in column 1 are labelled with the
                // test they came from.
                this.blkParam1.Text = this.blkParam2.Text;
            }
            // The DPN Normal/Abnormal pair is restored here, while its exclusivity handler is
            // attached in InitializeTreatmentStatusSectionHandlers.
            if (this.map.PktTreatment != null) {
                this.chkNormal.IsChecked = this.map.PktTreatment.DPNCheckResults == PtDPNCheckupResults.Normal;
                this.chkAbnormal.IsChecked = this.map.PktTreatment.DPNCheckResults == PtDPNCheckupResults.Abnormal;
            }
        }

        /// <summary>
        /// An absent wave shows the localized "undetected" text for amplitude and the placeholder
        /// for CV. Otherwise the amplitude is formatted, and CV is formatted unless it is NaN.
        /// </summary>
        private void InitializeTestParamResultsAmpCv(PktTest test, TextBlock blkAmpVal, TextBlock blkCv, TextBlock blkCvVal) {
            if (test.WaveResultStatus == Renrerio.DataContracts.WaveResultsStatus.Absent) {
                blkAmpVal.Text = FindResource("m_Undetected").ToString();
                blkCvVal.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            }
            else {
                blkAmpVal.Text = test.PktSwResults.AmpPkToPk.ToString(PEAK_TO_PEAK_AMPLITUDE_FORMAT);
                if (!Single.IsNaN(test.PktSwResults.CV))
                    blkCvVal.Text = test.PktSwResults.CV.ToString(CONDUCTION_VELOCITY_FORMAT);
                else
                    blkCvVal.Text = VALUE_NOT_SET_DEFAULT_TEXT;
            }
            // Both values get one leading space in every case, placeholders included.
            blkAmpVal.Text = " " + blkAmpVal.Text;
            blkCvVal.Text = " " + blkCvVal.Text;
        }

        /// <summary>
        /// Mirrors GetGoal: Achieving checks box 1, NeedsImprovement checks box 2, and Null clears
        /// both. Without a treatment the boxes keep their XAML state, but the handlers are still
        /// attached.
        /// </summary>
        private void InitializeTreatmentStatusSection() {
            if (this.map.PktTreatment != null) {
                PktTreatment t = this.map.PktTreatment;
                this.chk1chkfeet.IsChecked = t.CheckFeet == PtTreatmentGoal.Achieving;
                this.chk2chkfeet.IsChecked = t.CheckFeet == PtTreatmentGoal.NeedsImprovement;
                this.chk1dryfeet.IsChecked = t.CleanFeet == PtTreatmentGoal.Achieving;
                this.chk2dryfeet.IsChecked = t.CleanFeet == PtTreatmentGoal.NeedsImprovement;
                this.chk1footwear.IsChecked = t.Footwear == PtTreatmentGoal.Achieving;
                this.chk2footwear.IsChecked = t.Footwear == PtTreatmentGoal.NeedsImprovement;
                this.chk1weight.IsChecked = t.LoseWeight == PtTreatmentGoal.Achieving;
                this.chk2weight.IsChecked = t.LoseWeight == PtTreatmentGoal.NeedsImprovement;
                this.chk1LowerA1c.IsChecked = t.LowerA1c == PtTreatmentGoal.Achieving;
                this.chk2LowerA1c.IsChecked = t.LowerA1c == PtTreatmentGoal.NeedsImprovement;
                this.chk1bp.IsChecked = t.LowerBP == PtTreatmentGoal.Achieving;
                this.chk2bp.IsChecked = t.LowerBP == PtTreatmentGoal.NeedsImprovement;
                this.chk1triglycerides.IsChecked = t.LowerTriglycerides == PtTreatmentGoal.Achieving;
                this.chk2triglycerides.IsChecked = t.LowerTriglycerides == PtTreatmentGoal.NeedsImprovement;
                this.chk1profeet.IsChecked = t.ProtectFeet == PtTreatmentGoal.Achieving;
                this.chk2profeet.IsChecked = t.ProtectFeet == PtTreatmentGoal.NeedsImprovement;
                this.chk1smoking.IsChecked = t.NoSmoking == PtTreatmentGoal.Achieving;
                this.chk2smoking.IsChecked = t.NoSmoking == PtTreatmentGoal.NeedsImprovement;
                this.chk1moist.IsChecked = t.SkinMoisterizer == PtTreatmentGoal.Achieving;
                this.chk2moist.IsChecked = t.SkinMoisterizer == PtTreatmentGoal.NeedsImprovement;
            }
            InitializeTreatmentStatusSectionHandlers();
        }

        /// <summary>
        /// Each box's Tag holds its partner so the single ChkOption_Click handler can uncheck it
        /// without a lookup. A new pair needs both Tags and both Click subscriptions, or the pair
        /// can end up with both boxes checked.
        /// </summary>
        private void InitializeTreatmentStatusSectionHandlers() {
            RoutedEventHandler handler = new RoutedEventHandler(ChkOption_Click);
            this.chk1bp.Tag = this.chk2bp;
            this.chk2bp.Tag = this.chk1bp;
            this.chk1bp.Click += handler;
            this.chk2bp.Click += handler;
            this.chk1chkfeet.Tag = this.chk2chkfeet;
            this.chk2chkfeet.Tag = this.chk1chkfeet;
            this.chk1chkfeet.Click += handler;
            this.chk2chkfeet.Click += handler;
            this.chk1dryfeet.Tag = this.chk2dryfeet;
            this.chk2dryfeet.Tag = this.chk1dryfeet;
            this.chk1dryfeet.Click += handler;
            this.chk2dryfeet.Click += handler;
            this.chk1footwear.Tag = this.chk2footwear;
            this.chk2footwear.Tag = this.chk1footwear;
            this.chk1footwear.Click += handler;
            this.chk2footwear.Click += handler;
            this.chk1LowerA1c.Tag = this.chk2LowerA1c;
            this.chk2LowerA1c.Tag = this.chk1LowerA1c;
            this.chk1LowerA1c.Click += handler;
            this.chk2LowerA1c.Click += handler;
            this.chk1moist.Tag = this.chk2moist;
            this.chk2moist.Tag = this.chk1moist;
            this.chk1moist.Click += handler;
            this.chk2moist.Click += handler;
            this.chk1profeet.Tag = this.chk2profeet;
            this.chk2profeet.Tag = this.chk1profeet;
            this.chk1profeet.Click += handler;
            this.chk2profeet.Click += handler;
            this.chk1smoking.Tag = this.chk2smoking;
            this.chk2smoking.Tag = this.chk1smoking;
            this.chk1smoking.Click += handler;
            this.chk2smoking.Click += handler;
            this.chk1triglycerides.Tag = this.chk2triglycerides;
            this.chk2triglycerides.Tag = this.chk1triglycerides;
            this.chk1triglycerides.Click += handler;
            this.chk2triglycerides.Click += handler;
            this.chk1weight.Tag = this.chk2weight;
            this.chk2weight.Tag = this.chk1weight;
            this.chk1weight.Click += handler;
            this.chk2weight.Click += handler;
            // The DPN check pair uses the same mechanism as the goal pairs.
            this.chkAbnormal.Tag = this.chkNormal;
            this.chkNormal.Tag = this.chkAbnormal;
            this.chkAbnormal.Click += handler;
            this.chkNormal.Click += handler;
        }

        /// <summary>
        /// With a stored treatment, a PrevTestDate of -1 shows the localized N/A text and any other
        /// value is converted from Unix UTC to local time. Without one, the date comes from
        /// TestManagerPage.GetPreviousStudyDate and the results-change boxes keep their XAML state.
        /// Dates are formatted with Settings.DateFormat, the first format BtnOk_Click tries when
        /// parsing.
        /// </summary>
        private void InitializeTestResultsSection() {
            if (this.map.PktTreatment != null) {
                PktTreatment t = this.map.PktTreatment;
                if (t.PrevTestDate != -1)
                    this.txtLastTestDate.Text = (UnixUtcTime.ToLocalTime(t.PrevTestDate)).ToString(((App)Application.Current).Settings.DateFormat);
                else
                    this.txtLastTestDate.Text = FindResource("m_N_A").ToString();
                this.chkSame.IsChecked = t.ResultsChange == PtDPNResultsChange.Same;
                this.chkImproved.IsChecked = t.ResultsChange == PtDPNResultsChange.Improved;
                this.chkWorse.IsChecked = t.ResultsChange == PtDPNResultsChange.Worse;
            }
            else {
                DateTime? prevDate = TestManagerPage.GetPreviousStudyDate(this.map);
                if (prevDate != null)
                    this.txtLastTestDate.Text = ((DateTime)prevDate).ToString(((App)Application.Current).Settings.DateFormat);
                else
                    this.txtLastTestDate.Text = FindResource("m_N_A").ToString();
            }
            // This three-box group uses ChkPrevTest_Click, because the Tag-based handler only
            // links two boxes.
            this.chkSame.Click += this.ChkPrevTest_Click;
            this.chkWorse.Click += this.ChkPrevTest_Click;
            this.chkImproved.Click += this.ChkPrevTest_Click;
        }

        /// <summary>
        /// Only indexes 0 to 2 have rows. A stored list longer than three shows its first three
        /// entries, and OK then rebuilds the list from just those rows.
        /// </summary>
        private void InitializeMedTheraphySection() {
            if (this.map.PktTreatment != null) {
                PktTreatment t = this.map.PktTreatment;
                for (int i = 0; i < t.MedTheraphies.Count; ++i) {
                    MedicationTheraphy m = t.MedTheraphies[i];
                    if (i == 0) {
                        this.txtMedName1.Text = m.Name;
                        this.txtMedDose1.Text = m.Dose;
                        this.txtMedDesc1.Text = m.Directions;
                    }
                    else if (i == 1) {
                        this.txtMedName2.Text = m.Name;
                        this.txtMedDose2.Text = m.Dose;
                        this.txtMedDesc2.Text = m.Directions;
                    }
                    else if (i == 2) {
                        this.txtMedName3.Text = m.Name;
                        this.txtMedDose3.Text = m.Dose;
                        this.txtMedDesc3.Text = m.Directions;
                    }
                }
            }
        }

        /// <summary>
        /// Matching is by exact string equality between the stored speciality and a checkbox
        /// caption. A referral with any other speciality is not shown, and if two share a
        /// speciality the later one's name remains in the box.
        /// </summary>
        private void InitializeReferralSection() {
            if (this.map.PktTreatment != null) {
                foreach (Referral referral in this.map.PktTreatment.Referrals) {
                    if (referral.Speciality == (string)this.chkEndocrinology.Content) {
                        this.chkEndocrinology.IsChecked = true;
                        this.txtEndocrinology.Text = referral.Name;
                    }
                    else if (referral.Speciality == (string)this.chkPodiatry.Content) {
                        this.chkPodiatry.IsChecked = true;
                        this.txtPodiatry.Text = referral.Name;
                    }
                    else if (referral.Speciality == (string)this.chkNeurology.Content) {
                        this.chkNeurology.IsChecked = true;
                        this.txtNeurology.Text = referral.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Every text box in the form selects its contents on focus, so typing replaces the old
        /// value instead of appending to it.
        /// </summary>
        private void InitializeTextGotFocus() {
            RoutedEventHandler handler = new RoutedEventHandler(Txt_GotFocus);
            txtEndocrinology.GotFocus += handler;
            txtMedDesc1.GotFocus += handler;
            txtMedDesc2.GotFocus += handler;
            txtMedDesc3.GotFocus += handler;
            txtMedDose1.GotFocus += handler;
            txtMedDose2.GotFocus += handler;
            txtMedDose3.GotFocus += handler;
            txtMedName1.GotFocus += handler;
            txtMedName2.GotFocus += handler;
            txtMedName3.GotFocus += handler;
            txtNeurology.GotFocus += handler;
            txtOther.GotFocus += handler;
            txtPodiatry.GotFocus += handler;
            txtEndocrinology.GotFocus += handler;
        }

        /// <summary>
        /// The cast requires that the handler is attached only to TextBox controls.
        /// </summary>
        private void Txt_GotFocus(object sender, RoutedEventArgs e) {
            TextBox txt = (TextBox)sender;
            txt.SelectAll();
        }

        /// <summary>
        /// Only a click that leaves the box checked clears the other two. Unchecking the current
        /// box leaves all three clear, which is read back as Null.
        /// </summary>
        private void ChkPrevTest_Click(object sender, RoutedEventArgs e) {
            CheckBox chk = (CheckBox)sender;
            if (chk.IsChecked == true) {
                if (chk == this.chkSame) {
                    this.chkWorse.IsChecked = this.chkImproved.IsChecked = false;
                }
                else if (chk == this.chkImproved) {
                    this.chkSame.IsChecked = this.chkWorse.IsChecked = false;
                }
                else if (chk == this.chkWorse) {
                    this.chkSame.IsChecked = this.chkImproved.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Checking a box clears its partner held in Tag; unchecking leaves both clear, which
        /// GetGoal reads as Null. The type test skips any box whose Tag is not a CheckBox.
        /// </summary>
        private void ChkOption_Click(object sender, RoutedEventArgs e) {
            CheckBox chk = (CheckBox)sender;
            if (chk.IsChecked == true && chk.Tag is CheckBox)
                ((CheckBox)chk.Tag).IsChecked = false;
        }
    }
}
