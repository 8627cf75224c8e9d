using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using Renrerio.ClassLibrary.DrawingChart;
using Renrerio.ClassLibrary.SLReportLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLReportLib
{
    /// <summary>
    /// Summary description for DpnCheckInterpretChart.
    /// </summary>
    public class DpnCheckInterpretChart : ChartBase
    {
        #region Data Members

        // Use the biggest Greek Letter (Capital Mu) for
        // the Lagest Micro-Scale unit Char, which is Microvolt
        const char CMICROSIGN = 'µ';

        protected Bitmap bitmapImage = null;
        protected Size size;

        private string label;
        private Bitmap chartImage;
        protected internal RectangleF PlotsRect;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new chart at a specified size of (width, height).
        /// </summary>
        /// <param name="size"></param>
        public DpnCheckInterpretChart(float ampLimit, float cvLimit, Size size, Font font = null)
        {
            if(font != null)
            {
                this.Font = font;
            }

            // Save the normal limits
            AmpLimit = ampLimit;
            CvLimit = cvLimit;

            // Defaults to having no results
            CvRight = CvLeft = AmpRight = AmpLeft = float.NaN;

            this.size = size;
            // The plot rectangle keeps its Y at the bottom edge, as FillArea and GetPlotRectangle
            // expect; this first value is replaced once DrawChart measures the axes.
            this.PlotsRect = new RectangleF(0, 0, size.Width, size.Height);
            this.Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Normal limit of the amplitude
        /// </summary>
        public float AmpLimit { get; set; }
        /// <summary>
        /// Normal limit of the conduction velocity
        /// </summary>
        public float CvLimit { get; set; }
        /// <summary>
        /// Amplitude of the left side result
        /// </summary>
        public float AmpLeft { get; set; }
        /// <summary>
        /// Conduction velocity of the left side result
        /// </summary>
        public float CvLeft { get; set; }
        /// <summary>
        /// Amplitude of the right side result
        /// </summary>
        public float AmpRight { get; set; }
        /// <summary>
        /// Conduction velocity of the right side result
        /// </summary>
        public float CvRight { get; set; }

        public Margins Margins { get; set; } = new Margins(5, 5, 5, 5);

        public DpnCheckInterpretAxis AxisX1
        {
            get;
            protected set;
        }

        public DpnCheckInterpretAxis AxisX2
        {
            get;
            protected set;
        }

        public DpnCheckInterpretAxis AxisY1
        {
            get;
            protected set;
        }

        public DpnCheckInterpretAxis AxisY2
        {
            get;
            protected set;
        }

        public static string XaxisTitle
        {
            get { return Language.s_ConductionVelocity; }
        }

        public static string[] XaxisTickLabels
        {
            get { return new string[] { "20", "30", "40", "50", "60", "70" }; }
        }

        public static string YaxisTitle
        {
            get { return Language.s_Amplitude + " (" + CMICROSIGN + "V)"; }
        }

        public static string[] YaxisTickLabels
        {
            get { return new string[] { "0", "1", "2", "4", "8", "16", "32" }; }
        }

        public Color BkgPlotArea { get; set; }          // Color of Plot Area
        public Color BkgSevereArea { get; set; }        // Color of upper rectangle area
        public Color BkgModerateArea { get; set; }      // Color of lower rectangle area
        public Color BkgMildArea { get; set; }          // Color of left rectangle area
        public Color BkgNormalArea { get; set; }        // Color of right rectangle area
        public Color ForegroundArea { get; set; }       // Foreground color of AreaPlots

        #endregion

        #region Drawing Methods

        public Bitmap ReportChart
        {
            get
            {
                if (chartImage == null)
                {
                    // The chart is drawn once on first read and cached, so later changes to
                    // limits, results or colours do not show unless chartImage is cleared.
                    chartImage = this.MakeChart();
                }
                return chartImage;
            }
        }

        /// <summary>
        /// Creates the axes for the chart based on the options chosen by
        /// the user.
        /// </summary>
        internal void Initialize()
        {
            BackColor = SystemColors.Window;
            BackImage = null;
            ForeColor = SystemColors.ControlText;
            Color c = ForegroundArea;

            GridLines = false;
            Brush = new SolidBrush(SystemColors.Control);
            // Both the base margins and the Margins property start at 5 on each side, and
            // DrawChart reads the Margins property.
            base.Margins(5, 5, 5, 5);

            // 2 x axis, one at top and one at bottom, use bottom values for tick labels

            this.AxisX1 = new DpnCheckInterpretAxis(string.Empty, AxisOrientations.Top, true, 0, 0)
            {
                MajorTickFont = new Font(base.Font.FontFamily, base.Font.Size * 0.8f,
                            base.Font.Style, base.Font.Unit),
                ForeColor = Color.Black,
                Pen = new Pen(Color.Black, base.Font.Size * 0.05f),
                TitleFont = base.Font
            };
            
            Axes.Add(AxisX1);
            
            // Only the bottom axis carries the tick labels and the title, and the top axis copies
            // its font, colour and pen so the two match.
            this.AxisX2 = new DpnCheckInterpretAxis(XaxisTitle, AxisOrientations.Bottom, true, XaxisTickLabels.Length, 0, XaxisTickLabels)
            {
                MajorTickFont = AxisX1.MajorTickFont,
                ForeColor = AxisX1.ForeColor,
                Pen = AxisX1.Pen,
                TitleFont = AxisX1.TitleFont
            };
            Axes.Add(AxisX2);
            // The X range of 20 to 70 matches the first and last entries of XaxisTickLabels;
            // change both together.
            AxisX1.Minimum = AxisX2.Minimum = 20;
            AxisX1.Maximum = AxisX2.Maximum = 70;

            // The Y tick labels double from 1 to 32, so equal spacing reads as a log scale; the Y
            // axis also does the value to pixel mapping for markers and zone edges.
            this.AxisY1 = new DpnCheckInterpretAxis(YaxisTitle, AxisOrientations.Left, false, YaxisTickLabels.Length, 0, YaxisTickLabels)
            {
                MajorTickFont = AxisX1.MajorTickFont,
                ForeColor = AxisX1.ForeColor,
                Pen = AxisX1.Pen,
                TitleFont = AxisX1.TitleFont,
                Style = AxisChart.TitleStyle.Rotated
            };
            Axes.Add(AxisY1);

            this.AxisY2 = new DpnCheckInterpretAxis(string.Empty, AxisOrientations.Right, false, 0, 0)
            {
                MajorTickFont = AxisY1.MajorTickFont,
                ForeColor = AxisY1.ForeColor,
                Pen = AxisY1.Pen,
                TitleFont = AxisY1.TitleFont
            };
            Axes.Add(AxisY2);
            AxisY1.Minimum = AxisY2.Minimum = 0;
            // The Y range of 0 to 32 matches the first and last entries of YaxisTickLabels.
            AxisY1.Maximum = AxisY2.Maximum = 32;

            EnforceAspectRatio = false;

            label = string.Empty;

            return;
        }

        protected Bitmap MakeChart()
        {
            this.bitmapImage = new Bitmap(size.Width, size.Height);
            this.bitmapImage.SetResolution(96, 96);

            // Create the Graphics object that contains the bitmap image
            using (Graphics g = Graphics.FromImage(this.bitmapImage))
            {
                // With inches at a scale of 0.01 each world unit is a hundredth of an inch, so at
                // 96 DPI a 400 pixel wide image gives a graph rectangle 384 units wide.
                g.PageUnit = GraphicsUnit.Inch;
                g.PageScale = 0.01f;

                float dpiImageX = this.bitmapImage.HorizontalResolution;
                float dpiImageY = this.bitmapImage.VerticalResolution;

                // Make sure margins are valid
                if (Margins == null)
                {
                    Margins = new Margins(0, 0, 0, 0);
                }

                // Work out total graph rectangle in world units
                // relative to graphics scale
                RectangleF graphRect = new RectangleF(0,
                    0, this.size.Width * g.PageScale * dpiImageX, this.size.Height * g.PageScale * dpiImageY);

                // Create a high-DPI bitmap to scale from
                this.bmpGraph = new Bitmap((int)graphRect.Width, (int)graphRect.Height);
                this.bmpGraph.SetResolution(96, 96);
                Graphics grfxScale = Graphics.FromImage(this.bmpGraph);
                grfxScale.PageUnit = GraphicsUnit.Inch;
                // pageScale is kept so later drawing code uses the same scale.
                this.pageScale = grfxScale.PageScale = 0.01f;

                // Draw the chart into the new larger size bitmap
                this.DrawChart(grfxScale);
                grfxScale.Dispose();

                // Scale the graphics output to the specified size in pixels
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1f;
                g.DrawImage(this.bmpGraph, new Rectangle(0, 0, this.size.Width, this.size.Height));
            }

            return this.bitmapImage;
        }

        protected override void DrawChart(Graphics grfx, RectangleF drawRect)
        {
            this.dpiHorizontal = grfx.DpiX;
            this.dpiVertical = grfx.DpiY;

            this.drawRectangle = new RectangleF(drawRect.Left, drawRect.Top,
                drawRect.Width, drawRect.Height);

            this.drawInterior = new RectangleF(drawRectangle.Left + this.Margins.Left,
                drawRectangle.Top + this.Margins.Top,
                drawRectangle.Width - (Margins.Left + Margins.Right),
                drawRectangle.Height - (Margins.Top + Margins.Bottom));

            // Color.Empty falls back to the system control colour rather than to a transparent
            // fill.
            SolidBrush backBrush = (this.backgroundColor != Color.Empty) ?
                new SolidBrush(this.backgroundColor) :
                new SolidBrush(SystemColors.Control);
            grfx.FillRectangle(backBrush, this.drawRectangle);
            backBrush.Dispose();

            if (this.BackImage != null)
            {
                grfx.DrawImage(this.backgroundImage, this.drawRectangle);
            }

            DrawInterior();

            RectangleF interiorRect = drawInterior;
            
            float leftAxisWidth, rightAxisWidth;
            float bottomAxisHeight, topAxisHeight;

            // interiorRect needs to deduct left, right, top & bottom
            RectangleF plotsRect = GetPlotRectangle(grfx, interiorRect,
                out leftAxisWidth, out rightAxisWidth, out bottomAxisHeight, out topAxisHeight);

            this.PlotsRect = plotsRect;

            #region Draw the rectangle of plot area

            Color col = BkgPlotArea;
            FillArea(grfx, plotsRect, col);

            #endregion

            #region Draw the 4 detail areas
            // The zones and markers are drawn only when both normal limits are positive numbers;
            // otherwise just the plain plot area and background show.
            if (!float.IsNaN(AmpLimit) && AmpLimit > 0 &&
                !float.IsNaN(CvLimit) && CvLimit > 0)
            {
                // Set up the dials below, then get tickmarks here.
                this.AxisX2.NormalLimt = CvLimit;
                this.AxisY1.NormalLimt = AmpLimit;
                GetTickMarkLocations(plotsRect);

                // severe
                PointF severeTop = this.AxisY1.TransformSampleValue(1f);
                // Rectangles here hold their bottom edge in Y and grow upward, so the height is
                // the bottom Y minus the Y of the upper edge.
                RectangleF severeRect = new RectangleF(plotsRect.X, plotsRect.Y, plotsRect.Width,
                    plotsRect.Y - severeTop.Y);
                col = BkgSevereArea;
                FillArea(grfx, severeRect, col);

                // moderate
                PointF amp2  = this.AxisY1.TransformSampleValue(AmpLimit - 1f);
                RectangleF moderateRect = new RectangleF(plotsRect.X, severeRect.Y - severeRect.Height, plotsRect.Width,
                    severeRect.Y - severeRect.Height - amp2.Y);
                DrawModerateRectangle(grfx, moderateRect);

                // Mild - top of this should share top with moderate, height of which should
                // Reflect the height of moderate area.
                RectangleF mildRect = new RectangleF(plotsRect.X, moderateRect.Y - moderateRect.Height,
                    plotsRect.Width, moderateRect.Y - moderateRect.Height - (plotsRect.Y - plotsRect.Height));


                // Conduction velocity one below the limit splits mild, on the left, from normal,
                // on the right; with a limit of 40 the split is at 39.
                PointF cvlimit = this.AxisX2.TransformSampleValue(CvLimit - 1);
                RectangleF mildNeuroRect = new RectangleF(mildRect.Location,
                    new SizeF(cvlimit.X - plotsRect.X, mildRect.Height));

                DrawMildNeuroBackground(grfx, mildNeuroRect);

                // normal 
                RectangleF normalRect = new RectangleF(mildNeuroRect.X + mildNeuroRect.Width,
                    mildNeuroRect.Y, plotsRect.Width - mildNeuroRect.Width, mildRect.Height);
                col = BkgNormalArea;
                FillArea(grfx, normalRect, col);

                // Area dividers.
                Pen dashPen = new Pen(ForegroundArea, base.Font.Size * 0.05f);
                dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                grfx.DrawLine(dashPen, severeTop, new PointF(severeTop.X + severeRect.Width + 5, severeTop.Y));

                // Only draw if it's not the 0-1, which have the same divider points and line, put that in mild.
                if(AmpLimit > 2)
                    grfx.DrawLine(dashPen, amp2, new PointF(amp2.X + moderateRect.Width + 5, amp2.Y));

                grfx.DrawLine(dashPen, new PointF(normalRect.X, amp2.Y), new PointF(normalRect.X, plotsRect.Y - plotsRect.Height));

                // Draw left, right and normal area text.
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                SolidBrush blackBrush = new SolidBrush(Color.Black);

                float valAmp = this.AmpLeft;
                float valCv = this.CvLeft;

                // Amplitudes of 1 or below are pinned to 0 so the marker sits on the bottom edge
                // of the chart.
                if(valAmp <= 1)
                {
                    // Visbility reasons only, although log scale, this graph
                    // will not handle less than 0.5, at all.
                    // We could set min/max more accurately, but we dont for the local copy.
                    valAmp = 0.0f;
                }


                RectangleF? leftResultMarker = GetResultMarker(valAmp, valCv);

                valAmp = this.AmpRight;
                valCv = this.CvRight;

                if (valAmp <= 1)
                {
                    // Visbility reasons only, although log scale, this graph
                    // will not handle less than 0.5, at all.
                    // We could set min/max more accurately, but we dont for the local copy.
                    valAmp = 0;
                }


                RectangleF? rightResultMarker = GetResultMarker(valAmp, valCv);

                RectangleF?[] resultRects = new RectangleF?[2];
                resultRects[0] = leftResultMarker;
                resultRects[1] = rightResultMarker;

                // Each label is placed after both markers are known so it can be moved clear of
                // them.
                RectangleF StringSevereRect = GetLAreaLabel(grfx, severeRect, Language.s_Severe,
                    resultRects, base.Font);

                grfx.DrawString(Language.s_Severe, base.Font, blackBrush, StringSevereRect, sf);

                if (AmpLimit > 2)
                {
                    RectangleF StringModerateRect = GetLAreaLabel(grfx, moderateRect, Language.s_Moderate,
                        resultRects, base.Font);

                    DrawOpaqueString(grfx, Language.s_Moderate, StringModerateRect,
                        BkgModerateArea, base.Font, blackBrush, sf);
                }

                RectangleF StringMildRect = GetLAreaLabel(grfx, mildNeuroRect, Language.s_Mild,
                    resultRects, base.Font);

                DrawOpaqueString(grfx, Language.s_Mild, StringMildRect,
                    BkgMildArea, base.Font, blackBrush, sf);

                RectangleF StringNormalRect = GetLAreaLabel(grfx, normalRect, Language.s_Normal,
                    resultRects, base.Font);

                DrawOpaqueString(grfx, Language.s_Normal, StringNormalRect,
                    BkgNormalArea, base.Font, blackBrush, sf);

                // Draw axes
                AxisX1.Draw(grfx, new RectangleF(plotsRect.X - 5, 
                    plotsRect.Y - plotsRect.Height - 5, plotsRect.Width + 10, bottomAxisHeight));
                AxisX2.Draw(grfx, new RectangleF(plotsRect.X - 5, plotsRect.Y + topAxisHeight + 5, 
                    plotsRect.Width + 10, topAxisHeight));
                AxisY1.Draw(grfx, new RectangleF(plotsRect.X - leftAxisWidth - 5, 
                    plotsRect.Y + 5, leftAxisWidth, plotsRect.Height + 10));
                AxisY2.Draw(grfx, new RectangleF(plotsRect.X + plotsRect.Width + 5, 
                    plotsRect.Y + 5, rightAxisWidth, plotsRect.Height + 10));

                // Draw markers
                DrawResultMarkers(grfx, resultRects);

                dashPen.Dispose();
                blackBrush.Dispose();
            }

            #endregion
        }
        #region Area methods
        private void DrawModerateRectangle(Graphics grfx, RectangleF moderateRect)
        {
            // Lower rectangle area
            Color col = BkgModerateArea;
            if(AmpLimit > 2)
                FillArea(grfx, moderateRect, col);
        }

        private void DrawMildNeuroBackground(Graphics grfx, RectangleF mildNeuroRect)
        {
            Color col = BkgMildArea;
            FillArea(grfx, mildNeuroRect, col);
        }

        private void DrawResultMarkers(Graphics grfx, RectangleF?[] rectResult)
        {
            if (rectResult[0].HasValue)
            {
                DrawResultPoint(grfx, rectResult[0].Value);
            }

            if (rectResult[1].HasValue)
            {
                DrawResultPoint(grfx, rectResult[1].Value);
            }
        }

        private void GetTickMarkLocations(RectangleF plotsRect)
        {
            // Initialize Tickmarks on axies based on normals
            this.AxisX2.GetTickMarkLocations(plotsRect);
            this.AxisY1.GetTickMarkLocations(plotsRect);
        }

        private void DrawInterior()
        {
            if (EnforceAspectRatio)
            {
                if (this.aspectRatioMaintain > 0.0f)
                {
                    if (drawInterior.Height > this.aspectRatioMaintain * drawInterior.Width)
                    {
                        drawInterior.Height = drawInterior.Width * this.aspectRatioMaintain;
                    }
                    else
                    {
                        drawInterior.Width = drawInterior.Height / this.aspectRatioMaintain;
                    }
                }
            }
        }


        /// <summary>
        /// The label is first centred in the area, with the area's Y being its bottom edge, then
        /// moved sideways and up or down so it does not cover a result marker.
        /// </summary>
        private RectangleF GetLAreaLabel(Graphics grfx, RectangleF area, string label,
            RectangleF?[] markers, Font font)
        {
            // Centers the text in the area, then adjusts it to take into account
            // the result markers, so that it does not overlap them.

            SizeF textSize = grfx.MeasureString(label, font);

            float top = area.Y -(area.Height - (area.Height - textSize.Height) / 2);
            float left = area.X + (area.Width - textSize.Width) / 2;


            RectangleF rectText = new RectangleF(new PointF(left, top), textSize);

            float newLeft = ResolveLeftPosition(area, markers, rectText);
            rectText.X = newLeft;
            float newTop = ResolveTopPosition(area, markers, rectText);
            rectText.Y = newTop;

            return rectText;
        }

        /// <summary>
        /// The left is moved first, clamped inside the area, away from any marker it overlaps; the
        /// top is changed only when that move took place.
        /// </summary>
        private float ResolveTopPosition(RectangleF area, RectangleF?[] markers, RectangleF rectText)
        {
            float originalTop = rectText.Top;
            float originalLeft = rectText.Left;
            for (int i = 0; i < markers.Length; i++)
            {
                if (markers[i] != null)
                {
                    RectangleF resMark = markers[i].Value;
                    // A marker overlaps when its right edge is past the label's left and its left
                    // is no further than the label's right.
                    if (resMark.Left + resMark.Width > originalLeft && resMark.Left <= originalLeft + rectText.Width)
                    {
                        // A marker in the left half of the label pushes the label to its right
                        // with a gap of 2; otherwise the label moves to the marker's left.
                        if (resMark.Left + resMark.Width < originalLeft + rectText.Width/2)
                        {
                            originalLeft = Math.Min(resMark.Left + resMark.Width + 2, 
                                area.X + area.Width - rectText.Width);
                        }
                        else
                        {
                            originalLeft = Math.Max(resMark.Left - rectText.Width - 2, area.Left);
                        }
                    }
                }
            }

            if (originalLeft != rectText.Left)
            {

                for (int i = 0; i < markers.Length; i++)
                {
                    if (markers[i] != null)
                    {
                        RectangleF resMark = markers[i].Value;
                        if (resMark.Top + resMark.Height > originalTop && resMark.Top <= originalTop + rectText.Height)
                        {
                            if (resMark.Top + resMark.Height < originalTop + rectText.Height/2)
                            {
                                originalTop = Math.Min(resMark.Top + resMark.Height + 2, area.Y - rectText.Height);
                            }
                            else
                            {
                                originalTop = Math.Max(resMark.Top - rectText.Height - 2, area.Y - area.Height);
                            }
                        }
                    }
                }
            }

            return originalTop; // aka, Y
        }

        /// <summary>
        /// This mirrors ResolveTopPosition with the axes swapped: the top moves first, and the left
        /// changes only when the top did.
        /// </summary>
        private float ResolveLeftPosition(RectangleF area, RectangleF?[] markers, RectangleF rectText)
        {
            float originalLeft = rectText.Left;
            float originalTop = rectText.Top;
            for(int i = 0; i < markers.Length; i++)
            {
                if(markers[i] != null)
                {
                    RectangleF resMark = markers[i].Value;
                    if(resMark.Top + resMark.Height > originalTop && resMark.Top <= originalTop + rectText.Height)
                    {
                        // The clamps keep the label between the area's upper edge, at Y minus
                        // height, and its bottom edge.
                        if (resMark.Top + resMark.Height < originalTop + rectText.Height / 2)
                        {
                            originalTop = Math.Min(resMark.Top + resMark.Height + 2, area.Y - rectText.Height);
                        }
                        else
                        {
                            originalTop = Math.Max(resMark.Top - rectText.Height - 2, area.Y - area.Height);
                        }
                    }
                }
            }

            if(originalTop != rectText.Top)
            {

                for (int i = 0; i < markers.Length; i++)
                {
                    if (markers[i] != null)
                    {
                        RectangleF resMark = markers[i].Value;
                        if (resMark.Left + resMark.Width > originalLeft && resMark.Left <= originalLeft + rectText.Width)
                        {
                            if (resMark.Left + resMark.Width < originalLeft + rectText.Width / 2)
                            {
                                originalLeft = Math.Min(resMark.Left + resMark.Width + 2, area.X + area.Width - rectText.Width);
                            }
                            else
                            {
                                originalLeft = Math.Max(resMark.Left - rectText.Width - 2, area.Left);
                            }
                        }
                    }
                }
            }

            return originalLeft;
        }

        /// <summary>
        /// A NaN amplitude or velocity means no result for that side, and no marker is returned.
        /// </summary>
        private RectangleF? GetResultMarker (float amp, float cv)
        {
            
            if (float.IsNaN(amp) || float.IsNaN(cv) )
            {
                // No result available, so no marker is drawn.
                return null;
            }

            // The marker is a square 0.6 of the font size, centred on the plotted point.
            SizeF size = new SizeF(base.Font.Size * 0.6f, base.Font.Size * 0.6f);

            // transform amp, cv to plot figures - amp is y, cv is x
            PointF resCoords = this.AxisY1.TransformSampleValue(amp);
            PointF resCoordsCV = this.AxisX2.TransformSampleValue(cv);

            float top = resCoords.Y -  size.Height/2;
            float left = resCoordsCV.X - size.Width/2;

            return new RectangleF(new PointF(left, top), size);

        }

        private void DrawResultPoint(Graphics grfx, RectangleF rectMarker)
        {
            Pen pen = new Pen(new SolidBrush(Color.FromArgb(84, 92, 98))); // #545c62
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(84, 92, 98))) // #545c62
            {
                using (pen)
                {
                    grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    grfx.FillEllipse(brush, rectMarker);
                    grfx.DrawEllipse(pen, rectMarker);
                }
            }
        }

        private void DrawOpaqueString(Graphics grfx, string text, RectangleF rect,
            Color bkgColor, Font font, Brush fontBrush, StringFormat strFormat)
        {
            SolidBrush bkgBrush = new SolidBrush(bkgColor);
            grfx.FillRectangle(bkgBrush, rect);

            grfx.DrawString(text, font, fontBrush, rect, strFormat);
            bkgBrush.Dispose();
        }
        #endregion

        private void FillArea (Graphics grfx, RectangleF fillRect, Color color)
        {
            // Created to reduce duplicate code
            SolidBrush brush = new SolidBrush(color);
            FillArea(grfx, fillRect, brush);
            brush.Dispose();
        }


        /// <summary>
        /// Rectangles here keep Y at their bottom edge, so Y is moved up by the height before
        /// filling.
        /// </summary>
        private void FillArea(Graphics grfx, RectangleF fillRect, Brush brush)
        {
            // The rectangle's Y is its bottom edge, so shift it up by its height
            fillRect.Y -= fillRect.Height;
            grfx.FillRectangle(brush, fillRect);
        }

        private RectangleF GetPlotRectangle(Graphics grfx, RectangleF drawRect,
            out float leftAxisWidth, out float rightAxisWidth,
            out float bottomAxisHeight, out float topAxisHeight)
        {
            // The plots rect starts with the same X co-ordinate as the draw rect,
            // its Y is the bottom edge of the draw rect.
            RectangleF plotsRect = new RectangleF(drawRect.X, drawRect.Y + drawRect.Height,
                drawRect.Width, drawRect.Height);


            // Get the height of the horiztonal axes
            bottomAxisHeight = (AxisX1 != null) ? Math.Max(AxisX1.GetHeight(grfx), 4) : 4;
            topAxisHeight = (AxisX2 != null) ? Math.Max(AxisX2.GetHeight(grfx), 4) : 4;

            // Get the width of the vertical axes
            leftAxisWidth = (AxisY1 != null) ? Math.Max(AxisY1.GetWidth(grfx), 6) : 6;
            rightAxisWidth = (AxisY2 != null) ? Math.Max(AxisY2.GetWidth(grfx), 6) : 6;

            plotsRect.X += leftAxisWidth;
            plotsRect.Y -= topAxisHeight;

            plotsRect.Width -= (leftAxisWidth + rightAxisWidth);

            plotsRect.Height -= (bottomAxisHeight + topAxisHeight);

            // Return the area that our plot can use to draw staffs
            return plotsRect;
        }

        /// <summary>
        /// Draws the axis for the chart with the given information.
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="drawRect"></param>
        protected override void DrawAxes(Graphics grfx, RectangleF drawRect)
        {
            SizeF[] axesSize = new SizeF[4];
            PointF[] axesPositions = new PointF[4];

            // Determine size of different axies.
            SizeF textSize = grfx.MeasureString("W", this.Font);

            RectangleF[] rect = new RectangleF[4];

            if (this.plotsCollection != null)
            {
                this.plotsCollection.SetMinMax();
            }

            rect[(int)AxisIndex.Top] = (axisCollection.TopAxis != null) ?
                axisCollection.TopAxis.DrawSize(grfx, drawRect) :
                new RectangleF(drawRect.Location, new SizeF(drawRect.Width, textSize.Height));

            rect[(int)AxisIndex.Left] = (axisCollection.LeftAxis != null) ?
                axisCollection.LeftAxis.DrawSize(grfx, rect[(int)AxisIndex.Top]) :
                new RectangleF(rect[(int)AxisIndex.Top].Location, new SizeF(textSize.Width, rect[(int)AxisIndex.Top].Height));

            // sets it for all derived from it, but use for left side drawing.
            this.PlotsRect = rect[(int)AxisIndex.Left];

            rect[(int)AxisIndex.Bottom] = (axisCollection.BottomAxis != null) ?
                axisCollection.BottomAxis.DrawSize(grfx, rect[(int)AxisIndex.Left]) :
                new RectangleF(rect[(int)AxisIndex.Left].Location, new SizeF(rect[(int)AxisIndex.Left].Width, textSize.Height));

            rect[(int)AxisIndex.Right] = (axisCollection.RightAxis != null) ?
                axisCollection.RightAxis.DrawSize(grfx, rect[(int)AxisIndex.Bottom]) :
                new RectangleF(rect[(int)AxisIndex.Bottom].Location, new SizeF(textSize.Width, rect[(int)AxisIndex.Bottom].Height));

            // For each drawRect, rect[i] calc how many blocks wide he box need
            // to be. Take width - our drawn left width. but with the right side it is the reverse.
            // because the left axis was drawn at the left and the left, we need to shift using the width to the right
            // and not move the left point while increasing the width.
            float width = drawRect.Width - (rect[(int)AxisIndex.Left].X - drawRect.X) + (drawRect.Width - rect[(int)AxisIndex.Right].Width);

            // Now for the vertical heights, y axis minus y is how much we draw the left and right width by. the rect[i] for left and right
            // but vertical is reversed for top and bottom, we push x to the right based on the y axis heights but we push up from the bottom
            // So we need to subtract rather than add to get the correct height to draw the height of the box.
            float height = drawRect.Height - (rect[(int)AxisIndex.Top].Y - drawRect.Y) - (drawRect.Height - rect[(int)AxisIndex.Bottom].Height);

            // now update plotsRect to reflect the X, Y, point - which stays the same
            // but the width and height of the drawn boxes.
            this.PlotsRect = new RectangleF(rect[(int)AxisIndex.Left].X, rect[(int)AxisIndex.Top].Y, width, height);

            DrawTickAxis();

            // ---- Draw many of the items and background below --- 
            Color c = this.backgroundColor;

            // Draw shaded back ground of plot area.
            SolidBrush brush = new SolidBrush(BkgPlotArea);
            grfx.FillRectangle(brush, this.PlotsRect);
            brush.Dispose();


            // Draw chart title
            if (!string.IsNullOrEmpty(label))
            {
                Font titleFont = null;
                Brush titleBrush = null;

                if (base.Axes.LeftAxis != null)
                {
                    titleFont = base.Axes.LeftAxis.MajorTickFont;
                    titleBrush = base.Axes.LeftAxis.Brush;
                }
                else
                {
                    titleFont = base.Axes.RightAxis.MajorTickFont;
                    titleBrush = base.Axes.RightAxis.Brush;
                }

                if (titleFont == null || titleBrush == null)
                {
                    if (base.Axes.BottomAxis != null)
                    {
                        titleFont = base.Axes.BottomAxis.MajorTickFont;
                        titleBrush = base.Axes.BottomAxis.Brush;
                    }
                    else
                    {
                        titleFont = base.Axes.TopAxis.MajorTickFont;
                        titleBrush = base.Axes.TopAxis.Brush;
                    }
                }

                SizeF titleTextSize = grfx.MeasureString(label, titleFont);
                PointF titleLoc = new PointF(this.PlotsRect.X +
                    (this.PlotsRect.Width / 2 - titleTextSize.Width / 2),
                    this.PlotsRect.Y - titleTextSize.Height);

                grfx.DrawString(label, titleFont, titleBrush, titleLoc);
            }

            // Draw grid lines
            if (this.hasGridLines)
            {
                this.DrawChartGrid(grfx);
            }


            // ----
            // #Draw tick labels below
            if (axisCollection.TopAxis != null)
            {
                base.Axes.TopAxis.Draw(grfx, new RectangleF(PlotsRect.X, PlotsRect.Y,
                    PlotsRect.Width, axisCollection.TopAxis.DrawRect.Height));
            }

            if (axisCollection.LeftAxis != null)
            {
                axisCollection.LeftAxis.Draw(grfx, new RectangleF(PlotsRect.X, PlotsRect.Y,
                        axisCollection.LeftAxis.DrawRect.Width, PlotsRect.Height));
            }

            if (axisCollection.BottomAxis != null)
            {
                axisCollection.BottomAxis.Draw(grfx, new RectangleF(PlotsRect.X, PlotsRect.Y + PlotsRect.Height,
                        PlotsRect.Width, axisCollection.BottomAxis.DrawRect.Height));
            }

            if (axisCollection.RightAxis != null)
            {
                axisCollection.RightAxis.Draw(grfx, new RectangleF(PlotsRect.X + PlotsRect.Width, PlotsRect.Y,
                        axisCollection.RightAxis.DrawRect.Width, PlotsRect.Height));
            }
        }


        private void DrawTickAxis()
        {
            // Draw the tickmark axes
            if (AxisX1 != null)
            {
                AxisX1.DrawTickSize(PlotsRect);
            }

            if (AxisX2 != null)
            {
                AxisX2.DrawTickSize(PlotsRect);
            }

            if (AxisY1 != null)
            {
                AxisY1.DrawTickSize(PlotsRect);
            }

            if (AxisY2 != null)
            {
                AxisY2.DrawTickSize(PlotsRect);
            }

        }

        private void DrawChartGrid(Graphics grfx)
        {
            int xs = 0;
            // Find out how many intervals there are in our chart
            if (AxisX1 != null)
            {
                xs = AxisX1.MajorTickLabels.Length - 1;
            }

            if (AxisX2 != null)
            {
                xs = Math.Max(xs, AxisX2.MajorTickLabels.Length - 1);
            }

            int ys = 0;
            if (AxisY1 != null)
            {
                ys = AxisY1.MajorTickLabels.Length - 1;
            }

            if (AxisY2 != null)
            {
                ys = Math.Max(ys, AxisY2.MajorTickLabels.Length - 1);
            }

            // Draw plot intervals based on the labels in the axis
            if (ys > 0)
            {
                // An axis with n labels has n minus 1 gaps, so n lines are drawn from edge to
                // edge.
                float plotYInt = this.PlotsRect.Height / ys;

                PointF leftPoint = new PointF(this.PlotsRect.X,
                    this.PlotsRect.Y);
                PointF rightPoint = new PointF(this.PlotsRect.X + this.PlotsRect.Width,
                    leftPoint.Y);

                for (int i = 0; i <= ys; i++)
                {
                    grfx.DrawLine(Pens.LightGray, leftPoint, rightPoint);
                    leftPoint.Y += plotYInt;
                    rightPoint.Y += plotYInt;
                }
            }

            if (xs > 0)
            {
                float plotXInt = this.PlotsRect.Width / xs;

                PointF topPoint = new PointF(
                    this.PlotsRect.X, this.PlotsRect.Y);
                PointF bottomPoint = new PointF(topPoint.X,
                    this.PlotsRect.Y + this.PlotsRect.Height);

                for (int i = 0; i <= xs; i++)
                {
                    grfx.DrawLine(Pens.LightGray, topPoint, bottomPoint);
                    topPoint.X += plotXInt;
                    bottomPoint.X += plotXInt;
                }
            }
        }
        #endregion
    }
}
