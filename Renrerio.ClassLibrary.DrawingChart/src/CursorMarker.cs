/*
 * Draws one cursor marker over a plot at a single plot-space sample. Draw passes the stored sample
 * by reference to the parent DrawPlot's TransformPlotSample to get a drawing point, and stops if
 * that point is empty or has a NaN part. It then builds named reference points from that point and
 * the corners of the parent's DrawRect. SetCursorStyle has a helper fill the four-slot drawCursor
 * buffer, clamped to the plot, and draws the lines and, for most styles, a small dot. Fonts,
 * brushes and formats come from the chart's axes through the parent's Parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// Styles of cursor available, such as a crosshair, a vertical bar, a horizontal bar or dashed lines.
    /// The cursor is drawn in screen coordinates relative to the plot size.
    /// </summary>
    public enum CursorMarkerStyle
    {
        /// <summary>
        /// None draws nothing: SetCursorStyle has no drawing for it and CursorMarkers.Draw skips
        /// such markers.
        /// </summary>
        None = 0,
        CrossHair,
        Hbar,
        Vbar,
        Xmark,
        Vline,
        Hline,
        CrossLine
    };

    /// <summary>
    /// Summary description for CursorMarker.
    /// </summary>
    public class CursorMarker
    {
        //Styles
        int sizeVBarCursor = 25;

        //Styles within a pen;
        Pen pen = null;

        //Parent of the marker.
        private DrawPlot parent = null;
        
        //The Marker's plot coordinates.
        PointF plotSampleVal = PointF.Empty;

        //current cursor location
        PointF location = PointF.Empty;

        CursorMarkerStyle cursorStyle;

        /// <summary>
        /// Reused buffer of line endpoints filled by the Draw...Cursor helpers; two-line styles use
        /// all four slots, one-line styles only slots 0 and 1.
        /// </summary>
        PointF[] drawCursor = null;

        bool wantCursorXY = false;

        /// <summary>
        /// Keys for PointToDraw: four points that all start at the cursor location, and
        /// PtMin/PtMax, the top-left and bottom-right corners of the parent's draw rectangle.
        /// </summary>
        private enum Points
        {
            PtLeft,
            PtRight,
            PtTop,
            PtBottom,
            PtMin,
            PtMax
        }
        private IDictionary<Points,PointF> PointToDraw;

        
        // Internal Constructor.
        internal CursorMarker(CursorMarkerStyle enStyle, DrawPlot myParent)
        {
            cursorStyle = enStyle;
            parent = myParent;
            drawCursor = new PointF[4];
        }//CursorMarker

        /// <summary>
        /// Returns NaN while the sample is PointF.Empty, that is while both coordinates are zero.
        /// </summary>
        public float Xplot
        {
            get
            {
                if (plotSampleVal.IsEmpty)
                {
                    return float.NaN;
                }

                return plotSampleVal.X;
            }

            set
            {
                // A new sample is stored only when the value changes or the sample is empty; Y
                // starts as float.MaxValue, and whatever Y TransformPlotSample leaves in the field
                // is what Draw later prints.
                if (plotSampleVal.IsEmpty || plotSampleVal.X != value)
                {
                    plotSampleVal = new PointF(value, float.MaxValue);
                }
            }
        }

        public CursorMarkerStyle Style
        {
            get { return this.cursorStyle; }
            set { this.cursorStyle = value; }
        }

        
        public Pen Pen
        {
            get { return this.pen; }
            set { this.pen = value; }
        }

        /// <summary>
        /// Draw the cursor at its plot position.
        /// </summary>
        /// <param name="grfx">The drawing surface graphics</param>
        /// <param name="defaultPen">The pen to use to draw when the marker has no pen of its own</param>
        internal void Draw(Graphics grfx, Pen defaultPen)
        {
            // Any exception thrown in the body, such as one from a missing axis in
            // SetBrushFontsFormat, is caught below and Draw returns without rethrowing.
            try
            {
                RectangleF drawPlot = this.parent.DrawRect;
                // Pen choice: the marker's own pen wins, then the pen passed in, then a new red
                // pen if both are null.
                if (this.pen == null)
                {
                    if(defaultPen == null) defaultPen = new Pen(Color.Red);
                }
                else
                {
                    defaultPen = this.pen;
                }

                // Passed by ref, so the parent may write back into plotSampleVal; the copy taken
                // below picks up that result.
                PointF ptCursor = this.parent.TransformPlotSample(ref this.plotSampleVal);

                // An empty result, (0,0), or one with a NaN coordinate ends Draw without drawing
                // anything.
                if (ptCursor.IsEmpty)
                {
                    return;
                }

                if (float.IsNaN(ptCursor.X) || float.IsNaN(ptCursor.Y))
                {
                    return;
                }

                this.location = ptCursor;

                PointF plotSampleValNew = this.plotSampleVal;

                Font font = null;
                Brush brush = null;
                
                string format = SetBrushFontsFormat(plotSampleValNew, out font, out brush);
                
                string strX = plotSampleValNew.X.ToString(format);
                string strY = plotSampleValNew.Y.ToString(format);
                
                PointF ptLeft = new PointF(location.X, location.Y);
                PointF ptRight = new PointF(location.X, location.Y);
                PointF ptTop = new PointF(location.X, location.Y);
                PointF ptBottom = new PointF(location.X, location.Y);
                
                PointF ptMin = new PointF(drawPlot.Left, drawPlot.Top);
                PointF ptMax = new PointF(drawPlot.Left + drawPlot.Width, drawPlot.Top + drawPlot.Height);
                // Space from the cursor to the plot's right edge, used as the label width: with
                // the plot at X=100, Width=500 and the cursor at X=350 this is 250.
                float width = drawPlot.Width - (location.X - drawPlot.X);
                float height = font.GetHeight();

                PointToDraw = new Dictionary<Points, PointF> { { Points.PtLeft, ptLeft }, { Points.PtRight, ptRight }, { Points.PtTop, ptTop }, { Points.PtBottom, ptBottom }, { Points.PtMin, ptMin }, { Points.PtMax, ptMax } };
                SetCursorStyle(grfx, defaultPen, ptTop, ptMin, ptBottom, ptMax, ptLeft, ptRight);
                if (this.wantCursorXY)
                {
                    RectangleF strRect = new RectangleF(location.X, location.Y, width, height);

                    grfx.DrawString("x=" + strX + ",y=" + strY, font, brush, strRect);
                }
            }
            catch(Exception)
            {
            }
        }//Draw

        private void SetCursorStyle(Graphics grfx, Pen defaultPen, PointF ptTop, PointF ptMin, PointF ptBottom, PointF ptMax, PointF ptLeft, PointF ptRight)
        {
            switch (this.cursorStyle)
            {
                case CursorMarkerStyle.None:
                    break;
                case CursorMarkerStyle.CrossHair:
                    {
                        this.DrawCrossHairCursor(this.PointToDraw);

                        grfx.DrawLine(defaultPen, drawCursor[0], drawCursor[1]);
                        grfx.DrawLine(defaultPen, drawCursor[2], drawCursor[3]);
                        DrawBullsEye(grfx);
                        break;
                    }
                case CursorMarkerStyle.Hbar:                    
                    {
                        this.DrawHBarCursor(this.PointToDraw);
                        grfx.DrawLine(defaultPen, drawCursor[0], drawCursor[1]);
                        DrawBullsEye(grfx);
                        break;
                    }
                case CursorMarkerStyle.Vbar:
                    {
                        this.DrawVBarCursor(this.PointToDraw);
                        grfx.DrawLine(defaultPen, drawCursor[0], drawCursor[1]);
                        DrawBullsEye(grfx);
                        break;
                    }
                case CursorMarkerStyle.Xmark:
                    {
                        this.DrawXMarkCursor(this.PointToDraw);
                        grfx.DrawLine(defaultPen, drawCursor[0], drawCursor[1]);
                        grfx.DrawLine(defaultPen, drawCursor[2], drawCursor[3]);
                        DrawBullsEye(grfx);
                        break;
                    }
                case CursorMarkerStyle.Vline:
                    {
                        // ptTop and ptBottom are local copies, so moving them to the plot's top
                        // and bottom edges gives a full-height line at the cursor's X without
                        // touching PointToDraw.
                        ptTop.Y = ptMin.Y;
                        ptBottom.Y = ptMax.Y;
                        // The pen's dash style is switched to Dash and put back afterwards,
                        // because the pen may be the marker's own or the caller's and is used
                        // again.
                        DashStyle tempDashStyle = defaultPen.DashStyle;
                        defaultPen.DashStyle = DashStyle.Dash;
                        grfx.DrawLine(defaultPen, ptTop, ptBottom);
                        defaultPen.DashStyle = tempDashStyle;
                        DrawBullsEye(grfx);
                        break;
                    }
                case CursorMarkerStyle.Hline:
                    {
                        // Full-width dashed line at the cursor's Y between the plot's left and
                        // right edges; this style draws no dot at the cursor.
                        ptLeft.X = ptMin.X;
                        ptRight.X = ptMax.X;
                        DashStyle tempDashStyle = defaultPen.DashStyle;
                        defaultPen.DashStyle = DashStyle.Dash;
                        grfx.DrawLine(defaultPen, ptLeft, ptRight);
                        defaultPen.DashStyle = tempDashStyle;
                        break;
                    }
                case CursorMarkerStyle.CrossLine:
                    {
                        this.DrawCrossCursor(this.PointToDraw);
                        DashStyle tempDashStyle = defaultPen.DashStyle;
                        defaultPen.DashStyle = DashStyle.Dash;
                        grfx.DrawLine(defaultPen, drawCursor[0], drawCursor[1]);
                        grfx.DrawLine(defaultPen, drawCursor[2], drawCursor[3]);
                        defaultPen.DashStyle = tempDashStyle;
                        DrawBullsEye(grfx);
                        break;
                    }
            }
        }

        private string SetBrushFontsFormat(PointF valueNew, out Font font, out Brush brush)
        {
            string format;

            // X settings come from the bottom axis, or the top axis without one; Y settings then
            // come from the left axis, or else the right, and because they are assigned second the
            // returned format, font and brush are always the Y axis's.
            if (this.parent.Parent.Axes.BottomAxis != null)
            {
                valueNew.X = (float)((decimal)valueNew.X / this.parent.Parent.Axes.BottomAxis.TickLabelScale);
                format = this.parent.Parent.Axes.BottomAxis.TickLabelFormat;
                font = this.parent.Parent.Axes.BottomAxis.MajorTickFont;
                brush = this.parent.Parent.Axes.BottomAxis.Brush;
            }
            else
            {
                valueNew.X = (float)((decimal)valueNew.X / this.parent.Parent.Axes.TopAxis.TickLabelScale);
                format = this.parent.Parent.Axes.TopAxis.TickLabelFormat;
                font = this.parent.Parent.Axes.TopAxis.MajorTickFont;
                brush = this.parent.Parent.Axes.TopAxis.Brush;
            }
            if (this.parent.Parent.Axes.LeftAxis != null)
            {
                valueNew.Y = (float)((decimal)valueNew.Y / this.parent.Parent.Axes.LeftAxis.TickLabelScale);
                format = this.parent.Parent.Axes.LeftAxis.TickLabelFormat;
                font = this.parent.Parent.Axes.LeftAxis.MajorTickFont;
                brush = this.parent.Parent.Axes.LeftAxis.Brush;
            }
            else
            {
                valueNew.Y = (float)((decimal)valueNew.Y / this.parent.Parent.Axes.RightAxis.TickLabelScale);
                format = this.parent.Parent.Axes.RightAxis.TickLabelFormat;
                font = this.parent.Parent.Axes.RightAxis.MajorTickFont;
                brush = this.parent.Parent.Axes.RightAxis.Brush;
            }

            return format;
        }//SetBrushFontsFormat

        private void DrawCrossHairCursor(IDictionary<Points,PointF> point)
        {
            // Arms reach 10 units past the cursor, clamped to the plot: with the cursor at (120,
            // 80) and plot corners (100, 50)-(600, 400), they run from X=110 to 130 and Y=70 to
            // 90; at X=105 the left end stops at 100.
            drawCursor[0] = new PointF(Math.Max((point[Points.PtTop].X - 10), point[Points.PtMin].X), location.Y);
            drawCursor[1] = new PointF(Math.Min((point[Points.PtRight].X + 10), point[Points.PtMax].X), location.Y);
            drawCursor[2] = new PointF(location.X, Math.Max((point[Points.PtTop].Y- 10), point[Points.PtMin].Y));
            drawCursor[3] = new PointF(location.X, Math.Min((point[Points.PtBottom].Y + 10), point[Points.PtMax].Y));
        }

        private void DrawHBarCursor(IDictionary<Points, PointF> point)
        {
            // Horizontal bar 10 units each side of the cursor, clamped to the plot's left and
            // right edges.
            drawCursor[0] = new PointF(Math.Max((point[Points.PtLeft].X - 10), point[Points.PtMin].X), point[Points.PtLeft].Y);
            drawCursor[1] = new PointF(Math.Min((point[Points.PtRight].X + 10), point[Points.PtMax].X), point[Points.PtRight].Y);
        }

        private void DrawVBarCursor(IDictionary<Points, PointF> point)
        {
            // Vertical bar of sizeVBarCursor (25) units above and below the cursor, clamped to the
            // plot's top and bottom.
            drawCursor[0] = new PointF(point[Points.PtTop].X, Math.Max(point[Points.PtTop].Y - sizeVBarCursor, point[Points.PtMin].Y));
            drawCursor[1] = new PointF(point[Points.PtBottom].X, Math.Min(point[Points.PtBottom].Y + sizeVBarCursor, point[Points.PtMax].Y));
        }

        private void DrawXMarkCursor(IDictionary<Points, PointF> point)
        {
            // Two diagonals reaching 5 units from the cursor each way; each coordinate is clamped
            // separately, so near an edge a diagonal's end shortens on that axis only.
            drawCursor[0] = new PointF(Math.Max((point[Points.PtLeft].X- 5), point[Points.PtMin].X), Math.Max((point[Points.PtLeft].Y-5), point[Points.PtMin].Y));
            drawCursor[1] = new PointF(Math.Min((point[Points.PtRight].X + 5), point[Points.PtMax].X), Math.Min((point[Points.PtRight].Y+5), point[Points.PtMax].Y));
            drawCursor[2] = new PointF(Math.Min((point[Points.PtTop].X+5), point[Points.PtMax].X), Math.Max((point[Points.PtTop].Y-5), point[Points.PtMin].Y));
            drawCursor[3] = new PointF(Math.Max((point[Points.PtBottom].X-5), point[Points.PtMin].X), Math.Min((point[Points.PtBottom].Y+5), point[Points.PtMax].Y));
        }

        private void DrawCrossCursor(IDictionary<Points,PointF> point)
        {
            // Endpoints lie on the plot rectangle's edges: a vertical line at the cursor's X and a
            // horizontal line at its Y, each spanning the plot.
            drawCursor[0] = new PointF(point[Points.PtTop].X, point[Points.PtMin].Y);
            drawCursor[1] = new PointF(point[Points.PtBottom].X, point[Points.PtMax].Y);
            drawCursor[2] = new PointF(point[Points.PtMin].X, point[Points.PtLeft].Y);
            drawCursor[3] = new PointF(point[Points.PtMax].X, point[Points.PtRight].Y);
        }


        private void DrawBullsEye(Graphics grfx)
        {
            // A 3x3 square centered on the cursor, outlined and filled in RoyalBlue whatever pen
            // the marker uses.
            RectangleF rect = new RectangleF(location.X - 1.5f, location.Y - 1.5f, 3, 3);
            grfx.DrawEllipse(Pens.RoyalBlue, rect);
            grfx.FillRegion(Brushes.RoyalBlue, new Region(rect));
        }//DrawBullsEye
    }
}
