/*
 * Builds an A4 PDF report for a sural nerve conduction study from a StudyContainer, prior
 * longitudinal records and report settings, using the PdfFileWriter library. The constructor
 * copies patient, clinician and test fields from the study and picks the left and right sensory
 * results. Generate then opens the document, creates the fonts and calls RenderHeader,
 * RenderBodyTop, RenderBodyBottom, RenderInterpretation and RenderFooter in that order; each takes
 * the vertical position the previous one returned and returns the next. Positions are PDF points
 * measured up from the page bottom, so moving down the page means subtracting. Generate and
 * RenderFooter start a new page with a repeated header when too little room is left, and the
 * helpers wrap text by measuring it with Windows Forms TextRenderer. The doc, font and line-style
 * fields are shared by every render method, so those methods only work inside a Generate call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLReportLib.Resources.Localization;
using Renrerio.ClassLibrary.StudyContainerLib;
using Renrerio.DataContracts;
using PdfFileWriter;
namespace Renrerio.ClassLibrary.SLReportLib
{
    /// <summary>
    /// Each instance renders one report. The settable properties can be changed after construction
    /// and before Generate to override what the constructor copied from the study.
    /// </summary>
    public class PdfReportGenerator
    {
        /// <summary>
        /// Micro sign used to build the µV amplitude unit labels.
        /// </summary>
        private const char CMICROSIGN = 'µ';
        /// <summary>
        /// Arrows appended to current values that changed notably against the prior test;
        /// GetAmpChangeSymbol and GetCvChangeSymbol decide when.
        /// </summary>
        private const char CUPWARDARROW = '↑';
        private const char CDOWNWARDARROW = '↓';
        /// <summary>
        /// Page margin in points. It is the left edge of most blocks and is also passed to the
        /// header and body scale calculations.
        /// </summary>
        private const double BORDER = 50;
        /// <summary>
        /// Format strings for the normal limit values, which are cast to ushort before formatting,
        /// so only whole numbers appear.
        /// </summary>
        private const string AMPLITUDE_FORMAT = "0";
        private const string CONDUCTION_VELOCITY_FORMAT = "0";
        /// <summary>
        /// Placeholder shown where a measured or prior value is missing or not positive.
        /// </summary>
        private const string NO_VALUE_LABEL = "--";
        /// <summary>
        /// Family name used both for the embedded PDF fonts and for the GDI Font objects that
        /// measure text.
        /// </summary>
        private readonly string fontFamily;
        /// <summary>
        /// Same object as StudyContainer at construction. RenderHeader and RenderInterpretation
        /// read this field directly, so assigning StudyContainer later does not change those parts
        /// of the report.
        /// </summary>
        private readonly StudyContainer study;
        private string note;
        private string subjectId;
        private string fileName;
        private string pdfFolder;
        /// <summary>
        /// Created in Generate and disposed at its end. GetPdfPage, DrawWaveform and
        /// DrawReportChart all add to it.
        /// </summary>
        private PdfDocument doc;
        private PdfFont fontBold;
        private PdfFont fontRegular;
        private Settings settings;
        /// <summary>
        /// 6.1 point GDI font used only to measure note text for wrapping in FormatText and
        /// FormatParagraph.
        /// </summary>
        private Font fontNotes;
        private string address3;
        private string dateFormat;
        /// <summary>
        /// 0.4 point black stroke shared by the ruled lines, the header separator, the signature
        /// lines and the checkboxes.
        /// </summary>
        private PdfTableBorderStyle linesStyle;
        /// <summary>
        /// Footer note text. It is filled from the study note only when that note holds more than
        /// white space, and it is replaced by the Note setter.
        /// </summary>
        private string notes = string.Empty;
        /// <summary>
        /// Pixel size of the waveform bitmaps before DrawWaveform scales them into their page area.
        /// </summary>
        private int chartSizeWidth = 1024;
        private int chartSizeHeight = 630;

        /// <summary>
        /// Compared against lowercased CV cells in RenderBodyTop; a matching cell is drawn blank.
        /// </summary>
        private const string UNDETECTED = "undetected";

        /// <summary>
        /// Sets every text property to empty and every data reference to null, so a report can be
        /// filled through properties. This constructor does not set pdfFolder, settings or
        /// linesStyle, which the ReportName setter and the render methods read.
        /// </summary>
        public PdfReportGenerator()
        {
            Title = Language.s_SuralNerveConductionStudy;
            Practice = string.Empty;
            Address1 = string.Empty;
            Address2 = string.Empty;
            address3 = string.Empty;
            dateFormat = string.Empty;
            TimeFormat = string.Empty;
            StudyContainer = null;
            History = null;
            LeftTest = null;
            RightTest = null;
            Clinician = string.Empty;
            SubjectName = string.Empty;
            subjectId = string.Empty;
            TestDate = null;
            note = string.Empty;
            SubjectDob = null;
            SubjectGender = string.Empty;
            SignatureText = string.Empty;
            ReportChartOption = ReportChartOption.InterpretationGuide;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then reapplies the defaults and copies patient
        /// and clinician data from the study when one is given.
        /// </summary>
        public PdfReportGenerator(StudyContainer study, List<StudyLongitudinalRecord> history, Settings settings, string pdfFolder, string fontFamily = "Arial") : this()
        {
            Title = Language.s_SuralNerveConductionStudy;
            Practice = string.Empty;
            Address1 = string.Empty;
            Address2 = string.Empty;
            address3 = string.Empty;
            dateFormat = string.Empty;
            TimeFormat = string.Empty;
            this.settings = settings;
            StudyContainer = study;
            History = history;
            LeftTest = null;
            RightTest = null;
            ReportChartOption = ReportChartOption.InterpretationGuide;
            // With a null study, the names, ID, date and file name keep their defaults and
            // pdfFolder is not stored.
            if (study != null)
            {
                Clinician = study.TestPhysician.Trim();
                TechnicianName = study.TestTechnician.Trim();
                SubjectName = study.PtFirstName + " " + study.PtLastName;
                subjectId = study.PatientId;
                TestDate = study.TestDate;
                note = study.StudyNote;
                SubjectDob = study.PtDOB;
                SubjectGender = study.PtGender.ToString();
                // StudyContainer is the same object as study at this point, so this reads the same
                // note. A note of only white space leaves notes empty.
                if (StudyContainer.StudyNote.Trim().Length > 0)
                {
                    notes = StudyContainer.StudyNote;
                }

                // Casts the stored code straight to Interpretation; RenderInterpretation crosses
                // the checkbox whose code matches.
                ClinicianInterpretation = (Interpretation) StudyContainer.InterpretationCode;
                this.pdfFolder = pdfFolder;
                // Default file name: the localized report prefix, an underscore, ID and the study
                // ID, then the year and two-digit month, day, hour, minute and second, then .pdf.
                // For study 42 the name reads prefix_ID42 followed by the fourteen-digit stamp.
                fileName = Path.Combine(pdfFolder, Language.s_DPNCheckReport + "_" + "ID" + StudyContainer.StudyId + DateTime.Now.Year + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00") + ".pdf");
                // Scans every sensory result and skips those marked NotValid. If a limb has
                // several other results, the last one in the collection wins.
                foreach (var sensory in StudyContainer.SensoryCollection)
                {
                    if (sensory.Limb == Limb.Left && sensory.WaveResultStatus != WaveResultsStatus.NotValid)
                    {
                        LeftTest = sensory;
                    }
                    else if (sensory.Limb == Limb.Right && sensory.WaveResultStatus != WaveResultsStatus.NotValid)
                    {
                        RightTest = sensory;
                    }
                }
            }
            // Measurement font for notes, at 6.1 points in the chosen family.
            fontNotes = new Font(fontFamily, 6.1f);
            // The signature line defaults to the clinician name; RenderFooter falls back to a
            // generic label when it is empty.
            SignatureText = Clinician;

            this.study = study;
            this.fontFamily = fontFamily;
            linesStyle = new PdfTableBorderStyle(0.4, Color.Black);
        }

        public StudyContainer StudyContainer { get; set; }
        public List<StudyLongitudinalRecord> History { get; set; }
        public SensoryContainer LeftTest { get; set; }
        public SensoryContainer RightTest { get; set; }
        public ReportChartOption ReportChartOption { get; set; }
        public string SignatureText { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string TimeFormat { get; set; }
        public string Title { get; set; }
        public string Practice { get; set; }
        public string Clinician { get; set; }
        public string TechnicianName { get; set; }
        public string SubjectName { get; set; }
        public DateTime? TestDate { get; set; }
        public DateTime? SubjectDob { get; set; }
        public string SubjectGender { get; set; }
        public Interpretation ClinicianInterpretation { get; set; }

        /// <summary>
        /// Full path that Generate writes to. The setter joins the given name with pdfFolder, so it
        /// relies on the folder passed to the constructor together with a non-null study.
        /// </summary>
        public string ReportName
        {
            get { return fileName; }
            set { fileName = Path.Combine(pdfFolder, value); }
        }


        public string SubjectId
        {
            get { return subjectId; }
            set { subjectId = value; }
        }

        public string DateFormat
        {
            get { return dateFormat; }
            set { dateFormat = value; }
        }

        /// <summary>
        /// The getter returns notes. The setter trims, so leading and trailing blank lines are
        /// dropped before RenderFooter wraps the text; the value must not be null because Trim is
        /// called on it.
        /// </summary>
        public string Note
        {
            get { return notes; }
            set { notes = value.Trim(); }
        }

        /// <summary>
        /// Limit parameters handed to PktResults in RenderBodyTop. Their BilateralDiffPercent also
        /// decides whether the symmetry column header is counted.
        /// </summary>
        public ParameterNormalLimit AmpNormalLimitParams { get; set; }
        public ParameterNormalLimit CvNormalLimitParams { get; set; }
        /// <summary>
        /// A value of Null suppresses the amplitude part of the normal limit column test and, for a
        /// single limb, the normal limit header.
        /// </summary>
        public NormalLimitsOption NormalLimitsOption { get; set; }

        /// <summary>
        /// Static builder of a standalone interpretation chart bitmap. Limits of zero or below
        /// become NaN, and when both limits end up NaN no chart is built and null is returned. For
        /// example, ampLimit 4 with cvLimit 0 gives a chart with only the amplitude limit set,
        /// while 0 and -1 return null. The size parameter sets both the width and the height.
        /// </summary>
        public static Bitmap GetDpnCheckInterpretatioChart(float ampLeft, float cvLeft, float ampRight, float cvRight, float ampLimit, float cvLimit, Font font, int size = 250)
        {
            Bitmap result = null;
            if (!float.IsNaN(ampLimit) && (ampLimit <= 0))
            {
                ampLimit = float.NaN;
            }
            if (!float.IsNaN(cvLimit) && (cvLimit <= 0))
            {
                cvLimit = float.NaN;
            }
            if (!(float.IsNaN(ampLimit) && float.IsNaN(cvLimit)))
            {
                // Fixed colors for the severity bands and small top and right margins; the four
                // measured values are passed straight through.
                var chart = new DpnCheckInterpretChart(ampLimit, cvLimit, new Size(size, size), font)
                {
                    BkgSevereArea = Color.FromArgb(255, 112, 87),
                    BkgModerateArea = Color.FromArgb(255, 172, 56),
                    BkgMildArea = Color.FromArgb(255, 255, 114),
                    BkgNormalArea = Color.FromArgb(144, 255, 144),
                    ForegroundArea = Color.White,
                    Margins = {Top = 3, Right = 10},
                    AmpLeft = ampLeft,
                    CvLeft = cvLeft,
                    AmpRight = ampRight,
                    CvRight = cvRight,
                };
                result = chart.ReportChart;
            }

            return result;
        }

        /// <summary>
        /// Writes the report to ReportName. It throws before any document is created when neither
        /// limb has a result other than NotValid. The finally block disposes the document whether
        /// or not rendering succeeds, and the file content is written only by CreateFile after
        /// every block has been drawn.
        /// </summary>
        public void Generate()
        {
            // Same test as the constructor's selection. It is repeated here because LeftTest and
            // RightTest are public and can be reassigned after construction.
            bool hasResult = LeftTest != null && LeftTest.WaveResultStatus != WaveResultsStatus.NotValid ||
                             RightTest != null && RightTest.WaveResultStatus != WaveResultsStatus.NotValid;

            try
            {
                if (!hasResult)
                {
                    throw new Exception(Language.s_ReportPublisherRequiresHasResultPrintReport);
                }

                // The fonts are bound to this document, so they are recreated on every call.
                doc = new PdfDocument(ReportName);
                fontBold = PdfFont.CreatePdfFont(doc, fontFamily, FontStyle.Bold, true);
                fontRegular = PdfFont.CreatePdfFont(doc, fontFamily, FontStyle.Regular, true);

                PdfPage page = GetPdfPage();
                double reportPositionPointer = RenderHeader(page);
                reportPositionPointer = RenderBodyTop(page, reportPositionPointer);
                // RenderBodyBottom draws down to 195 points below its start: 125 points to the
                // waveform centre plus half of the 140-point height. With a further 40 points kept
                // clear, a position at or below 235 moves the rest of the report to a new page
                // under a fresh header.
                if (reportPositionPointer - 195 - 40 <= 0)
                {
                    page = GetPdfPage();
                    reportPositionPointer = RenderHeader(page);
                }
                reportPositionPointer = RenderBodyBottom(page, reportPositionPointer);
                // RenderInterpretation uses 25 points, and the same 40-point clearance applies
                // before it.
                if (reportPositionPointer - 25 - 40 <= 0)
                {
                    page = GetPdfPage();
                    reportPositionPointer = RenderHeader(page);
                }
                reportPositionPointer = RenderInterpretation(page, reportPositionPointer);
                // RenderFooter can add further pages itself for long notes or for the signature
                // line.
                RenderFooter(page, reportPositionPointer);
                doc.CreateFile();
            }
            finally
            {
                if (doc != null)
                {
                    doc.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns an up arrow when the current amplitude is more than 50% above the prior one and
        /// a down arrow when it is more than 50% below. Otherwise it returns an empty string, as it
        /// also does when either value is NaN or the prior is zero or negative. With a prior of 10,
        /// 16 gives up (above 15), 4 gives down (below 5), and exactly 5 or 15 gives nothing.
        /// </summary>
        private static string GetAmpChangeSymbol(float curAmp, float prevAmp)
        {
            string result = string.Empty;
            if (!(float.IsNaN(curAmp) || float.IsNaN(prevAmp) || prevAmp <= 0))
            {
                float medValue = prevAmp * 0.5f;
                if (curAmp > prevAmp + medValue)
                {
                    result = CUPWARDARROW.ToString();
                }
                else if (curAmp < prevAmp - medValue)
                {
                    result = CDOWNWARDARROW.ToString();
                }
            }

            return result;
        }
        /// <summary>
        /// Same rule as GetAmpChangeSymbol but with a 10% band. With a prior of 50, values above 55
        /// are up, values below 45 are down, and values from 45 to 55 inclusive give an empty
        /// string.
        /// </summary>
        private static string GetCvChangeSymbol(float curCv, float prevCv)
        {
            string result = string.Empty;
            if (!(float.IsNaN(curCv) || float.IsNaN(prevCv) || prevCv <= 0))
            {
                float medValue = prevCv * 0.1f;
                if (curCv > prevCv + medValue)
                {
                    result = CUPWARDARROW.ToString();
                }
                else if (curCv < prevCv - medValue)
                {
                    result = CDOWNWARDARROW.ToString();
                }
            }

            return result;
        }
        /// <summary>
        /// Selects the prior visit for one limb. Among history records of that limb that are not
        /// NotValid and are dated strictly before the study, it keeps all records sharing the
        /// latest date. It returns an empty list for null history, a null study or an Unknown limb.
        /// For records on day 3, day 9, day 9 and day 12 with the study on day 10, the result is
        /// the two day-9 records. PopulateResults later picks the amplitude and CV entries out of
        /// this list by ParamCode.
        /// </summary>
        private static List<StudyLongitudinalRecord> GetLongitudinalData(StudyContainer study, List<StudyLongitudinalRecord> history, Limb limb)
        {
            List<StudyLongitudinalRecord> returnObj = new List<StudyLongitudinalRecord>();
            DateTime? maxDt = null;
            if (history != null && study != null && limb != Limb.Unknown)
            {
                foreach (StudyLongitudinalRecord record in history)
                {
                    if (record.Limb == limb && record.ResultStatus != WaveResultsStatus.NotValid)
                    {
                        if (study.TestDate > record.TestDate)
                        {
                            if (!maxDt.HasValue || maxDt == record.TestDate) // first record or records with same TestDate
                            {
                                maxDt = record.TestDate;
                                returnObj.Add(record);
                                continue;
                            }
                            if (record.TestDate > maxDt) // new max record found
                            {
                                // A newer date replaces everything gathered so far. A record older
                                // than maxDt falls through both tests and is ignored.
                                returnObj.Clear();
                                maxDt = record.TestDate;
                                returnObj.Add(record);
                            }
                        }
                    }
                }
            }

            return returnObj;
        }

        /// <summary>
        /// Draws the page header: a centred title, then the clinician name at the top left followed
        /// by optional technician, practice and address rows and the test date. A right-hand label
        /// and value block holds patient name, ID, gender and birth date. The method returns the y
        /// of the separator line drawn under both blocks, which callers use as the next starting
        /// height. It runs again for every new page, so the header repeats.
        /// </summary>
        private double RenderHeader(PdfPage page)
        {
            PdfContents contents = new PdfContents(page);

            SizeD sdPage = page.PageSize();
            //LOCATION OF THE TITLE:
            double tbCanvasLeft = 0;
            double tbCanvasBottom = 0;

            // Recomputes the shared ReportHeaderScale positions for this page size. The
            // clinician-name and table-top adjustments below then change those shared values.
            ReportHeaderScale.UpdateScale(sdPage.Width, sdPage.Height, BORDER);
            PdfTable table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportHeaderScale.TitleLeft, ReportHeaderScale.TitleBottom,
                                               ReportHeaderScale.TitleRight, ReportHeaderScale.TitleTop);
            table.SetColumnWidth(new double[] { ReportHeaderScale.TitleColumnWidth  });
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleCenter;
            table.Cell[0].Style.FontSize = ReportHeaderScale.TitleFontSize;
            table.Cell[0].Style.Font = fontBold;
            table.Cell[0].Value = Language.s_SuralNerveConductionStudy;
            table.DrawRow(false);
            table.Close();

            // tbCanvasLeft ends up holding the lowest y of the left column and tbCanvasBottom that
            // of the right column; the two are compared when placing the separator line.
            tbCanvasLeft = tbCanvasBottom = ReportHeaderScale.TitleLeft;
                        Font font = new Font(fontFamily, (int)ReportHeaderScale.LeftColumnClinicianNameFontSize, FontStyle.Bold);
            // Names wider than 400 measured units are split by DivideLongName and drawn 16 points
            // apart. Every line after the first also pushes the left table down 16 points, so a
            // three-line name moves the name position down 48 and the table top down 32.
            if (GetFormattedTextWidth(study.TestPhysician, font) > 400)
            {
                List<string> dividedStrings = DivideLongName(study.TestPhysician.Trim(), 400, font);
                for (int i = 0; i < dividedStrings.Count; i++)
                {
                    contents.DrawText(fontBold, ReportHeaderScale.LeftColumnClinicianNameFontSize, ReportHeaderScale.LeftColumnClinicianNamePosX,
                                      ReportHeaderScale.LeftColumnClinicianNamePosY, DrawStyle.Normal, dividedStrings[i]);
                    ReportHeaderScale.LeftColumnClinicianNamePosY -= 16;
                    if (i >= 1)
                    {
                        ReportHeaderScale.LeftColumnTableTop -= 16;
                    }
                }
            }
            else
            {
                contents.DrawText(fontBold, ReportHeaderScale.LeftColumnClinicianNameFontSize, ReportHeaderScale.LeftColumnClinicianNamePosX,
                                  ReportHeaderScale.LeftColumnClinicianNamePosY, DrawStyle.Normal, study.TestPhysician.Trim());
            }
            // Records the y below the name; the WriteElementIntoTable results replace it as rows
            // are drawn.
            tbCanvasLeft = ReportHeaderScale.LeftColumnClinicianNamePosY;

            Font columnTablefont = new Font(fontFamily, (int)ReportHeaderScale.RightColumnTableFontSize);
            // The table area must be tall enough for every row drawn below it. Its height is
            // therefore precomputed, and another BORDER is added beneath it.
            int heightOfTable = CalculateHeightOfTable(columnTablefont);
            table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportHeaderScale.LeftColumnTableLeft, ReportHeaderScale.LeftColumnTableTop - heightOfTable - BORDER,
                                               ReportHeaderScale.LeftColumnTableRight, ReportHeaderScale.LeftColumnTableTop);
            table.SetColumnWidth(new double[] { 100 });
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleLeft;
            table.Cell[0].Style.FontSize = ReportHeaderScale.LeftColumnTableFontSize;
            table.Cell[0].Style.Font = fontRegular;

            int tableWidth = 400;

            // Each optional row returns its own bottom, so tbCanvasLeft ends at the lowest row
            // drawn; empty strings draw nothing.
            if (settings.IsTechnicianIncluded)
            {
                tbCanvasLeft = WriteElementIntoTable(string.Format("{0} {1}", Language.s_Technician, TechnicianName), columnTablefont,
                                         tableWidth, table);
            }

            if (settings.IsPracticeEnabled)
            {
                tbCanvasLeft = WriteElementIntoTable(Practice, columnTablefont, tableWidth, table);
                tbCanvasLeft = WriteElementIntoTable(Address1, columnTablefont, tableWidth, table);
                tbCanvasLeft = WriteElementIntoTable(Address2, columnTablefont, tableWidth, table);
                tbCanvasLeft = WriteElementIntoTable(address3, columnTablefont, tableWidth, table);                
            }
            // TestDate.Value requires a test date, and a null TestDate throws here. The
            // constructor copies the date from the study.
            string testDate = Language.s_TestDate + DpnCheckSmartTags.GetFormattedDateTimeValue(TestDate.Value, dateFormat, TimeFormat);
            tbCanvasLeft = WriteElementIntoTable(testDate, columnTablefont, tableWidth, table);
            table.Close();

            // Right-hand block: a 100-point label column at x 325 to 425 and a 175-point value
            // column at 425 to 600. Both span from 450 to 75 points below the page top.
            double col1Width = 100;
            double col2Width = 175;
            double col1Left = 325;
            double col2Left = col1Left + col1Width;
            double col1Bottom = page.PageSize().Height - 450;
            double col2Bottom = page.PageSize().Height - 450;
            double col1Right = col1Left + col1Width;
            double col2Right = col2Left + col2Width;
            double col1Top = col1Bottom + 375;
            double col2Top = col2Bottom + 375;


            // Two one-column tables drawn in lockstep. Every DrawRow on the label table is paired
            // with one on the value table, which keeps each label level with its value.
            List<PdfTable> tableList = new List<PdfTable>
        {
            new PdfTable(page, contents, null, 9),
            new PdfTable(page, contents, null, 9)
        };

            tableList[0].TableArea = new PdfRectangle(col1Left, col1Bottom, col1Right, col1Top);
            tableList[1].TableArea = new PdfRectangle(col2Left, col2Bottom, col2Right, col2Top);

            tableList[0].SetColumnWidth(new double[] { col1Width });
            tableList[1].SetColumnWidth(new double[] { col2Width });

            tableList[0].Cell[0].Style.Alignment = ContentAlignment.MiddleRight;
            tableList[1].Cell[0].Style.Alignment = ContentAlignment.MiddleLeft;

            tableList[0].Cell[0].Style.FontSize = tableList[1].Cell[0].Style.FontSize = ReportHeaderScale.RightColumnTableFontSize;
            tableList[0].Cell[0].Style.Font = tableList[1].Cell[0].Style.Font = fontRegular;
            tableList[1].Cell[0].Style.MultiLineText = true;
            tableList[0].Borders.ClearAllBorders();
            tableList[1].Borders.ClearAllBorders();

            // The name row is left out entirely when the name is blank.
            if (SubjectName.Trim().Length > 0)
            {
                // Width is tested against the scale's column width, and the text is split at
                // col2Width. The label goes on the first line only, and continuation lines get an
                // empty label.
                if (GetFormattedTextWidth(SubjectName, columnTablefont) > (int)ReportHeaderScale.RightColumnTableColumnWidth)
                {
                    List<string> dividedStrings = DivideLongName(SubjectName, (int)col2Width, columnTablefont);
                    const int startIndex = 1;
                    tableList[0].Cell[0].Value = Language.s_PatientName;
                    tableList[1].Cell[0].Value = dividedStrings[0];
                    tableList[0].DrawRow(false);
                    tableList[1].DrawRow(false);
                    for (int i = startIndex; i < dividedStrings.Count; ++i)
                    {
                        tableList[0].Cell[0].Value = string.Empty;
                        tableList[1].Cell[0].Value = dividedStrings[i];
                        tableList[0].DrawRow(false);
                        tableList[1].DrawRow(false);
                    }
                }
                else
                {
                    tableList[0].Cell[0].Value = Language.s_PatientName;
                    tableList[1].Cell[0].Value = SubjectName;
                    tableList[0].DrawRow(false);
                    tableList[1].DrawRow(false);
                }
            }

            // Same wrapping as the name. The ID row is drawn even when subjectId is empty.
            if (GetFormattedTextWidth(subjectId, columnTablefont) > (int)ReportHeaderScale.RightColumnTableColumnWidth)
            {
                List<string> dividedStrings = DivideLongName(subjectId, (int)col2Width, columnTablefont);
                const int startIndex = 1;
                tableList[0].Cell[0].Value = Language.s_PatientID;
                tableList[1].Cell[0].Value = dividedStrings[0];
                tableList[0].DrawRow(false);
                tableList[1].DrawRow(false);
                for (int i = startIndex; i < dividedStrings.Count; ++i)
                {
                    tableList[0].Cell[0].Value = string.Empty;
                    tableList[1].Cell[0].Value = dividedStrings[i];
                    tableList[0].DrawRow(false);
                    tableList[1].DrawRow(false);
                }
            }
            else
            {
                tableList[0].Cell[0].Value = Language.s_PatientID;
                tableList[1].Cell[0].Value = subjectId;
                tableList[0].DrawRow(false);
                tableList[1].DrawRow(false);
            }

            // The gender row is always drawn, and stays blank when no gender text is set.
            tableList[0].Cell[0].Value = Language.s_Gender;
            tableList[1].Cell[0].Value = string.Empty;
            if (SubjectGender?.Length > 0)
            {
                tableList[1].Cell[0].Value = GetTranslatedGenderName(SubjectGender);
            }
            tableList[0].DrawRow(false);
            tableList[1].DrawRow(false);

            // The birth date row is drawn only when a date of birth exists; it is formatted with
            // dateFormat.
            if (SubjectDob.HasValue)
            {
                tableList[0].Cell[0].Value = Language.s_BirthDate;
                if (SubjectDob.HasValue)
                {
                    tableList[1].Cell[0].Value = DpnCheckSmartTags.GetFormattedDateValue(SubjectDob.Value, dateFormat);
                }
                tableList[0].DrawRow(false);
                tableList[1].DrawRow(false);
            }
        
            // Bottom of the last value cell drawn, which is the lowest point of the right-hand
            // block.
            tbCanvasBottom = tableList[1].Cell[0].ClientBottom;
            tableList[0].Close();
            tableList[1].Close();

            //LINE
            double lineBottom = Math.Min(tbCanvasLeft, tbCanvasBottom) - 15;
            // The separator goes 15 points under the lower of the two blocks. For a left bottom of
            // 620 and a right bottom of 600 it lies at 585, which also becomes the returned start
            // for the body.
            contents.DrawLine(ReportHeaderScale.LineX1, lineBottom, ReportHeaderScale.LineX2, lineBottom, linesStyle);
            contents.SetColorStroking(Color.Black);

            return lineBottom;
        }

        /// <summary>
        /// Draws one header value into the left-column table, splitting it into several rows when
        /// its measured width exceeds tableWidth. It returns the bottom of the cell last drawn. A
        /// null or empty element draws nothing and returns the bottom of the previous row, so the
        /// caller's running position stays the same.
        /// </summary>
        private double WriteElementIntoTable(string element, Font font, int tableWidth, PdfTable table)
        {
            if (!string.IsNullOrEmpty(element))
            {
                if (GetFormattedTextWidth(element, font) > tableWidth)
                {
                    List<string> parts = DivideLongName(element, tableWidth, font);
                    for (int j = 0; j < parts.Count; j++)
                    {
                        table.Cell[0].Value = parts[j];
                        table.DrawRow(false);
                    }
                }
                else
                {
                    table.Cell[0].Value = element;
                    table.DrawRow(false);
                }
            }
            return table.Cell[0].ClientBottom;
        }

        /// <summary>
        /// Estimates the height of the left-column header table. It adds one row height per
        /// non-empty entry, one extra row height for each wrapped continuation line, and one final
        /// row for the test date. The row height is the measured height of the test date text; if
        /// that measures zero, an entry's own text height is used for its first row. Two entries,
        /// one wrapping into three lines, with a 14-unit row give 14 + 14 + 2×14 + 14 = 70.
        /// </summary>
        private int CalculateHeightOfTable(Font font)
        {
            int heightOfTable = 0;
            int widthOfTable = 400;
            int rowHeight = GetFormattedTextHeight(TestDate.ToString(), font);

            //technician
            if (!string.IsNullOrWhiteSpace(string.Format("{0} {1}",Language.s_Technician, TechnicianName)))
            {
                heightOfTable += rowHeight != 0 ? rowHeight : GetFormattedTextHeight(TechnicianName, font);
                if (GetFormattedTextWidth(string.Format("{0} {1}",Language.s_Technician, TechnicianName), font) > widthOfTable)
                {
                    List<string> parts = DivideLongName(string.Format("{0} {1}",Language.s_Technician, TechnicianName), widthOfTable, font);
                    heightOfTable += (parts.Count - 1) * rowHeight;
                }
            }

            //practice name
            if (!string.IsNullOrEmpty(Practice))
            {
                heightOfTable += rowHeight != 0 ? rowHeight : GetFormattedTextHeight(Practice, font);
                if (GetFormattedTextWidth(Practice, font) > widthOfTable)
                {
                    List<string> parts = DivideLongName(Practice, widthOfTable, font);
                    heightOfTable += (parts.Count - 1) * rowHeight;
                }
            }

            //address 1
            if (!string.IsNullOrEmpty(Address1))
            {
                heightOfTable += rowHeight != 0 ? rowHeight : GetFormattedTextHeight(Address1, font);
                if (GetFormattedTextWidth(Address1, font) > widthOfTable)
                {
                    List<string> parts = DivideLongName(Address1, widthOfTable, font);
                    heightOfTable += (parts.Count - 1) * rowHeight;
                }
            }

            //address 2
            if (!string.IsNullOrEmpty(Address2))
            {
                heightOfTable += rowHeight != 0 ? rowHeight : GetFormattedTextHeight(Address2, font);
                if (GetFormattedTextWidth(Address2, font) > widthOfTable)
                {
                    List<string> parts = DivideLongName(Address2, widthOfTable, font);
                    heightOfTable += (parts.Count - 1) * rowHeight;
                }
            }

            //address 3
            if (!string.IsNullOrEmpty(address3))
            {
                heightOfTable += rowHeight != 0 ? rowHeight : GetFormattedTextHeight(address3, font);
                if (GetFormattedTextWidth(address3, font) > widthOfTable)
                {
                    List<string> parts = DivideLongName(address3, widthOfTable, font);
                    heightOfTable += (parts.Count - 1) * rowHeight;
                }
            }

            heightOfTable += rowHeight; 
            
            return heightOfTable;
        }

        /// <summary>
        /// Draws the results section starting at beginHeight. It has a label column and a main
        /// table of current and prior amplitude and CV per limb, with optional normal limit and
        /// symmetry headers. Below these come explanatory lines for missing CV and for change
        /// arrows, then either the severity table or the interpretation chart, depending on
        /// settings. It returns the lowest y it used, which Generate compares against the space
        /// RenderBodyBottom needs.
        /// </summary>
        private double RenderBodyTop(PdfPage page, double beginHeight)
        {
            PdfContents contents = new PdfContents(page);
            SizeD sd = page.PageSize();

            ReportBodyTopScale.UpdateScale(sd.Width, beginHeight, BORDER);

            // The cast requires ExtData to be a MemoryMap. Its PktResults is replaced with one
            // built from the current limit parameters, so the limits shown follow
            // AmpNormalLimitParams and CvNormalLimitParams.
            MemoryMap pktMemoryMap = (MemoryMap) StudyContainer.ExtData;
            pktMemoryMap.PktResults = new PktResults(pktMemoryMap, AmpNormalLimitParams, CvNormalLimitParams);
            // Parallel row lists: index 0 holds the row label for the label table, and each later
            // index holds one column of the main table.
            List<string> dateRow = new List<string>();
            List<string> ampRow = new List<string>();
            List<string> cvRow = new List<string>();
            List<string> prevDateRow = new List<string>();
            List<string> prevAmpRow = new List<string>();
            List<string> prevCvRow = new List<string>();

            // Local copies drop NotValid results, so PopulateResults receives null for a limb
            // without a usable result and adds no column for it.
            SensoryContainer leftTest = LeftTest;
            if (leftTest != null && leftTest.WaveResultStatus == WaveResultsStatus.NotValid)
            {
                leftTest = null;
            }
            SensoryContainer rightTest = RightTest;
            if (rightTest != null && rightTest.WaveResultStatus == WaveResultsStatus.NotValid)
            {
                rightTest = null;
            }

            var prevLeftData = GetLongitudinalData(StudyContainer, History, Limb.Left);
            var prevRightData = GetLongitudinalData(StudyContainer, History, Limb.Right);
            // The Current and Prior wording and the prior labels appear only when some limb with a
            // current result also has prior data.
            bool hasPrevData = (leftTest != null && (prevLeftData.Count > 0)) || (rightTest != null && (prevRightData.Count > 0));
            if (hasPrevData)
            {
                dateRow.Add(Language.s_CurrentTest);
            }
            else
            {
                dateRow.Add(Language.s_TestDateLabel);
            }
            ampRow.Add(Language.s_Amplitude + " (" + CMICROSIGN + "V)");
            cvRow.Add(Language.s_ConductionVelocity);
            prevDateRow.Add(Language.s_PriorTest);
            prevAmpRow.Add(Language.s_Amplitude + " (" + CMICROSIGN + "V)");
            prevCvRow.Add(Language.s_ConductionVelocity);
            bool hasArrow = false;
            bool hasCvResult = false;

            // Left is populated before right, so the columns appear in that order. hasCvResult is
            // true if either limb produced a CV value, and hasArrow is true if any change arrow
            // was produced.
            hasCvResult = PopulateResults(leftTest, prevLeftData, dateRow, ampRow, cvRow, prevDateRow, prevAmpRow, prevCvRow, pktMemoryMap, ref hasArrow);
            hasCvResult |= PopulateResults(rightTest, prevRightData, dateRow, ampRow, cvRow, prevDateRow, prevAmpRow, prevCvRow, pktMemoryMap, ref hasArrow);
            // Adds the normal limit column when an amplitude limit exists and limits are not
            // switched off, or when a CV limit exists. The values are cast to ushort, so a limit
            // of 4.6 shows as 4. The CV limit cell stays blank when no limb has a CV value.
            if (((NormalLimitsOption != NormalLimitsOption.Null) && (pktMemoryMap.PktResults.AmpNormalLimit > 0))
                || pktMemoryMap.PktResults.CVNormalLimit > 0)
            {
                if (pktMemoryMap.PktResults.AmpNormalLimit > 0)
                {
                    ampRow.Add(string.Empty + ((ushort)pktMemoryMap.PktResults.AmpNormalLimit).ToString(AMPLITUDE_FORMAT));
                }
                else
                {
                    ampRow.Add(string.Empty);
                }
                if (pktMemoryMap.PktResults.CVNormalLimit > 0 && hasCvResult)
                {
                    cvRow.Add(string.Empty + ((ushort)pktMemoryMap.PktResults.CVNormalLimit).ToString(CONDUCTION_VELOCITY_FORMAT));
                }
                else
                {
                    cvRow.Add(string.Empty);
                }
            }
            // header is filled by position and shifted forward when columns are absent.
            // headerColumns also counts the label column, so headerColumns - 1 headers are
            // written.
            string[] header = { Language.s_Left, Language.s_Right, Language.s_NormalLimit, Language.s_Symmetrical };
            int headerColumns;
            // Bilateral case: Left and Right are kept, and Normal Limit is counted when any limit
            // exists. Symmetrical is counted when either parameter set has a positive
            // BilateralDiffPercent, and it moves into slot 2 if there is no limit column. With
            // limits and a symmetry percent, headerColumns is 5 and all four headers are written.
            if ((pktMemoryMap.PktResults.Flags & ResultsFlags.IsBilateral) == ResultsFlags.IsBilateral)
            {
                headerColumns = 3;
                if ((pktMemoryMap.PktResults.AmpNormalLimit > 0) || (pktMemoryMap.PktResults.CVNormalLimit > 0))
                {
                    headerColumns++;
                    if (((AmpNormalLimitParams != null) && (AmpNormalLimitParams.BilateralDiffPercent > 0)) ||
                        ((CvNormalLimitParams != null) && (CvNormalLimitParams.BilateralDiffPercent > 0)))
                    {
                        headerColumns++;
                    }
                }
                else
                {
                    if (((AmpNormalLimitParams != null) && (AmpNormalLimitParams.BilateralDiffPercent > 0)) ||
                        ((CvNormalLimitParams != null) && (CvNormalLimitParams.BilateralDiffPercent > 0)))
                    {
                        headerColumns++;
                        header[2] = header[3];
                    }
                }
            }
            else
            {
                // Single-limb case: the Right title moves to slot 0 when there is no left result,
                // and the Normal Limit and Symmetrical titles move up behind it. A right-only test
                // with limits enabled, an amplitude limit and a symmetry percent gets the headers
                // Right, Normal Limit, Symmetrical.
                headerColumns = 2;
                if (LeftTest == null)
                {
                    header[0] = header[1];
                }
                if ((NormalLimitsOption != NormalLimitsOption.Null)
                    && ((pktMemoryMap.PktResults.AmpNormalLimit > 0) || (pktMemoryMap.PktResults.CVNormalLimit > 0)))
                {
                    headerColumns++;
                    header[1] = header[2];                    
                    if (((AmpNormalLimitParams != null) && (AmpNormalLimitParams.BilateralDiffPercent > 0)) ||
                        ((CvNormalLimitParams != null) && (CvNormalLimitParams.BilateralDiffPercent > 0)))
                    {
                        headerColumns++;
                        header[2] = header[3];
                    }
                }
                else
                {
                    if (((AmpNormalLimitParams != null) && (AmpNormalLimitParams.BilateralDiffPercent > 0)) ||
                        ((CvNormalLimitParams != null) && (CvNormalLimitParams.BilateralDiffPercent > 0)))
                    {
                        headerColumns++;
                        header[1] = header[3];
                    }
                }
            }



            // Label column: an empty header row keeps it level with the main table's header, then
            // one label is drawn per row. Prior-test labels are drawn only when hasPrevData is
            // true.
            PdfTable table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportBodyTopScale.LeftTableLeft, ReportBodyTopScale.LeftTableBottom,
                                               ReportBodyTopScale.LeftTableRight, ReportBodyTopScale.LeftTableTop);
            table.SetColumnWidth(new double[] { ReportBodyTopScale.LeftTableColumnWidth });
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.FontSize = ReportBodyTopScale.LeftTableFontSize;
            table.Cell[0].Style.Font = fontRegular;
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleLeft;
            table.Header[0].Style.BackgroundColor = Color.Empty;
            table.Header[0].Style.Font = fontBold;
            table.Header[0].Value = string.Empty;
            table.DrawRow(false);
            table.Cell[0].Value = dateRow[0];
            table.DrawRow(false);
            table.Cell[0].Value = ampRow[0];
            table.DrawRow(false);
            if (hasCvResult)
            {
                table.Cell[0].Value = cvRow[0];
                table.DrawRow(false);
            }

            if (hasPrevData)
            {
                table.Cell[0].Value = string.Empty;
                table.DrawRow(false);
                table.Cell[0].Value = prevDateRow[0];
                table.DrawRow(false);
                table.Cell[0].Value = prevAmpRow[0];
                table.DrawRow(false);
                if (hasCvResult)
                {
                    table.Cell[0].Value = prevCvRow[0];
                    table.DrawRow(false);
                }
            }
            table.Close();
            /*	
             * MAIN DATA TABLE!
             */
            double bodyTopDataTablePos = 0;
            // Main data table: one column per value after the labels, using the column widths from
            // ReportBodyTopScale.
            table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportBodyTopScale.MainTableLeft, ReportBodyTopScale.MainTableBottom,
                                               ReportBodyTopScale.MainTableRight, ReportBodyTopScale.MainTableTop);
            table.SetColumnWidth(ReportBodyTopScale.MainTableColumnWidth);
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.Font = fontRegular;
            table.Header[0].Style.Font = fontBold;
            table.Cell[0].Style.FontSize = table.Header[0].Style.FontSize = ReportBodyTopScale.MainTableFontSize;
            table.Cell[0].Style.Alignment = table.Header[0].Style.Alignment = ContentAlignment.MiddleCenter;
            table.Header[0].Style.BackgroundColor = Color.Empty;
            for (int col = 0; col < headerColumns - 1; col++)
            {
                table.Header[col].Value = header[col];
            }
            table.DrawRow(false);
            for (int col = 0; col < dateRow.Count - 1; col++)
            {
                table.Cell[col].Value = dateRow[col + 1];
            }
            table.DrawRow(false);
            for (int col = 0; col < ampRow.Count - 1; col++)
            {
                table.Cell[col].Value = ampRow[col + 1];
            }
            table.DrawRow(false);
            if (hasCvResult)
            {
                for (int col = 0; col < cvRow.Count - 1; col++)
                {
                    // A CV cell whose text equals the UNDETECTED constant, ignoring case, is drawn
                    // empty.
                    table.Cell[col].Value = cvRow[col + 1].ToLower() == UNDETECTED ? string.Empty : cvRow[col + 1];
                }
                table.DrawRow(false);
            }
            // bodyTopDataTablePos tracks the lowest drawn row that has content. The spacer and
            // prior rows below are drawn even when empty, but they only move the position when
            // they hold text.
            bodyTopDataTablePos = table.Cell[0].ClientBottom;

            table.Cell[0].Value = string.Empty;
            table.DrawRow(false);
            for (int col = 0; col < prevDateRow.Count - 1; col++)
            {
                table.Cell[col].Value = prevDateRow[col + 1];
            }
            table.DrawRow(false);
            if (!IsTableRowEmpty(prevDateRow))
            {
                bodyTopDataTablePos = table.Cell[0].ClientBottom;
            }
            for (int col = 0; col < prevAmpRow.Count - 1; col++)
            {
                table.Cell[col].Value = prevAmpRow[col + 1];
            }
            table.DrawRow(false);
            if (!IsTableRowEmpty(prevAmpRow))
            {
                bodyTopDataTablePos = table.Cell[0].ClientBottom;
            }
            if (hasCvResult)
            {
                for (int col = 0; col < prevCvRow.Count - 1; col++)
                {
                    table.Cell[col].Value = prevCvRow[col + 1];
                }
                table.DrawRow(false);
            }
            if (!IsTableRowEmpty(prevCvRow))
            {
                bodyTopDataTablePos = table.Cell[0].ClientBottom;
            }


            string firstExtraData = string.Empty;
            string secondExtraData = string.Empty;
            // When a limb's packet test has status OkAmplitudeOnly or OkNR, two explanatory lines
            // are drawn. The both-limbs text takes precedence over the single-limb texts.
            if ((leftTest != null && (leftTest.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly || leftTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR)) &&
                    (rightTest != null && (rightTest.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly || rightTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR)))
            {
                firstExtraData = Language.s_NoRightAndLeftConductionVelocity;
                secondExtraData = Language.s_UseRightAndLeftAmplitudeResult;
            }
            else if (leftTest != null && (leftTest.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly || leftTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR))
            {
                firstExtraData = Language.s_NoLeftConductionVelocity;
                secondExtraData = Language.s_UseLeftAmplitudeResult;
            }
            else if (rightTest != null && (rightTest.GetStudyPktTest()?.TestStatus == TestStatus.OkAmplitudeOnly || rightTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR))
            {
                firstExtraData = Language.s_NoRightConductionVelocity;
                secondExtraData = Language.s_UseRightAmplitudeResult;
            }
            
            if (!string.IsNullOrEmpty(firstExtraData))
            {

                contents.DrawText(fontRegular, ReportBodyTopScale.ExtraDataFontSize, ReportBodyTopScale.ExtraDataPosX,
                      ReportBodyTopScale.ExtraDataPosY3, firstExtraData);
                contents.DrawText(fontRegular, ReportBodyTopScale.ExtraDataFontSize, ReportBodyTopScale.ExtraDataPosX,
                      ReportBodyTopScale.ExtraDataPosY4, secondExtraData);
                // This fixed position comes from ReportBodyTopScale and replaces the table-based
                // position.
                bodyTopDataTablePos = ReportBodyTopScale.ExtraDataPosY4;
            }
            

            // Arrow legend: a blue rule plus explanations of the down and up arrows, drawn only
            // when some arrow was placed.
            if (hasArrow != false)
            {

                PdfTableBorderStyle blueLine = new PdfTableBorderStyle(ReportBodyTopScale.ExtraLineWidth, Color.Blue);
                contents.DrawLine(ReportBodyTopScale.ExtraLineX1, ReportBodyTopScale.ExtraLineY, ReportBodyTopScale.ExtraLineX2,
                      ReportBodyTopScale.ExtraLineY, blueLine);
                string firstStringArrow = " " + CDOWNWARDARROW + " " + Language.s_GreaterThanDecreasePriorTest;
                string secondStringArrow = " " + CUPWARDARROW + " " +
                                           Language.s_GreaterThanIncreasePriorTest;
                contents.DrawText(fontRegular, ReportBodyTopScale.ExtraDataFontSize, ReportBodyTopScale.ExtraDataPosX,
                   ReportBodyTopScale.ExtraDataPosY1, firstStringArrow);
                contents.DrawText(fontRegular, ReportBodyTopScale.ExtraDataFontSize, ReportBodyTopScale.ExtraDataPosX,
                   ReportBodyTopScale.ExtraDataPosY2,secondStringArrow);
                bodyTopDataTablePos = ReportBodyTopScale.ExtraDataPosY2;
            }

            // Reads the chart choice from the settings object, not from the ReportChartOption
            // property. The interpretation guide path sets the returned position to the scale's
            // end of block, while the severity table leaves the position unchanged.
            if (settings.ReportChartOptionSelected == ReportChartOption.SeverityChart)
            {
                RenderSeverityScaleTable(page, contents);
            }
            else if (settings.ReportChartOptionSelected == ReportChartOption.InterpretationGuide)
            {
                DrawReportChart(page, contents, pktMemoryMap);
                bodyTopDataTablePos = ReportBodyTopScale.EndBlockHeight;
            }

            return bodyTopDataTablePos;
        }
        
        /// <summary>
        /// Draws the amplitude axis title and up to two waveform images side by side, left first,
        /// centred 125 points below beginHeight. Each waveform is 225 by 140 points, and the right
        /// one shifts 225 points to the right only when a left one was drawn. Returns the bottom
        /// edge of the waveforms, 195 points below beginHeight.
        /// </summary>
        private double RenderBodyBottom(PdfPage page, double beginHeight)
        {
            PdfContents contents = new PdfContents(page);

            PdfTable table;
            double waveformTitleWidth = 60;
            double waveformMiddleHeight = beginHeight - 125;

            //Waveform Guild Title
            double waveformTitleTop = waveformMiddleHeight - 15;
            double waveformTitleLeft = BORDER;
            double waveformTitleBottom = waveformMiddleHeight + 15;
            double waveformTitleRight = waveformTitleLeft + waveformTitleWidth;

            //Waveform Guild
            
            double waveformBodyLeft = waveformTitleLeft + waveformTitleWidth;

            int waveformHeight = 140;
            int waveformWidth = 225;
            
            // Add Waveform title
            table = new PdfTable(page, contents, null, 9);
            // The title rectangle spans 15 points either side of the waveform centre and holds the
            // amplitude caption and its µV unit line.
            table.TableArea = new PdfRectangle(waveformTitleLeft, waveformTitleTop, waveformTitleRight, waveformTitleBottom);
            table.SetColumnWidth(new double[] { waveformTitleWidth });
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.Font = fontBold;
            table.Cell[0].Style.FontSize = 10;
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleCenter;
            table.Cell[0].Value = Language.s_Amplitude;
            table.DrawRow(false);
            table.Cell[0].Value = "(" + CMICROSIGN + "V)";
            table.DrawRow(false);
            table.Close();

            // hasTest records whether the left waveform was drawn. With neither limb usable, an
            // exception with an empty message is thrown; the identical check at the start of
            // Generate stops that case earlier.
            bool hasTest = false;
            if (LeftTest != null && (LeftTest.WaveResultStatus != WaveResultsStatus.NotValid))
            {
                string waveFormLabel = Language.s_Left;
                hasTest = true;
                DrawWaveform(LeftTest, page, waveFormLabel, contents, waveformWidth, waveformHeight, waveformBodyLeft, waveformMiddleHeight);
                waveformBodyLeft += waveformWidth;
            }
            if (RightTest != null && (RightTest.WaveResultStatus != WaveResultsStatus.NotValid))
            {
                string waveFormLabel = Language.s_Right;
                DrawWaveform(RightTest, page, waveFormLabel, contents, waveformWidth, waveformHeight, waveformBodyLeft, waveformMiddleHeight);
            }
            else if (!hasTest)
            {
                throw new Exception(string.Empty);
            }

            return waveformMiddleHeight - (double)waveformHeight / 2;
        }

        /// <summary>
        /// Draws the interpretation label followed by five checkbox options on one line, 25 points
        /// below beginHeight. The box matching ClinicianInterpretation is crossed. Returns the y of
        /// that line.
        /// </summary>
        private double RenderInterpretation(PdfPage page, double beginHeight)
        {
            PdfContents contents = new PdfContents(page);


            double defInterpTop = beginHeight - 25;
            double defInterpLabelWidth = 75;
            double defInterpLeft = BORDER;
            double defInterpFont = 10;

            /* INTERPRETATION PART! */
            string interpretationLabel = Language.s_Interpretation + ":";

            // The wording of the three severity options depends on the software major revision of
            // the first NCT segment: above 1 uses the PN texts, otherwise the DPN texts. First()
            // throws when the study has no segments.
            string mildInterpretation = study.NctSegments.First().SwRevMajor > 1 ? Language.s_MildPN : Language.s_MildDPN;
            string moderateInterpretation = study.NctSegments.First().SwRevMajor > 1 ? Language.s_ModeratePN : Language.s_ModerateDPN;
            string severeInterpratation =  study.NctSegments.First().SwRevMajor > 1 ? Language.s_SeverePN : Language.s_SevereDPN;
            string[] interpretations =
                    {
                        Language.s_Normal,
                        mildInterpretation,
                        moderateInterpretation,
                        severeInterpratation,
                        Language.s_Other + " _________________",
                    };

            // Parallel to interpretations: entry i is crossed when ClinicianInterpretation equals
            // codes[i].
            Interpretation[] codes =
                    {
                        Interpretation.Normal,
                        Interpretation.MildDpn,
                        Interpretation.ModerateDpn,
                        Interpretation.SevereDpn,
                        Interpretation.Other,
                    };

            // Horizontal advance after each option. With the 75-wide label starting at 50, the
            // options start at x 125, 175, 235, 315 and 385.
            double[] interpWidth = new double[] { BORDER, 60, 80, 70, 60 };
            double optionLeft = defInterpLeft;

            contents.DrawText(fontBold, defInterpFont, optionLeft, defInterpTop, interpretationLabel);
            optionLeft += defInterpLabelWidth;

            for (int i = 0; i < interpretations.Length; ++i)
            {
                DrawInterpretationElement(contents, interpretations[i], ClinicianInterpretation == codes[i],
                                          optionLeft, defInterpTop);
                optionLeft += interpWidth[i];
            }

            return defInterpTop;
        }

        private void RenderFooter(PdfPage page, double beginHeight)
        {
            ///* Footer PART */
            double lineDiff = 15;
            beginHeight = beginHeight - 20;

            double cursorTop = beginHeight;

            PdfContents contents = new PdfContents(page);
            PdfTable table = InitFooterTable(page, contents, beginHeight);

            // The null-conditional test treats a null notes string the same as an empty one.
            if (notes?.Length > 0)
            {
                // The wrap width is the page width minus both margins.
                double maxStringLength = page.PageSize().Width - BORDER * 2;
                LinkedList<string> formattedNote = FormatText((int) maxStringLength, notes);
                foreach (string line in formattedNote)
                {
                    // The break test uses the bottom of the previous row, so a new page starts
                    // before drawing the row that would sit too low.
                    if (cursorTop - 40 <= 0)
                    {
                        table.Close();
                        page = GetPdfPage();
                        // The new page's header decides where notes resume. The old table is
                        // closed first, and a new contents object and table are bound to the new
                        // page.
                        beginHeight = RenderHeader(page) - 20;
                        contents = new PdfContents(page);
                        table = InitFooterTable(page, contents, beginHeight);
                    }
                    table.Cell[0].Value = line;
                    table.Cell[0].Style.MinHeight = lineDiff;
                    table.DrawRow(false);
                    cursorTop = table.Cell[0].ClientBottom;
                }
                table.Close();
            }
            else
            {
                double lineLeft = BORDER;
                double lineRight = page.PageSize().Width - BORDER;
                for (int i = 0; i < 5; i++)
                {
                    contents.DrawLine(lineLeft, beginHeight, lineRight, beginHeight, linesStyle);
                    beginHeight -= lineDiff;
                }
                cursorTop = beginHeight;
            }

            // Leaves 40 points between the notes block and the signature line.
            cursorTop -= 40;
            if (cursorTop - 40 < 0)
            {
                page = GetPdfPage();
                cursorTop = RenderHeader(page);
                contents = new PdfContents(page);
                cursorTop -= 40;
            }
            // An empty SignatureText falls back to the generic physician signature label.
            string signatureText = (SignatureText?.Length == 0 ? Language.s_PhysicianSignature : SignatureText);
            double signatureLeft = BORDER;
            double signatureRight = 350;
            double dateLeft = 420;
            double dateRight = page.PageSize().Width - BORDER;
            // lineDiff is reused here as the y of both the signature and date lines; their labels
            // sit 12 points below them.
            lineDiff = cursorTop;
            double textPosY = cursorTop - 12;
            double textSize = 12;


            // The signature line runs from x 50 to 350, and the date line from 420 to the right
            // margin.
            contents.DrawLine(signatureLeft, lineDiff, signatureRight, lineDiff, linesStyle);
            contents.DrawLine(dateLeft, lineDiff, dateRight, lineDiff, linesStyle);
            contents.DrawText(fontBold, textSize, signatureLeft, textPosY, DrawStyle.Normal, signatureText);
            contents.DrawText(fontBold, textSize, dateLeft, textPosY, DrawStyle.Normal, Language.s_Date);
        }

        #region ######################################################## HELPER METHODS ##############################
        /// <summary>
        /// Maps a gender string to its localized label by parsing it as Gender, ignoring case.
        /// Parsed values other than Male and Female give the unknown label. A string that does not
        /// parse is shown unchanged.
        /// </summary>
        private string GetTranslatedGenderName(string genderName)
        {
            var parsedGender = Gender.Unspecified;
            string result = genderName;
            if (Enum.TryParse(genderName, true, out parsedGender))
            {
                switch (parsedGender)
                {
                    case Gender.Male:
                        result = Language.m_MaleGender;
                        break;
                    case Gender.Female:
                        result = Language.m_FemaleGender;
                        break;
                    default:
                        result = Language.m_UnknownGender;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when every entry after the label at index 0 is null or white space, so a
        /// row holding only its label counts as empty. The loop body is empty: the iterator clause
        /// tests each entry, and the condition stops at the first non-blank one. For a label
        /// followed by "" and "12", it checks index 1 (blank), then index 2 (not blank), and
        /// returns false.
        /// </summary>
        private bool IsTableRowEmpty(List<string> row)
        {
            bool result = true;
            for (int i = 1; i < row.Count && result; result = string.IsNullOrWhiteSpace(row[i]), i++)
            {
                ;
            }
            return result;
        }

        /// <summary>
        /// Splits text into pieces that each measure less than maxWidth. It adds characters one at
        /// a time and starts a new piece when the next character would reach the width, so breaks
        /// can fall between any two characters, not only at spaces. At most maxLines pieces are
        /// returned; once that limit is hit, the remaining characters are dropped. Each step
        /// measures the whole growing piece.
        /// </summary>
        private List<string> DivideLongName(string name, int maxWidth, Font font, int maxLines = 8)
        {
            var result = new List<string>();
            var tempResult = new StringBuilder();
            for (int i = 0; i < name.Length; ++i)
            {
                if (GetFormattedTextWidth(tempResult.ToString() + name[i].ToString(), font) >= maxWidth)
                {
                    result.Add(tempResult.ToString());
                    tempResult.Clear();
                    if (result.Count >= maxLines)
                    {
                        return result;
                    }
                }
                tempResult.Append(name[i]);
            }
            if (tempResult.Length > 0)
            {
                result.Add(tempResult.ToString());
            }
            return result;
        }

        /// <summary>
        /// Every page is A4 and belongs to doc, so this works only after Generate has created the
        /// document.
        /// </summary>
        private PdfPage GetPdfPage()
        {
            return new PdfPage(doc, PaperType.A4, false);
        }

        /// <summary>
        /// Builds the one-column, multi-line notes table from the left margin to the right margin
        /// and from beginHeight down to the page bottom. With BORDER at 50, the column width equals
        /// the space between the margins. RenderFooter rebuilds it for each new page because a
        /// table is tied to one page and one contents object.
        /// </summary>
        private PdfTable InitFooterTable(PdfPage page, PdfContents contents, double beginHeight)
        {
            //Top, bottom, left and right boundaries of the rectangle around the footer table
            double tbCanvasLeft = BORDER;
            double tbCanvasBottom = 0;
            double tbCanvasRight = page.PageSize().Width - BORDER;
            double tbCanvasTop = beginHeight;

            double canvasWidth = page.PageSize().Width;
            PdfTable result = new PdfTable(page, contents, null, 9);
            result.TableArea = new PdfRectangle(tbCanvasLeft, tbCanvasBottom, tbCanvasRight, tbCanvasTop);
            result.SetColumnWidth(new[] {canvasWidth - 100});
            result.Borders.ClearAllBorders();
            result.Cell[0].Style.Font = fontRegular;
            result.Cell[0].Style.FontSize = 10;
            result.Cell[0].Style.Alignment = ContentAlignment.MiddleLeft;
            result.Cell[0].Style.MultiLineText = true;
            return result;
        }

        /// <summary>
        /// Splits the notes at newline characters. Each paragraph stays one line if it fits
        /// maxStringLength when measured with fontNotes; otherwise FormatParagraph wraps it. Empty
        /// paragraphs stay as empty lines, so blank lines in the note are kept.
        /// </summary>
        private LinkedList<string> FormatText(int maxStringLength, string text)
        {
            LinkedList<string> result = new LinkedList<string>();

            string[] paragraphs = text.Split(new[] {'\n'});


            foreach (string paragraph in paragraphs)
            {
                if (GetFormattedTextWidth(paragraph, fontNotes) > maxStringLength)
                {
                    LinkedList<string> lines = FormatParagraph(paragraph, maxStringLength);
                    foreach (string line in lines)
                    {
                        result.AddLast(line);
                    }
                }
                else
                {
                    result.AddLast(paragraph);
                }
            }

            return result;
        }

        /// <summary>
        /// Greedy word wrap. Words split on single spaces are added to the current line until the
        /// summed word widths would exceed maxStringLength, then a new line starts. A space follows
        /// each word in the text but is not counted in the width. With a limit of 100 and words 40,
        /// 50 and 30 wide, the lines hold the first two words and then the third.
        /// </summary>
        private LinkedList<string> FormatParagraph(string paragraph, int maxStringLength)
        {
            LinkedList<string> result = new LinkedList<string>();

            string[] words = paragraph.Split(new[] {' '});
            StringBuilder sb = new StringBuilder();
            int currentLength = 0;
            foreach (string word in words)
            {
                int wordLength = GetFormattedTextWidth(word, fontNotes);
                if (currentLength + wordLength > maxStringLength)
                {
                    result.AddLast(sb.ToString());
                    sb.Clear();
                    currentLength = 0;
                }
                sb.Append(word);
                sb.Append(" ");
                currentLength += wordLength;
            }

            if (sb.Length > 0)
            {
                result.AddLast(sb.ToString());
            }
            return result;
        }

        /// <summary>
        /// Measures text with Windows Forms TextRenderer, which uses GDI and returns whole-number
        /// sizes; all wrapping decisions in this class go through this method and
        /// GetFormattedTextHeight.
        /// </summary>
        private int GetFormattedTextWidth(string text, Font font)
        {
            Size textSize = TextRenderer.MeasureText(text, font);
            return textSize.Width;
        }

        private int GetFormattedTextHeight(string text, Font font)
        {
            Size textSize = TextRenderer.MeasureText(text, font);
            return textSize.Height;
        }

        /// <summary>
        /// Draws an 8-point checkbox at (left, bottom) with the 10-point option text starting 10
        /// points to its right at the same y.
        /// </summary>
        private void DrawInterpretationElement(PdfContents contents, string text, bool isChecked, double left, double bottom)
        {
            double size = 8;
            DrawCheckBox(contents, left, bottom, size, isChecked);
            contents.DrawText(fontRegular, 10, left + 10, bottom, text);
        }

        /// <summary>
        /// Draws a square outline from four lines. A checked box also gets both diagonals, forming
        /// an X.
        /// </summary>
        private void DrawCheckBox(PdfContents contents, double left, double bottom, double size, bool isChecked)
        {
            contents.DrawLine(left, bottom + size, left + size, bottom + size, linesStyle);
            contents.DrawLine(left + size, bottom + size, left + size, bottom, linesStyle);
            contents.DrawLine(left + size, bottom, left, bottom, linesStyle);
            contents.DrawLine(left, bottom, left, bottom + size, linesStyle);
            if (isChecked)
            {
                contents.DrawLine(left, bottom, left + size, bottom + size, linesStyle);
                contents.DrawLine(left, bottom + size, left + size, bottom, linesStyle);
            }
        }
        /// <summary>
        /// Renders the sensory waveform as a 1024 by 630 bitmap through DpnCheckSnapChart and
        /// embeds it in doc. The image is scaled into waveformWidth by waveFormHeight points,
        /// centred vertically on waveFormsMiddleHeight. The label is then centred in a 15-point
        /// strip directly above the image.
        /// </summary>
        private void DrawWaveform(SensoryContainer sensory, PdfPage page, string label, PdfContents contents, int waveformWidth, int waveFormHeight, double waveformLeft, double waveFormsMiddleHeight)
        {



            // waveFormHeight / 2 is integer division, so an odd height rounds the offset down.
            // With 140, the image spans 70 points either side of the centre.
            double waveFormsBeginHeight = waveFormsMiddleHeight - waveFormHeight / 2;


            var reportChart = new DpnCheckSnapChart(sensory, new Size(chartSizeWidth, chartSizeHeight))
            {
                PlotColor = Color.Black
            };
            Bitmap chartImage = reportChart.ReportChart;

            PdfImage pdfImage = new PdfImage(doc);
            pdfImage.LoadImage(chartImage);

            contents.DrawImage(pdfImage, waveformLeft, waveFormsBeginHeight, waveformWidth, waveFormHeight);

            //LOCATION TOP WAVEFORM TITLE
            double topTitleLeft = waveformLeft;
            double topTitleBottom = waveFormsBeginHeight + waveFormHeight;
            double topTitleRight = waveformLeft + waveformWidth;
            double topTitleTop = waveFormsBeginHeight + waveFormHeight + 15;

            PdfTable table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(topTitleLeft, topTitleBottom, topTitleRight, topTitleTop);
            table.SetColumnWidth(new double[] { waveformWidth });
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.Font = fontBold;
            table.Cell[0].Style.FontSize = 10;
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleCenter;
            table.Cell[0].Value = label;
            table.DrawRow(false);
            table.Close();
        }

        /// <summary>
        /// Draws the interpretation guide image and its title only when both the amplitude and CV
        /// normal limits are positive; otherwise it returns without drawing. The chart comes from
        /// CreateInterpretChart, is filled with the left and right results, and is placed at the
        /// scale's image position and width.
        /// </summary>
        private void DrawReportChart(PdfPage page, PdfContents contents, MemoryMap memoryMap)
        {
            float leftChartAmpLimit = memoryMap.PktResults.AmpNormalLimit > 0 ? memoryMap.PktResults.AmpNormalLimit : float.NaN;
            float leftChartCvLimit = memoryMap.PktResults.CVNormalLimit > 0 ? memoryMap.PktResults.CVNormalLimit : float.NaN;
            if (float.IsNaN(leftChartAmpLimit) || float.IsNaN(leftChartCvLimit))
            {
                return;
            }
            DpnCheckInterpretChart chart;
            chart = CreateInterpretChart(leftChartAmpLimit, leftChartCvLimit);
            FillChartByTests(LeftTest, ref chart, RightTest);
            Bitmap reportChart = chart.ReportChart;
            PdfImage pdfImage = new PdfImage(doc);
            pdfImage.LoadImage(reportChart);
            contents.DrawImage(pdfImage, ReportBodyTopScale.ImageX, ReportBodyTopScale.ImageY, ReportBodyTopScale.ImageWidth);

            //"INTERPRETATION GUIDE" title 
            PdfTable table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportBodyTopScale.ImageTitleLeft, ReportBodyTopScale.ImageTitleBottom,
                                               ReportBodyTopScale.ImageTitleRight, ReportBodyTopScale.ImageTitleTop);
            table.SetColumnWidth(new double[] {ReportBodyTopScale.ImageTitleColumnWidth});
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.FontSize = ReportBodyTopScale.ImageTitleFontSize;
            table.Cell[0].Style.Font = fontBold;
            table.Cell[0].Style.Alignment = ContentAlignment.MiddleCenter;
            table.Cell[0].Value = Language.s_InterpretationGuide;
            table.DrawRow(false);
            table.Close();
        }
        /// <summary>
        /// Draws a fixed three-column legend: a header row from index 0 of each array, then four
        /// rows pairing each severity with its amplitude and CV description. The frame and top
        /// border are gray, and the header's horizontal border is cleared.
        /// </summary>
        private void RenderSeverityScaleTable(PdfPage page, PdfContents contents)
        {
            string[] SEVERITY_COLUMN = { Language.s_Severity, Language.s_Normal, Language.s_Mild, Language.s_Moderate, Language.s_Severe };
            string[] AMPLITUDE_COLUMN = { Language.s_Amplitude, Language.s_Normal, Language.s_Normal, Language.s_Abnormal, Language.s_Undetectable };
            string[] CV_COLUMN = { Language.s_CV, Language.s_Normal, Language.s_Abnormal, Language.s_Normal + Language.s_Or + Language.s_Abnormal, "" };


            PdfTable table = new PdfTable(page, contents, null, 9);
            table.TableArea = new PdfRectangle(ReportBodyTopScale.SeverityTableLeft, ReportBodyTopScale.SeverityTableBottom,
                                               ReportBodyTopScale.SeverityTableRight, ReportBodyTopScale.SeverityTableTop);
            table.SetColumnWidth(ReportBodyTopScale.SeverityTableColumnWidth);
            table.Borders.ClearAllBorders();
            table.Cell[0].Style.FontSize =table.Header[0].Style.FontSize= ReportBodyTopScale.SeverityTableFontSize;
            table.Cell[0].Style.Alignment = table.Header[0].Style.Alignment = ContentAlignment.MiddleLeft;
            table.Cell[0].Style.Font = fontRegular;
            table.Header[0].Style.Font = fontBold;
            table.Header[0].Style.BackgroundColor = Color.White;
            table.Borders.SetFrame(ReportBodyTopScale.SeverityTableBorderWidth, Color.Gray);
            table.Borders.ClearHeaderHorBorder();
            table.Borders.SetTopBorder(ReportBodyTopScale.SeverityTableBorderWidth, Color.Gray);
            table.Header[0].Value = SEVERITY_COLUMN[0];
            table.Header[1].Value = AMPLITUDE_COLUMN[0];
            table.Header[2].Value = CV_COLUMN[0];
            for (int i = 1; i < SEVERITY_COLUMN.Length; ++i)
            {
                table.Cell[0].Value = SEVERITY_COLUMN[i];
                table.Cell[1].Value = AMPLITUDE_COLUMN[i];
                table.Cell[2].Value = CV_COLUMN[i];
                table.DrawRow(false);
            }
            table.Close();
        }

        /// <summary>
        /// Copies each usable limb's result into the chart. An Absent result sets amplitude and CV
        /// to -1, and an OkAmplitudeOnly status plots the amplitude with a fixed CV of 20.
        /// Otherwise the measured amplitude and report CV are used. An OkNR status then overrides
        /// the CV with 0, and a null or NotValid limb leaves the chart's values unchanged.
        /// </summary>
        private void FillChartByTests(SensoryContainer leftTest, ref DpnCheckInterpretChart iChart,
                                      SensoryContainer rightTest)
        {
            if (leftTest != null && leftTest.WaveResultStatus != WaveResultsStatus.NotValid)
            {
                if (leftTest.WaveResultStatus == WaveResultsStatus.Absent)
                {
                    iChart.AmpLeft = iChart.CvLeft = -1;
                }
                else if(leftTest.GetStudyPktTest()?.TestStatus != TestStatus.OkAmplitudeOnly)
                {
                    iChart.AmpLeft = leftTest.AmpPeakToPeak;
                    iChart.CvLeft = leftTest.ReportCV;
                }
                else
                {
                    iChart.AmpLeft = leftTest.AmpPeakToPeak;
                    iChart.CvLeft = 20;
                }
                if (leftTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR)
                {
                    iChart.CvLeft = 0;
                }
               

            }
            if (rightTest != null && rightTest.WaveResultStatus != WaveResultsStatus.NotValid)
            {
                if (rightTest.WaveResultStatus == WaveResultsStatus.Absent)
                {
                    iChart.AmpRight = iChart.CvRight = -1;
                }
                else if (rightTest.GetStudyPktTest()?.TestStatus != TestStatus.OkAmplitudeOnly)
                {
                    iChart.AmpRight = rightTest.AmpPeakToPeak;
                    iChart.CvRight = rightTest.ReportCV;
                }
                else
                {
                    iChart.AmpRight = rightTest.AmpPeakToPeak;
                    iChart.CvRight = 20;
                }
                if (rightTest.GetStudyPktTest()?.TestStatus == TestStatus.OkNR)
                {
                    iChart.CvRight = 0;
                }

                
            }
        }
        /// <summary>
        /// Creates a square chart whose side, in pixels, is six times the image's PDF width, with a
        /// font at 3.4% of that size. An ImageWidth of 150 gives 900 pixels and a font size of
        /// 30.6.
        /// </summary>
        private DpnCheckInterpretChart CreateInterpretChart(float ampLimit, float cvLimit)
        {
            int chartImageSize = Convert.ToInt32(ReportBodyTopScale.ImageWidth * 6);
            Font font = new Font(fontFamily, chartImageSize * 0.034f);
            return new DpnCheckInterpretChart(ampLimit, cvLimit, new Size(chartImageSize, chartImageSize), font)
            {
                Margins = new Margins(50, 50, 50, 50),
                BkgSevereArea = Color.Tomato,
                BkgModerateArea = Color.Orange,
                BkgMildArea = Color.Yellow,
                BkgNormalArea = Color.LightGreen,
                ForegroundArea = Color.White,
            };
        }
        /// <summary>
        /// Appends one column for this test to each of the six row lists and returns true when a
        /// current CV value was written; a null test adds nothing and returns false. A Valid result
        /// shows rounded amplitude and CV, each marked with * when below a positive normal limit
        /// and followed by a space and any change arrow. An Absent result shows the undetectable
        /// label (or 0 without an amplitude limit) and --. Other statuses add no current amplitude
        /// or CV cell.
        /// </summary>
        private bool PopulateResults(SensoryContainer test, List<StudyLongitudinalRecord> longData, List<string> dateRow, List<string> ampRow, List<string> cvRow,
            List<string> prevDateRow, List<string> prevAmpRow, List<string> prevCvRow, MemoryMap map, ref bool hasSymbol)
        {
            string failedToGetCondition = Language.s_Undetectable;
            bool isCvResult = false;

            if( test!=null )
            {
                // The current date cell is null when the test has no date. The prior date cell is
                // empty without longitudinal data.
                dateRow.Add(test.TestDate?.ToString(DateFormat));
                if( longData != null && longData.Count > 0 )
                {
                    prevDateRow.Add(longData[0].TestDate.ToString(DateFormat));
                }
                else
                {
                    prevDateRow.Add(string.Empty);
                }
                var ampSymbol = string.Empty;
                float amp;
                // An Absent current result counts as amplitude 0 for the arrow comparison, so a
                // prior of 10 yields a down arrow.
                if (test.WaveResultStatus == WaveResultsStatus.Absent)
                {
                    amp = 0;
                }
                else
                {
                    amp = test.AmpPeakToPeak;
                }
                float prevAmp = float.NaN;
                var prevAmpValue = string.Empty;
                // Only the first amplitude record is used. An Absent prior counts as 0, which
                // gives no arrow because GetAmpChangeSymbol needs a positive prior. A Valid prior
                // is shown rounded, an Absent one as the undetectable label or 0, and other
                // statuses leave the cell empty.
                foreach( var recs in longData )
                {
                    if( recs.ParamCode == ParamCode.SNAP_P2P_Amplitude )
                    {
                        if (recs.ResultStatus == WaveResultsStatus.Absent)
                        {
                            prevAmp = 0;
                        }
                        else
                        {
                            prevAmp = recs.ParamValue;
                        }
                        ampSymbol = GetAmpChangeSymbol(amp, prevAmp);
                        if (ampSymbol.Length > 0)
                        {
                            hasSymbol = true;
                        }
                        if(recs.ResultStatus == WaveResultsStatus.Valid)
                        {
                            if (!float.IsNaN(recs.ParamValue))
                            {
                                prevAmpValue = recs.ParamValue.ToString("0");
                            }
                            else
                            {
                                prevAmpValue = NO_VALUE_LABEL;
                            }
                        }
                        else if (recs.ResultStatus == WaveResultsStatus.Absent)
                        {
                            prevAmpValue = (map.PktResults.AmpNormalLimit > 0) ? failedToGetCondition : "0";
                        }
                        break;
                    }
                }
                prevAmpRow.Add(prevAmpValue);
                var cvSymbol = string.Empty;
                float currCv;
                if (test.WaveResultStatus == WaveResultsStatus.Absent)
                {
                    currCv = 0;
                }
                else
                {
                    currCv = test.ReportCV;
                }
                float prevCv = float.NaN;
                // prevAmpValue is reset here and now carries the prior CV text. The loop breaks
                // only at a Valid CV record, so an earlier non-valid CV record still sets prevCv
                // and can set the arrow. If no Valid record exists, the last CV record decides
                // prevCv and the cell stays empty.
                prevAmpValue = string.Empty;
                foreach (var recs in longData)
                {
                    if (recs.ParamCode == ParamCode.Conduction_Velocity_Onset)
                    {
                        if (recs.ResultStatus == WaveResultsStatus.Absent)
                        {
                            prevCv = 0;
                        }
                        else
                        {
                            prevCv = recs.ParamValue;
                        }
                        cvSymbol = GetCvChangeSymbol(currCv, prevCv);
                        if (cvSymbol.Length > 0)
                        {
                            hasSymbol = true;
                        }
                        if (recs.ParamCode == ParamCode.Conduction_Velocity_Onset && recs.ResultStatus == WaveResultsStatus.Valid)
                        {
                            if (!float.IsNaN(recs.ParamValue))
                            {
                                prevAmpValue = recs.ParamValue.ToString("0");
                            }
                            else
                            {
                                prevAmpValue = NO_VALUE_LABEL;
                            }
                            break;
                        }
                    }
                }
                prevCvRow.Add(prevAmpValue);
                if (test.WaveResultStatus == WaveResultsStatus.Valid)
                {


                    string endSign;
                    // Example: an amplitude of 3.6 with a limit of 4 prints as 4*, followed by a
                    // space and any arrow, because the comparison uses the value before rounding.
                    if (!float.IsNaN(test.AmpPeakToPeak) && test.AmpPeakToPeak>0)
                    {
                        if (map.PktResults.AmpNormalLimit > 0 && test.AmpPeakToPeak < map.PktResults.AmpNormalLimit)
                        {
                            endSign = "*";
                        }
                        else
                        {
                            endSign = string.Empty;
                        }
                        ampRow.Add(test.AmpPeakToPeak.ToString("0") + endSign + " " + ampSymbol);
                    }
                    else
                    {
                        ampRow.Add(NO_VALUE_LABEL);
                    }

                    // A zero, negative or NaN CV prints -- and leaves isCvResult false; when
                    // neither limb has a CV value, RenderBodyTop hides the CV rows.
                    if (!float.IsNaN(test.ReportCV) && test.ReportCV > 0)
                    {
                        if (map.PktResults.CVNormalLimit > 0 && test.ReportCV < map.PktResults.CVNormalLimit)
                        {
                            endSign = "*";
                        }
                        else
                        {
                            endSign = string.Empty;
                        }
                        cvRow.Add((test.ReportCV).ToString("0") + endSign + " " + cvSymbol);
                        isCvResult = true;
                    }
                    else
                    {
                        cvRow.Add(NO_VALUE_LABEL);
                    }
                }
                else if (test.WaveResultStatus == WaveResultsStatus.Absent)
                {
                    // With a positive amplitude limit the absent amplitude reads as the
                    // undetectable label; otherwise it reads as 0.
                    var ampValue = (map.PktResults.AmpNormalLimit > 0) ? failedToGetCondition : "0";
                    ampRow.Add(ampValue);
                    cvRow.Add(NO_VALUE_LABEL);
                    isCvResult = false;
                }
            }
            
            return isCvResult;
        }

        #endregion
    }
}
