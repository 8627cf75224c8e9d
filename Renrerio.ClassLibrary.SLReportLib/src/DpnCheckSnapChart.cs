/*
 * Plots a voltage trace against its time samples on a fixed 0–10 ms by ±20 µV chart, with vertical
 * cursor lines at onset and at the two peaks, and renders the result to a bitmap. The constructor
 * stores the container and target size and calls Initialize, which builds the chart and its four
 * axes. The first read of ReportChart runs PlotResultSourceSwGraph and then MakeChart, and caches
 * the bitmap. If no plot was added, null is returned and nothing is cached, so the next read tries
 * again.
 */
using Renrerio.ClassLibrary.DrawingChart;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.StudyContainerLib;
using Renrerio.DataContracts;
using System;
using System.Drawing;
using System.Linq;

namespace Renrerio.ClassLibrary.SLReportLib {
	public class DpnCheckSnapChart {
        private const char CMICROSIGN = 'µ';
        private const string ARIAL_FONT_FAMILY_NAME = "Arial";
        private const string MV_AXIS_TITLE = "(mV)";

        /// <summary>
        /// Tick labels show at most one decimal place and always at least one integer digit.
        /// </summary>
        private const string TICK_LABEL_FORMAT = "##0.#";

        protected ChartXY xyChart;
        protected SensoryContainer ncTest;
        protected Bitmap bitmapImage;
        protected Size size;

        private Bitmap chartImage;

        private readonly Color onsetCursor = Color.Red;
        private readonly Color posPeakCursor = Color.Purple;
        private readonly Color negPeakCursor = Color.Green;

        public Color PlotColor { get; set; } = Color.Blue;
        private readonly float chartLineThickness = 2.0F;

        private readonly float fontSizeBottomTitle = 30;

        private readonly float fontSizeTicks = 24;

        private const double CHART_MAX_HEIGHT = 0.00002;    // +/-20 uV
        private string fontFace = ARIAL_FONT_FAMILY_NAME;

        /// <summary>
        /// Initialize must run here, because ReportChart and the plotting method use the axes
        /// without null checks.
        /// </summary>
        public DpnCheckSnapChart(SensoryContainer sensory, Size size) {
            ncTest = sensory;
            this.size = size;
            Initialize();
        }

        public ChartXY ChartXy {
            get {
                return xyChart;
            }
        }

        public AxisChart AxisX1 { get; protected set; }

        public AxisChart AxisX2 { get; protected set; }

        public AxisChart AxisY1 { get; protected set; }

        public AxisChart AxisY2 { get; protected set; }

        /// <summary>
        /// Once an image is cached it is never rebuilt, so PlotColor and FontFace must be set
        /// before the first successful read.
        /// </summary>
        public Bitmap ReportChart {
            get {

                if (chartImage == null) {
                    if (ncTest == null) {
                        return null;
                    }
                    PlotResultSourceSwGraph(ncTest);
                    // The plotting method clears the plots when it has no data. Checking the
                    // count, not its return value, is what keeps MakeChart from running on an
                    // empty chart.
                    if (xyChart.Plots.Count > 0) {
                        chartImage = MakeChart();

                    }
                }

                return chartImage;
            }
        }

        /// <summary>
        /// Only the bottom axis title uses this value, applied when plotting runs; the other axes
        /// keep the fonts copied in Initialize.
        /// </summary>
        public string FontFace {
            get {
                return fontFace;
            }
            set {
                fontFace = value;
            }
        }

        /// <summary>
        /// Plots the Object values with the time values
        /// and the peak and onset cursors.
        /// </summary>
        private bool PlotResultSourceSwGraph(SensoryContainer sensory) {
            // This is set before the data check, so it applies even when nothing is plotted.
            AxisX1.TitleFont = new Font(fontFace, fontSizeBottomTitle, FontStyle.Regular);
            // Drawing requires a status other than Absent and both sample arrays present;
            // otherwise plots are cleared and false is returned.
            if (sensory.WaveResultStatus != WaveResultsStatus.Absent && sensory.VoltSamples != null && sensory.TimeSamples != null) {

                float min_y = (float)-CHART_MAX_HEIGHT;
                float max_y = (float)CHART_MAX_HEIGHT;

                float min_x = 0f;			        // ms
                float max_x = 10f;			        // ms

                float onset;
                float nPeak; 		                // Negtaive peak in ms
                float pPeak;		                // Positive peak in ms

                // A NotValid result still draws the trace but sets all three cursors to NaN, so
                // none are drawn.
                if (sensory.WaveResultStatus != WaveResultsStatus.Absent && sensory.WaveResultStatus != WaveResultsStatus.NotValid) {
                    // The marker is placed at Onset, but only when CvOnset is positive.
                    onset = sensory.CvOnset > 0 && !float.IsNaN(sensory.CvOnset) ? sensory.Onset : float.NaN;
                    nPeak = sensory.NegativePeak;
                    pPeak = sensory.PositivePeak;
                } else {
                    onset = nPeak = pPeak = float.NaN;
                }

                String uMicroSign = CMICROSIGN.ToString();

                // Y True Axis
                AxisY1.MajorTicksCount = 9;                                     // Warning: this must be changed along with major tick length
                AxisY2.MajorTicksCount = 0;
                // These nine labels pair with the nine major ticks, spanning -20 to 20 µV in 5 µV
                // steps. The labels are plain text and are not derived from Minimum and Maximum,
                // which stay in volts.
                string[] yTrueTicks = { "-20", "-15", "-10", "-5", "0", "5", "10", "15", "20" };
                AxisY1.Minimum = AxisY2.Minimum = min_y;
                AxisY1.Maximum = AxisY2.Maximum = max_y;
                AxisY1.Style = AxisChart.TitleStyle.Normal;
                AxisY1.UnitsScale = uMicroSign;
                AxisY1.MajorTickLabels = yTrueTicks;
                AxisY1.Title = string.Empty;

                // X True Axis
                string[] xTrueTicks = {"0", "2", "4", "6", "8", "10"};
                // This replaces the 0–14 range set in Initialize; the six labels mark 0 to 10 in 2
                // ms steps.
                AxisX1.Minimum = AxisX2.Minimum = min_x;
                AxisX1.Maximum = AxisX2.Maximum = max_x;
                AxisX2.Style = AxisChart.TitleStyle.Normal;
                AxisX2.Title = string.Empty;

                // Throws exception if we don't have at least 1 label on left axis and 1 on bottom x
                AxisX1.MajorTickLabels = xTrueTicks;
                    
                // Clearing first stops repeated calls from stacking traces.
                xyChart.Plots.Clear();

                // Divisor chosen as the smallest whole number that brings the largest sample
                // magnitude within ±20 µV; e.g. a max of 0.000045 V gives ceil(2.25) = 3. Both the
                // maximum and the minimum are checked. Throws on an empty sample array.
                var scalingFactor = (int)Math.Ceiling(Math.Max(sensory.VoltSamples.Max(), -sensory.VoltSamples.Min()) / CHART_MAX_HEIGHT);
                // All-zero samples give a factor of 0; clamping to 1 keeps the trace unscaled and
                // avoids dividing by zero.
                scalingFactor = Math.Max(scalingFactor, 1);

                // Get "reasonable" digital trace
                var volts = new float[sensory.VoltSamples.Length];
                // With a factor of 3, a 0.000045 V sample becomes 0.000015 V, inside the ±0.00002
                // V axis.
                for (int i = 0; i < volts.Length; i++) {
                    volts[i] = sensory.VoltSamples[i] / scalingFactor;
                }

                // The labels are multiplied by the same factor so they read true amplitude: with a
                // factor of 3, "20" becomes "60" and "-5" becomes "-15". int.Parse relies on every
                // label being a whole number.
                for (int i = 0; i < yTrueTicks.Length; ++i) {
                    yTrueTicks[i] = (int.Parse(yTrueTicks[i]) * scalingFactor).ToString();
                }
                // The labels are assigned again after rescaling so the axis holds the scaled
                // values.
                AxisY1.MajorTickLabels = yTrueTicks;

                // Times are copied unchanged into a new array to pair with the scaled volts.
                var times = new float[sensory.TimeSamples.Length];

                for (int i = 0; i < times.Length; ++i) {
                    times[i] = sensory.TimeSamples[i];
                }

                DrawPlot plot = xyChart.Plots.Add(times, volts);
                plot.Pen = new Pen(this.PlotColor, chartLineThickness);

                // Cursor positions share the x axis units of the time samples. Onset is drawn in
                // red, the negative peak in green and the positive peak in purple.
                if (!float.IsNaN(onset)) {
                    plot.CursorMarkers.AddX(onset, CursorMarkerStyle.Vline, this.onsetCursor);
                }

                if (!float.IsNaN(nPeak)) {
                    plot.CursorMarkers.AddX(nPeak, CursorMarkerStyle.Vline, this.negPeakCursor);
                }

                if (!float.IsNaN(pPeak)) {
                    plot.CursorMarkers.AddX(pPeak, CursorMarkerStyle.Vline, this.posPeakCursor);
                }

                return true;
            }

            xyChart.Plots.Clear();
            return false;
        }

        /// <summary>
        /// Builds a gridded chart and adds the axes in the order bottom, top, left, right. Its 0–14
        /// and ±0.002 ranges and their labels are defaults that PlotResultSourceSwGraph replaces
        /// whenever data is plotted.
        /// </summary>
        internal void Initialize() {
            xyChart = new ChartXY(true);
            xyChart.BackColor = SystemColors.Window;
            xyChart.BackImage = null;
            xyChart.ForeColor = SystemColors.ControlText;
            xyChart.GridLines = true;
            xyChart.Brush = new SolidBrush(SystemColors.Control);
            xyChart.Margins(5f, 5, 5, 5);
            //-------------
            // X Axis 1
            //-------------
            AxisX1 = xyChart.Axes.Add(Resources.Localization.Language.s_Latency, AxisOrientations.Bottom, true, 8, 2);
            AxisX1.MajorTickFont = new Font(ARIAL_FONT_FAMILY_NAME, fontSizeTicks);
            AxisX1.ForeColor = Color.Black;
            AxisX1.Pen = Pens.Black;

            // Writing indexes 0–7 assumes the label array created by Axes.Add holds at least eight
            // entries.
            AxisX1.MajorTickLabels[0] = "0";
            AxisX1.MajorTickLabels[1] = "2";
            AxisX1.MajorTickLabels[2] = "4";
            AxisX1.MajorTickLabels[3] = "6";
            AxisX1.MajorTickLabels[4] = "8";
            AxisX1.MajorTickLabels[5] = "10";
            AxisX1.MajorTickLabels[6] = "12";
            AxisX1.MajorTickLabels[7] = "14";

            //--------------
            // X2 Axis
            //--------------
            AxisX2 = xyChart.Axes.Add(string.Empty, AxisOrientations.Top, true, 0, 0);
            AxisX2.TitleAlignement = StringAlignment.Far;
            AxisX2.MajorTickFont = AxisX1.MajorTickFont;
            AxisX2.ForeColor = AxisX1.ForeColor;
            AxisX2.Pen = AxisX1.Pen;
            // This copies the font reference held now; the font later given to AxisX1 in
            // PlotResultSourceSwGraph does not reach this axis.
            AxisX2.TitleFont = AxisX1.TitleFont;

            AxisX1.TickLabelFormat = AxisX2.TickLabelFormat = TICK_LABEL_FORMAT;
            AxisX1.Minimum = AxisX2.Minimum = 0;
            AxisX1.Maximum = AxisX2.Maximum = 14;

            //--------------
            // Y1 Axis
            //--------------
            AxisY1 = xyChart.Axes.Add(MV_AXIS_TITLE, AxisOrientations.Left, false, 5, 2);
            AxisY1.MajorTickFont = AxisX1.MajorTickFont;
            AxisY1.MajorTickFont = AxisX1.MajorTickFont;
            AxisY1.ForeColor = AxisX1.ForeColor;
            AxisY1.Pen = AxisX1.Pen;
            AxisY1.TitleFont = AxisX1.TitleFont;

            AxisY1.MajorTickLabels[0] = "-2";
            AxisY1.MajorTickLabels[1] = "-1";
            AxisY1.MajorTickLabels[2] = "0";
            AxisY1.MajorTickLabels[3] = "1";
            AxisY1.MajorTickLabels[4] = "2";

            //--------------
            // Y2 Axis
            //--------------
            AxisY2 = xyChart.Axes.Add(string.Empty, AxisOrientations.Right, false, 0, 0);
            AxisY2.ForeColor = AxisX1.ForeColor;
            AxisY2.Pen = AxisX1.Pen;
            AxisY2.TitleFont = AxisX1.TitleFont;
            AxisY1.Minimum = AxisY2.Minimum = -0.002f;
            AxisY1.Maximum = AxisY2.Maximum = 0.002f;

            xyChart.EnforceAspectRatio = false; // Allow to properly resize on Print

        }

        /// <summary>
        /// A temporary bitmap is used only to read its resolution. With PageUnit set to inches and
        /// PageScale set to 1/100, size is treated as hundredths of an inch and converted to
        /// pixels.
        /// </summary>
        protected Bitmap MakeChart() {
            bitmapImage = new Bitmap(size.Width, size.Height);
            // Mono gives a new bitmap no resolution (0); the screen's 96 dpi is set, as DpnCheckInterpretChart does.
            bitmapImage.SetResolution(96, 96);
            Graphics g = Graphics.FromImage(bitmapImage);
            g.PageUnit = GraphicsUnit.Inch;
            g.PageScale = 1f / 100f;
            float dpiX = bitmapImage.HorizontalResolution;
            float dpiY = bitmapImage.VerticalResolution;

            // Finding the size in pixels
            // divided by 100 because idx screen display is 100 dpi
            int pixelWidth = (int)Math.Ceiling(size.Width * g.PageScale * dpiX);
            int pixelHeight = (int)Math.Ceiling(size.Height * g.PageScale * dpiY);
            // The graphics object is disposed before rendering because it was only needed for the
            // measurement.
            g.Dispose();

            // The field is overwritten by the chart's own image, and the measuring bitmap is
            // dropped.
            bitmapImage = xyChart.MakeImage(pixelWidth, pixelHeight);

            return bitmapImage;
        }
    }
}
