/*
 * Lays out and paints one axis of a chart whose ticks come from a fixed list of text labels, and
 * maps sample values onto that axis. A caller measures first (DrawSize, or GetWidth/GetHeight,
 * which run PrepareDecor), then fills TmLoc with GetTickMarkLocations or DrawTickSize, then calls
 * Draw, which hands off to one of four side-specific painters. TransformSampleValue reads the same
 * TmLoc and labels to place data points, treating vertical axes as base-2 logarithmic and
 * horizontal ones as linear. When NormalLimt is set, labels that come before that limit are
 * painted dark red on the top and right axes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

using Renrerio.ClassLibrary.DrawingChart;

namespace Renrerio.ClassLibrary.SLReportLib {
    public class DpnCheckInterpretAxis : AxisChart {
        /// <summary>
        /// Tick positions, one per label or two when there are none. Written by
        /// GetTickMarkLocations or DrawTickSize and read by TransformSampleValue and the painters,
        /// which skip ticks and labels while it is null.
        /// </summary>
        internal PointF[] TmLoc;
        /// <summary>
        /// Label value at which top and right axes switch label colour. NaN, the default, turns the
        /// colouring off in Draw.
        /// </summary>
        public float NormalLimt { get; set; } = float.NaN;
        /// <summary>
        /// Created in Draw only when NormalLimt is set, and disposed at the end of that call.
        /// </summary>
        SolidBrush redBrush;

        /// <summary>
        /// Overload for an axis with no explicit labels. A positive nbrMajorTicks then gets that
        /// many blank labels.
        /// </summary>
        internal DpnCheckInterpretAxis(string axisTitle, AxisOrientations orient, bool isXaxis,
            int nbrMajorTicks, int nbrMinorTicks
            ) : 
            this(axisTitle,
                orient,
                isXaxis,
                nbrMajorTicks,
                nbrMinorTicks,
                null
            ) {  }

        /// <summary>
        /// Explicit tickLabels win over nbrMajorTicks: their count becomes the major tick count,
        /// and they are copied, so later changes to the caller's array do not reach the axis.
        /// </summary>
        internal DpnCheckInterpretAxis(string axisTitle, AxisOrientations orient, bool isXaxis, 
            int nbrMajorTicks, int nbrMinorTicks, string[] tickLabels) 
            :base( axisTitle, orient, isXaxis, nbrMajorTicks, nbrMinorTicks, tickLabels) {

            minimumProp = minValue = maximumProp = maxValue = 0.0f;
            AxisOrientation = orient;
            this.isX_axis = isXaxis;
            titleAlignementText = StringAlignment.Center;
            titleRotate = false;
            titlesStyle = TitleStyle.Normal;
            // Negative counts clamp to zero.
            this.nbrMajorTicks = nbrMajorTicks <= 0 ? 0 : nbrMajorTicks;
            if (tickLabels != null) {
                this.nbrMajorTicks = tickLabels.Length;
                this.eachMajorTickLabels = new string[tickLabels.Length];
                tickLabels.CopyTo(this.eachMajorTickLabels, 0);
                // TickLabels is only sized here. Its entries are filled from the labels while
                // measuring in DrawSize or PrepareDecor.
                this.TickLabels = new string[this.eachMajorTickLabels.Length];
            } else if (this.nbrMajorTicks > 0) {
                this.eachMajorTickLabels = new string[this.nbrMajorTicks];
                for (int i = 0; i < this.eachMajorTickLabels.Length; i++)
                    this.eachMajorTickLabels[i] = string.Empty;
                this.TickLabels = new string[this.eachMajorTickLabels.Length];
            } else {
                // With no labels and no ticks the label array stays null, and the tick placement
                // methods then fall back to two ticks.
                this.nbrMajorTicks = 0;
                this.eachMajorTickLabels = null;
            }
            // Copied as given. The painters divide the major gap by this count and draw count − 1
            // minor ticks per interval, so 0 or 1 yields no minor ticks.
            this.nbrMinorTicks = nbrMinorTicks == 0 ? 0 : nbrMinorTicks;
            parentObj = null;
            OriginPoint = new PointF(0.0f, 0.0f);
            EndPoint = new PointF(0.0f, 0.0f);
            foregroundColor = Color.Black;
            useDefaultForeColor = true;
            this.axisTitle = DrawTitle = axisTitle;
            unitsScales = string.Empty;
            defaultTitleFont = null;
            defaultTitleBrush = null;
            defaultMajorTickFont = defaultTitleFont = null;
            defaultBrush = null;
            defaultPen = null;

            // An axis without major ticks reserves no tick length.
            majorTickLength = this.nbrMajorTicks > 0 ? 5.0f : 0.0f;
            TitleSize = new SizeF(0f, 0f);
            tickLabelSize = new SizeF(0f, 0f);
            autoScaleAxis = false;
            tickMarkLabelFormat = "##0"; // default, but can be set by client
            titleRotate = false;
        }

        /// <summary>
        /// Reads the base Style, not the titleRotate field. DrawLeftAxis and PrepareDecor use this
        /// property, while DrawRightAxis tests titleRotate, and DrawSize tests both.
        /// </summary>
        public bool TitleRotate { get { return this.Style == TitleStyle.Rotated; } }

        /// <summary>
        /// The getter and setter share the live array with no copy. After setting, TickLabels is
        /// rebuilt on the next DrawSize or PrepareDecor call, and the new array's length must match
        /// TmLoc before drawing.
        /// </summary>
        public string[] MajorTickLabels { 
            get { return eachMajorTickLabels; } 
            set { eachMajorTickLabels = value;  }
        }
        /// <summary>
        /// Measures the title and labels without touching layout rectangles; GetWidth and GetHeight
        /// rely on it. Both sizes are zeroed first, so values from an earlier call or font never
        /// survive. A rotated title has its width and height swapped, so the size reflects the
        /// space it covers on screen.
        /// </summary>
        private void PrepareDecor(Graphics grfx) {
            SizeF sc = TitleSize;
            sc.Width = tickLabelSize.Width = 0.0f;
            sc.Height = tickLabelSize.Height = 0.0f;
            TitleSize = sc;

            grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            if (!string.IsNullOrEmpty(DrawTitle)) {
                // Get the size of the axis label
                TitleSize = grfx.MeasureString(DrawTitle, TitleFont);
                if (this.TitleRotate) {
                    float width = TitleSize.Width;
                    sc.Width = TitleSize.Height;
                    sc.Height = width;
                    TitleSize = sc;
                }
                // axisLabelSize keeps its previous value when the title is empty.
                axisLabelSize = TitleSize;
            }
            // Next do the tick mark labels
            if (eachMajorTickLabels != null && eachMajorTickLabels.Length > 0) {
                this.TickLabels = new string[eachMajorTickLabels.Length];
                for (int i = 0; i < eachMajorTickLabels.Length; i++) {
                    // Get the size of each major tick mark label
                    if (!string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                        this.TickLabels[i] = eachMajorTickLabels[i];
                        SizeF sizetl = grfx.MeasureString(this.TickLabels[i], MajorTickFont);
                        // tickLabelSize becomes the largest width and largest height over all
                        // labels, possibly taken from different labels, so every label box shares
                        // one size.
                        tickLabelSize.Width = Math.Max(tickLabelSize.Width, sizetl.Width);
                        tickLabelSize.Height = Math.Max(tickLabelSize.Height, sizetl.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Reserves the axis strip inside drawRect and returns the area left for the plot. The
        /// "&amp;" in the title is replaced by units: "Gain (&amp;)" with unitsScales "dB" becomes
        /// "Gain (dB)". With UnitPerDiv and unitsPerDivision 5 it becomes "Gain (5 dB)", except on
        /// a bottom axis, where DrawTitle is left unchanged.
        /// </summary>
        public override RectangleF DrawSize(Graphics grfx, RectangleF drawRect) {
            DrawRect = drawRect;
            RectangleF newRect = drawRect;
            // Zeroing tickLabelSize matters because the loop below only grows it with Math.Max.
            titleSizeText.Width = tickLabelSize.Width = 0.0f;
            titleSizeText.Height = tickLabelSize.Height = 0.0f;

            if (titlesStyle == TitleStyle.UnitPerDiv) {
                if (AxisOrientation != AxisOrientations.Bottom) {
                    DrawTitle = axisTitle.Replace("&", unitsPerDivision.ToString() + " " + unitsScales);
                }
            } else {
                DrawTitle = axisTitle.Replace("&", unitsScales);
            }
            // Get the size of the axis label
            if (!string.IsNullOrEmpty(DrawTitle)) {
                TitleSize = grfx.MeasureString(DrawTitle, TitleFont);
            }
            float majorTickSpace = 0.0f;
            // The labels array is null when the axis was built without labels and with no major
            // ticks.
            if (eachMajorTickLabels != null && eachMajorTickLabels.Length != 0) {
                // Need to draw the custom tick labels
                this.TickLabels = new string[eachMajorTickLabels.Length];
                for (int i = 0; i < eachMajorTickLabels.Length; i++) {
                    // Get the size of each major tick mark label
                    if (!string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                        this.TickLabels[i] = eachMajorTickLabels[i];
                        // Tick length counts toward the strip only when at least one label is
                        // non-empty.
                        majorTickSpace = majorTickLength;
                        SizeF sizetl = grfx.MeasureString(this.TickLabels[i], MajorTickFont);
                        tickLabelSize.Width = Math.Max(tickLabelSize.Width, sizetl.Width);
                        tickLabelSize.Height = Math.Max(tickLabelSize.Height, sizetl.Height);
                    }
                }
            }
            //
            if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom) {
                // Horizontal strip height = title height + tallest label + tick length.
                drawRectangle.Height = TitleSize.Height + tickLabelSize.Height + majorTickSpace;
                // For Top the returned rectangle moves down by DrawRect.Height but keeps its
                // height. For Bottom the strip is set flush with the lower edge and the returned
                // height shrinks by DrawRect.Height.
                if (AxisOrientation == AxisOrientations.Top) {
                    newRect.Y = DrawRect.Top + DrawRect.Height;
                } else {
                    drawRectangle.Y = drawRect.Y + drawRect.Height - DrawRect.Height;
                    newRect.Height = newRect.Height - DrawRect.Height;
                }
            } else if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right) {
                // Vertical strip width: a rotated title adds its text height, a non-rotated
                // UnitPerDiv title adds nothing, and any other title adds its text width.
                float width = 0.0f;
                if (titleRotate || titlesStyle == TitleStyle.Rotated) {
                    width = TitleSize.Height;
                } else if (titlesStyle != TitleStyle.UnitPerDiv) {
                    width = TitleSize.Width;
                }
                drawRectangle.Width = width + tickLabelSize.Width + majorTickSpace;
                // Only the Left case moves newRect.X. The returned width is not reduced on either
                // side.
                if (AxisOrientation == AxisOrientations.Left) {
                    newRect.X = DrawRect.X + DrawRect.Width;
                } else {
                    drawRectangle.X = drawRect.X + drawRect.Width - DrawRect.Width;
                }
            }
            return newRect;
        }

        /// <summary>
        /// Places one tick per label, or two if there are none, starting from plotRect's Location.
        /// Horizontal ticks are spaced Width/(n−1) apart, so a width of 400 with 5 labels puts them
        /// 100 apart. Vertical ticks climb from plotRect.Y with a half step first. nbrGaps =
        /// 2(n−2)+1, so n = 5 gives 7 gaps g = Height/7 and ticks at Y, Y−g, Y−3g, Y−5g, and Y−7g =
        /// Y−Height.
        /// </summary>
        internal PointF[] GetTickMarkLocations(RectangleF plotRect) {
            int nbrTicks = eachMajorTickLabels != null && eachMajorTickLabels.Length > 0 ?
                eachMajorTickLabels.Length : 2;
            TmLoc = new PointF[nbrTicks];
            PointF ptLoc = new PointF(plotRect.X, plotRect.Y);
            if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom) {
                // A bottom axis nudges its ticks 5 units down.
                if (AxisOrientation == AxisOrientations.Bottom)
                    ptLoc.Y += 5.0f;
                MajorTickGap = new SizeF(plotRect.Width / (nbrTicks -1), majorTickLength);
                for (int i = 0; i < nbrTicks; i++) {
                    TmLoc[i] = ptLoc;
                    ptLoc.X += MajorTickGap.Width;
                }
            } else if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right) {
                // A left axis nudges its ticks 5 units left.
                if (AxisOrientation == AxisOrientations.Left)
                    ptLoc.X -= 5.0f;
                int nbrGaps = (nbrTicks-2) * 2 + 1;
                float gap = plotRect.Height / nbrGaps;
                // MajorTickGap.Height holds the full step of two gaps, although the first interval
                // above the bottom tick is only one gap.
                MajorTickGap = new SizeF(majorTickLength, gap * 2);
                for (int i = 0; i < nbrTicks; i++) {
                    TmLoc[i] = ptLoc;
                    if (i == 0)
                        ptLoc.Y -= gap;
                    else
                        ptLoc.Y -= (gap * 2);

                }
            }
            return TmLoc;

        }

        /// <summary>
        /// Unlike GetTickMarkLocations, this spaces ticks evenly from the plot edge and runs bottom
        /// to top on vertical axes; with no labels it falls back to two ticks.
        /// </summary>
        internal void DrawTickSize(RectangleF plotRect) {
            int nbrTicks = eachMajorTickLabels != null && eachMajorTickLabels.Length != 0 ? eachMajorTickLabels.Length : 2;
            if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom) {
                float y;
                // Bottom-axis ticks sit on the plot's lower edge; top-axis ticks sit on its upper
                // edge.
                if (AxisOrientation == AxisOrientations.Bottom)
                    y = plotRect.Y + plotRect.Height;
                else
                    y = plotRect.Y;
                MajorTickGap = new SizeF(plotRect.Width / (nbrTicks - 1), majorTickLength);
                TmLoc = new PointF[nbrTicks];
                PointF ptLoc = new PointF(plotRect.X, y);
                for (int i = 0; i < nbrTicks; i++) {
                    TmLoc[i] = ptLoc;
                    ptLoc.X += MajorTickGap.Width;
                }
            } else if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right) {
                // x floats depending on side (left/right) of axis
                float x;
                if (AxisOrientation == AxisOrientations.Right)
                    x = plotRect.X + plotRect.Width;
                else
                    x = plotRect.X;
                // Spacing here is Height/(n−1), so 300 high with 4 labels gives ticks 100 apart,
                // running upward from the plot bottom.
                MajorTickGap = new SizeF(majorTickLength, plotRect.Height / (nbrTicks -1));
                TmLoc = new PointF[nbrTicks];
                // start at the latest tick mark at (x, plot bottom) 
                PointF ptLoc = new PointF(x, plotRect.Y + plotRect.Height);
                for (int i = 0; i < nbrTicks; i++) {
                    TmLoc[i] = ptLoc;
                    ptLoc.Y -= MajorTickGap.Height;
                }
            }
        }

        /// <summary>
        /// Finds the first label value ≥ sample and interpolates linearly between that tick and the
        /// one before it. Returns (0,0) unless labels and TmLoc both exist with equal length.
        /// Samples at or below the first label map to the first tick, and samples above the last
        /// label map to the last tick.
        /// </summary>
        public PointF TransformSampleValue(float sample) {
            PointF tickLocs = new PointF();
            if (eachMajorTickLabels != null && TmLoc != null && eachMajorTickLabels.Length == TmLoc.Length) {
                bool useLog;
                if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right) {
                    // Vertical axes compare in log2. The first label's text is never parsed and
                    // counts as −1 (log2 of 0.5), so labels x,1,2,4 give −1,0,1,2. A sample of 3
                    // (log2 ≈ 1.585) lands 58.5 % of the way from tick 2 to tick 3. A zero sample
                    // becomes −∞ and maps to the first tick; a negative one becomes NaN, fails
                    // every comparison, and maps to the last tick.
                    sample = (float)Math.Log(sample, 2.0);
                    useLog = true;
                } else
                    useLog = false;
                float[] majorList = new float[eachMajorTickLabels.Length];
                for (int ix = 0; ix < majorList.Length; ix++) {
                    // float.Parse uses the current culture, so each parsed label must be numeric
                    // text in that format.
                    if (!useLog)
                        majorList[ix] = float.Parse(eachMajorTickLabels[ix]);
                    else if (ix == 0)
                        majorList[0] = -1f;
                    else
                        majorList[ix] = (float)Math.Log(float.Parse(this.eachMajorTickLabels[ix]), 2.0);

                }
                bool gotindx = false;
                for (int ix = 0; ix < majorList.Length; ix++) {
                    if (sample <= majorList[ix]) {
                        gotindx = true;
                        if (ix == 0)
                            return TmLoc[0];
                        // Horizontal example: labels 0,10,20 at X 100,150,200, sample 15. The loop
                        // stops at ix 2, per = 0.5, X = 150 + 50·0.5 = 175, and Y comes from that
                        // tick.
                        float majgap = majorList[ix] - majorList[ix - 1];
                        float per = (sample - majorList[ix - 1]) / majgap;
                        if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom) {
                            tickLocs.Y = this.TmLoc[ix].Y;
                            tickLocs.X = TmLoc[ix - 1].X + (TmLoc[ix].X - TmLoc[ix - 1].X) * per;
                            break;
                        }
                        tickLocs.X = this.TmLoc[ix].X;
                        // Tick Y values decrease up the axis, so Y moves from the lower tick
                        // toward the upper one.
                        tickLocs.Y = TmLoc[ix - 1].Y - (TmLoc[ix - 1].Y - TmLoc[ix].Y) * per;
                        break;
                    }
                }
                if (!gotindx)
                    tickLocs = TmLoc[TmLoc.Length - 1];
            }
            return tickLocs;
        }

        /*
         * 
         *  Drawing
         */ 
        public override void Draw(Graphics grfx, RectangleF drawRect) {

            // TmLoc must already be set by GetTickMarkLocations or DrawTickSize; otherwise the
            // painters draw only the axis line and title.
            DrawRect = drawRect;
            // formatString is created once and reused. Each painter sets its alignment before
            // drawing.
            if (formatString == null)
                formatString = new StringFormat();

            // Ends as the index of the first label above NormalLimt, or one less when NormalLimt
            // equals the previous label. Painters colour labels below that index red. With labels
            // 0,10,20: a limit of 15 gives 2 (0 and 10 red), 10 gives 1 (only 0 red), 25 leaves −1
            // (nothing red). Every label must parse as a number here.
            int idxNormalLimit = -1;
            if (eachMajorTickLabels != null && !float.IsNaN(this.NormalLimt)) {
                redBrush = new SolidBrush(Color.DarkRed);
                float[] majorList = new float[eachMajorTickLabels.Length];
                for (int ix = 0; ix < majorList.Length; ix++) {
                    majorList[ix] = float.Parse(this.eachMajorTickLabels[ix]);
                    if (majorList[ix] > NormalLimt) {
                        if (ix == 0 || NormalLimt > majorList[ix -1]) {
                            idxNormalLimit = ix;
                            break;
                        } else
                            idxNormalLimit = ix -1;
                        break;
                    }
                }
            }

            // Only Top and Right receive the index, so Left and Bottom labels always use the
            // normal brush.
            if (AxisOrientation == AxisOrientations.Top)
                DrawTopAxis(grfx, drawRect, idxNormalLimit);
            else if (AxisOrientation == AxisOrientations.Left)
                DrawLeftAxis(grfx, drawRect);
            else if (AxisOrientation == AxisOrientations.Bottom)
                DrawBottomAxis(grfx, drawRect);
            else if (AxisOrientation == AxisOrientations.Right)
                DrawRightAxis(grfx, drawRect, idxNormalLimit);
            if (redBrush != null)
                redBrush.Dispose();
        }

        /// <summary>
        /// drawRect.Y is treated as the bottom, so the line runs from the right edge at Y up to Y −
        /// Height. Ticks point left by MajorTickGap.Width. Labels are right-aligned in a
        /// tickLabelSize box just left of the ticks and centred on each tick's Y. Label arrays are
        /// indexed by TmLoc and TickLabels positions, so their lengths must agree.
        /// </summary>
        private void DrawLeftAxis(Graphics grfx, RectangleF drawRect) {
            OriginPoint = new PointF(drawRect.X + drawRect.Width, drawRect.Y);
            EndPoint = new PointF(OriginPoint.X, drawRect.Y - drawRect.Height);
            grfx.DrawLine(Pen, OriginPoint, EndPoint);

            PointF mtloc;
            RectangleF rectTitle;
            if (TmLoc != null) {
                if (eachMajorTickLabels != null) {
                    // draw ticks
                    for (int i = 0; i < TmLoc.Length; i++) {
                        // Blank labels get no tick.
                        if (!string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                            mtloc = TmLoc[i];
                            grfx.DrawLine(Pen, mtloc.X, mtloc.Y, mtloc.X - MajorTickGap.Width, mtloc.Y);
                        }
                    }
                }
                mtloc = TmLoc[0];
                mtloc.X -= (MajorTickGap.Width + tickLabelSize.Width);
                formatString.Alignment = StringAlignment.Far;
                formatString.LineAlignment = StringAlignment.Center;
                for (int i = 0; i < TickLabels.Length; i++) {
                    if (!string.IsNullOrEmpty(TickLabels[i])) {
                        mtloc.Y = TmLoc[i].Y - tickLabelSize.Height / 2f;
                        RectangleF rectTL = new RectangleF(mtloc, tickLabelSize);
                        Brush br = Brush;
                        grfx.DrawString(TickLabels[i], MajorTickFont, br, rectTL, formatString);
                    }
                }
                // Both branches put the title box at the top-left of the area.
                rectTitle = new RectangleF(DrawRect.X, DrawRect.Y - DrawRect.Height, TitleSize.Width, TitleSize.Height);
            } else  {
                rectTitle = new RectangleF(DrawRect.X, DrawRect.Y - DrawRect.Height, TitleSize.Width, TitleSize.Height);
            }
            if (!string.IsNullOrEmpty(DrawTitle)) {
                // UnitPerDiv titles are re-measured and drawn left-aligned in that top-left box.
                // Other titles are centred across the full axis height, rotated or not.
                if (titlesStyle == TitleStyle.UnitPerDiv) {
                    TitleSize = grfx.MeasureString(DrawTitle, TitleFont);
                    formatString.Alignment = StringAlignment.Near;
                    grfx.DrawString(DrawTitle, TitleFont, TitleBrush, rectTitle, formatString);
                } else {
                    formatString.Alignment = StringAlignment.Center;
                    if (TitleRotate)
                        formatString.LineAlignment = StringAlignment.Far;
                    else
                        formatString.LineAlignment = StringAlignment.Center;
                    var newRect = new RectangleF(DrawRect.X, DrawRect.Y - DrawRect.Height, TitleSize.Width, DrawRect.Height);
                    if (TitleRotate) {
                        DrawLeftRotatedTextLeft(grfx, newRect);
                    } else {
                        grfx.DrawString(DrawTitle, TitleFont, TitleBrush, newRect, formatString);
                    }
                }
            }

        }

        /// <summary>
        /// Draws the title reading bottom to top. The origin moves to DrawRect's X,Y (the axis
        /// bottom), and the −90° rotation turns the swapped-size box so its width spans the axis
        /// height. ResetTransform returns the Graphics to identity, which also drops any transform
        /// it had before the call.
        /// </summary>
        private void DrawLeftRotatedTextLeft(Graphics grfx, RectangleF rectTitle) {
            var newRect = new RectangleF(0.0f, 0.0f, rectTitle.Height, rectTitle.Width);
            grfx.TranslateTransform(DrawRect.X, DrawRect.Y);
            grfx.RotateTransform(-90);
            grfx.DrawString(DrawTitle, TitleFont, TitleBrush, newRect, formatString);
            grfx.ResetTransform();
        }

        /// <summary>
        /// The line runs at drawRect.X from Y up to Y − Height. Each labelled tick points right,
        /// and except after the last label, nbrMinorTicks − 1 half-length minor ticks follow upward
        /// every MajorTickGap.Height / nbrMinorTicks. A step of 60 with 4 minors gives marks 15, 30
        /// and 45 above the tick. Labels sit right of the ticks, right-aligned in the shared label
        /// box.
        /// </summary>
        private void DrawRightAxis(Graphics grfx, RectangleF drawRect, int idxNormalLimit) {
            OriginPoint = new PointF(drawRect.X, drawRect.Y);
            EndPoint = new PointF(drawRect.X, drawRect.Y - drawRect.Height);
            grfx.DrawLine(Pen, OriginPoint, EndPoint);
            PointF mtloc;
            RectangleF rectTitle;
            if (TmLoc != null) {
                for (int i = 0; i < TmLoc.Length; i++) {
                    if (eachMajorTickLabels != null && !string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                        mtloc = TmLoc[i];
                        grfx.DrawLine(Pen, mtloc.X, mtloc.Y, mtloc.X + MajorTickGap.Width, mtloc.Y);
                        PointF mtlocSm = new PointF(mtloc.X, mtloc.Y - MajorTickGap.Height / nbrMinorTicks);
                        if (i < eachMajorTickLabels.Length - 1) {
                            // draw minor ticks
                            for (int j = 1; j < nbrMinorTicks; j++) {
                                grfx.DrawLine(Pen, mtlocSm.X, mtlocSm.Y, mtlocSm.X + MajorTickGap.Width / 2, mtlocSm.Y);
                                mtlocSm.Y -= MajorTickGap.Height / nbrMinorTicks;
                            }
                        }
                    }
                }
                mtloc = TmLoc[0];
                mtloc.X += MajorTickGap.Width;
                formatString.Alignment = StringAlignment.Far;
                formatString.LineAlignment = StringAlignment.Center;
                for (int i = 0; i < TickLabels.Length; i++) {
                    if (!string.IsNullOrEmpty(TickLabels[i])) {
                        mtloc.Y = TmLoc[i].Y - tickLabelSize.Height / 2f;
                        RectangleF rectTL = new RectangleF(mtloc, tickLabelSize);
                        Brush br;
                        // Labels before idxNormalLimit use redBrush; −1 keeps every label on the
                        // normal brush.
                        if (idxNormalLimit >= 0 && idxNormalLimit > i)
                            br = redBrush;
                        else
                            br = Brush;

                        grfx.DrawString(TickLabels[i], MajorTickFont, br, rectTL, formatString);
                    }
                }
            }

            // Titles sit right of the labels and span the axis height. Non-UnitPerDiv titles take
            // their box width from axisLabelSize: its height when titleRotate is set, otherwise
            // its width.
            if (!string.IsNullOrEmpty(DrawTitle)) {
                if (titlesStyle == TitleStyle.UnitPerDiv) {
                     rectTitle = new RectangleF(EndPoint.X + MajorTickGap.Width + tickLabelSize.Width,
                        EndPoint.Y, TitleSize.Width, OriginPoint.Y - EndPoint.Y);
                    formatString.Alignment = StringAlignment.Far;
                    grfx.DrawString(DrawTitle, TitleFont, TitleBrush, rectTitle, formatString);
                } else {
                    formatString.Alignment = StringAlignment.Center;
                    if (titleRotate)
                        formatString.LineAlignment = StringAlignment.Far;
                    else
                        formatString.LineAlignment = StringAlignment.Center;
                    float titleWidth;
                    if (titleRotate)
                        titleWidth = axisLabelSize.Height;
                    else
                        titleWidth = axisLabelSize.Width;
                    rectTitle = new RectangleF(EndPoint.X + MajorTickGap.Width + tickLabelSize.Width,
                        EndPoint.Y, titleWidth, OriginPoint.Y - EndPoint.Y);
                    formatString.Alignment = StringAlignment.Center;
                    if (titleRotate) {
                        DrawRightRotatedTextRight(grfx, rectTitle);
                    } else {
                        grfx.DrawString(DrawTitle, TitleFont, TitleBrush, rectTitle, formatString);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the title reading top to bottom. The origin is the box's top-right corner, and the
        /// +90° rotation lays the swapped box down the axis. The transform is reset to identity
        /// afterwards.
        /// </summary>
        private void DrawRightRotatedTextRight(Graphics grfx, RectangleF rectTitle) {
            var newRect = new RectangleF(0.0f, 0.0f, rectTitle.Height, rectTitle.Width);
            grfx.TranslateTransform(rectTitle.X + rectTitle.Width, rectTitle.Y);
            grfx.RotateTransform(90);
            grfx.DrawString(DrawTitle, TitleFont, TitleBrush, newRect, formatString);
            grfx.ResetTransform();
        }


        /// <summary>
        /// Width a vertical axis needs = tick length + widest label + title width from
        /// axisLabelSize, e.g. 5 + 30 + 12 = 47. Horizontal axes return 0.
        /// </summary>
        internal float GetWidth(Graphics grfx) {
            PrepareDecor(grfx);
            float width = 0.0f;
            if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right) {
                width += majorTickLength + tickLabelSize.Width;
                width += axisLabelSize.Width;
            }
            return width;
        }

        /// <summary>
        /// Height a horizontal axis needs = tick length + tallest label + title height. Vertical
        /// axes return 0.
        /// </summary>
        internal float GetHeight(Graphics grfx) {
            PrepareDecor(grfx);
            float height = 0.0f;
            if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom) {
                height += majorTickLength + tickLabelSize.Height + axisLabelSize.Height;
            }
            return height;
        }


        /// <summary>
        /// The line sits at drawRect.Y − Height, from left to right. Ticks point down by
        /// MajorTickGap.Height. Each labelled tick except the last gets nbrMinorTicks − 1
        /// half-length minor ticks to its right. Labels are centred under their ticks, and
        /// UnitPerDiv titles are not drawn here.
        /// </summary>
        private void DrawBottomAxis(Graphics grfx, RectangleF drawRect) {
            OriginPoint = new PointF(drawRect.X, drawRect.Y - drawRect.Height);
            EndPoint = new PointF(drawRect.X + drawRect.Width, OriginPoint.Y);
            grfx.DrawLine(Pen, OriginPoint, EndPoint);
            PointF mtloc;
            RectangleF rectTitle;
            if (TmLoc != null) {
                if (eachMajorTickLabels != null) {
                    for (int i = 0; i < TmLoc.Length; i++) {
                        if (!string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                            mtloc = TmLoc[i];
                            grfx.DrawLine(Pen, mtloc.X, mtloc.Y, mtloc.X, mtloc.Y + MajorTickGap.Height);
                            PointF mtlocSm = new PointF(mtloc.X + MajorTickGap.Width / nbrMinorTicks, mtloc.Y);
                            if (i < eachMajorTickLabels.Length - 1) {
                                for (int j = 1; j < nbrMinorTicks; j++) {
                                    grfx.DrawLine(Pen, mtlocSm.X, mtlocSm.Y, mtlocSm.X, mtlocSm.Y + MajorTickGap.Height / 2);
                                    mtlocSm.X += MajorTickGap.Width / nbrMinorTicks;
                                }
                            }
                        }
                    }
                }
                mtloc = TmLoc[0];
                mtloc.Y += MajorTickGap.Height;
                formatString.Alignment = StringAlignment.Center;
                // Unlike the left and right painters, this loop draws every TickLabels entry
                // without testing for blanks.
                for (int i = 0; i < TickLabels.Length; i++) {
                    mtloc.X = TmLoc[i].X - tickLabelSize.Width / 2f;
                    RectangleF rectTL = new RectangleF(mtloc, tickLabelSize);
                    grfx.DrawString(TickLabels[i], MajorTickFont, Brush, rectTL, formatString);
                }
                // The title box starts right below the label row and spans the full axis width.
                rectTitle = new RectangleF(DrawRect.X, mtloc.Y + tickLabelSize.Height,
                                                 DrawRect.Width, axisLabelSize.Height);
            } else {
                rectTitle = new RectangleF(DrawRect.X, DrawRect.Y, DrawRect.Width, axisLabelSize.Height);
            }
            if (titlesStyle != TitleStyle.UnitPerDiv && !string.IsNullOrEmpty(DrawTitle)) {
                // titleAlignementText sets both the horizontal and vertical alignment.
                formatString.Alignment = formatString.LineAlignment = titleAlignementText;
                grfx.DrawString(DrawTitle, TitleFont, TitleBrush, rectTitle, formatString);
            }

        }


        
        /// <summary>
        /// The line runs along drawRect.Y. Ticks and minor ticks point up, and labels are centred
        /// above the ticks, coloured red before idxNormalLimit as on the right axis.
        /// </summary>
        private void DrawTopAxis(Graphics grfx, RectangleF drawRect, int idxNormalLimit) {
            OriginPoint = drawRect.Location;
            EndPoint = new PointF(drawRect.X + drawRect.Width, drawRect.Y);
            grfx.DrawLine(Pen, OriginPoint, EndPoint);
            PointF mtloc;
            RectangleF rectTitle;
            if (TmLoc != null) {
                for (int i = 0; i < TmLoc.Length; i++) {
                    if (eachMajorTickLabels != null && !string.IsNullOrEmpty(eachMajorTickLabels[i])) {
                        mtloc = TmLoc[i];
                        grfx.DrawLine(Pen, mtloc.X, mtloc.Y, mtloc.X, mtloc.Y - MajorTickGap.Height);
                        PointF mtlocSm = new PointF(mtloc.X + MajorTickGap.Width / nbrMinorTicks, mtloc.Y);
                        if (i < eachMajorTickLabels.Length - 1) {
                            for (int j = 1; j < nbrMinorTicks; j++) {
                                grfx.DrawLine(Pen, mtlocSm.X, mtlocSm.Y, mtlocSm.X, mtlocSm.Y - MajorTickGap.Height/2);
                                mtlocSm.X += MajorTickGap.Width / nbrMinorTicks;
                            }
                        }
                    }
                }
                mtloc = TmLoc[0];
                // Label row top = tick Y − tick length − label height, so the labels end where the
                // ticks end.
                mtloc.Y -= MajorTickGap.Height + tickLabelSize.Height;
                formatString.Alignment = StringAlignment.Center;
                for (int i = 0; i < TickLabels.Length; i++) {
                    mtloc.X = TmLoc[i].X - tickLabelSize.Width / 2f;
                    RectangleF rectTL = new RectangleF(mtloc, tickLabelSize);
                    Brush br;
                    if (idxNormalLimit >= 0 && idxNormalLimit > i)
                        br = redBrush;
                    else
                        br = Brush;

                    grfx.DrawString(TickLabels[i], MajorTickFont, br, rectTL, formatString);
                }
                // The title box sits directly above the label row.
                rectTitle = new RectangleF(DrawRect.X, mtloc.Y - axisLabelSize.Height,
                                                 DrawRect.Width, axisLabelSize.Height);
            } else {
                rectTitle = new RectangleF(DrawRect.X, drawRect.Y - axisLabelSize.Height, DrawRect.Width, axisLabelSize.Height);
            }
            if (titlesStyle != TitleStyle.UnitPerDiv && !string.IsNullOrEmpty(DrawTitle)) {
                formatString.Alignment = formatString.LineAlignment = titleAlignementText;
                grfx.DrawString(DrawTitle, TitleFont, TitleBrush, rectTitle, formatString);
            }
        }
    }

}
