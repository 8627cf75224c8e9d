using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// Summary description for ChartXY.
    /// </summary>
    public class ChartXY : ChartBase
    {
        //positional locations - for drawing numbers
        private enum AxisIndex { Top = 0, Left, Bottom, Right };

        /// <summary>
        /// Null means the plot interior keeps the chart background and no extra fill is made.
        /// </summary>
        private Color? plotsBackColor = null;  // null value if they don't want this

        private string label = string.Empty;

        public ChartXY()
            : base() { }

        public ChartXY(bool isSNAPChart)
            : base()
        {
            this.isSNAPChart = isSNAPChart;
        }

        #region ABSTRACT METHODS

        /// <summary>
        /// Lays out the four axes in turn, each from the rectangle left by the one before, then
        /// draws in back-to-front order: plot fill, segments, label, axes, grid, plots and cursor
        /// markers.
        /// </summary>
        protected override void DrawAxes(Graphics grfx, RectangleF drawRect)
        {
            // The size of one wide character stands in for the band of a missing axis.
            SizeF sz = grfx.MeasureString("W", this.Font);  // tells max space that may need

            // Now based on the *inner* size that's left reallocate the drawing - preserves aspect ratio now though
            RectangleF innerDraw = new RectangleF(0, 0, 0, 0);  // just so compiler is happy
            RectangleF[] axesRect = new RectangleF[4];

            //***
            // initial values of innerDraw set from full size inward using even spacing around each axis to maintain aspect ratio
            //***
            
            // from plots determine min/max vals - need for grid lines, cursor
            if(this.plotsCollection != null)
            {
                this.plotsCollection.SetMinMax();
            }
            
            // top axis
            if (this.axisCollection.TopAxis != null)
            {
                // width is the entire draw size width
                axesRect[(int)AxisIndex.Top] = this.axisCollection.TopAxis.DrawSize(grfx, drawRect);
            }
            else
            {
                axesRect[(int)AxisIndex.Top] = new RectangleF(drawRect.X, drawRect.Y + sz.Height, drawRect.Width, drawRect.Height - sz.Height);
            }

            // left axis
            if (this.axisCollection.LeftAxis != null)
            {
                axesRect[(int)AxisIndex.Left] = this.axisCollection.LeftAxis.DrawSize(grfx, axesRect[(int)AxisIndex.Top]);
            }
            else
            {
                axesRect[(int)AxisIndex.Left] = new RectangleF(axesRect[(int)AxisIndex.Top].X + sz.Width, axesRect[(int)AxisIndex.Top].Y,
                    axesRect[(int)AxisIndex.Top].Width - sz.Width, axesRect[(int)AxisIndex.Top].Height);
            }

            // The plot area takes its position from the left axis result and its size later from
            // the right axis result.
            innerDraw = axesRect[(int)AxisIndex.Left];  // keep a copy

            // bottom axis
            if (this.axisCollection.BottomAxis != null)
            {
                axesRect[(int)AxisIndex.Bottom] = this.axisCollection.BottomAxis.DrawSize(grfx, axesRect[(int)AxisIndex.Left]);
            }
            else
            {
                axesRect[(int)AxisIndex.Bottom] = new RectangleF(axesRect[(int)AxisIndex.Left].Location,
                    new SizeF(axesRect[(int)AxisIndex.Left].Width, axesRect[(int)AxisIndex.Left].Height - sz.Height));
            }

            // right axis
            if (this.
                axisCollection.RightAxis != null)
            {
                axesRect[(int)AxisIndex.Right] = this.axisCollection.RightAxis.DrawSize(grfx, axesRect[(int)AxisIndex.Bottom]);
            }
            else
            {
                axesRect[(int)AxisIndex.Right] = new RectangleF(axesRect[(int)AxisIndex.Bottom].Location,
                    new SizeF(axesRect[(int)AxisIndex.Bottom].Width - sz.Width, axesRect[(int)AxisIndex.Bottom].Height));
            }
            
            // set up the innerDraw with the offsets from the axesRect
            innerDraw.Height = axesRect[(int)AxisIndex.Right].Height;
            innerDraw.Width = axesRect[(int)AxisIndex.Right].Width;
            //***
            // now have innerDraw set with data to fill out the proper aspect on the remainder of the drawing rectangle
            //***

            //paint the interior plot background color
            if (plotsBackColor != null)
            {
                //paint interior background color for plots
                using (Brush backBrush = new SolidBrush(plotsBackColor.Value))
                {
                    grfx.FillRectangle(backBrush, innerDraw);
                }
            }

            //paint the plot segments, if any
            this.PaintPlotSegments(grfx, innerDraw);

            // Label the Top if any
            this.DrawLabelOnTopAxis(grfx, innerDraw);


            //DRAW AXIS
            this.DrawAllAxis(grfx, axesRect);

            //DRAW Grid - put it here to ensure the Gridlines are in front of background and axis elements
            if (this.hasGridLines)
            {
                this.axisCollection.DrawGrid(grfx);
            }

            //PLOTS
            this.DrawPlots(grfx, innerDraw);

            //CURSOR
            this.RenderMarkers(grfx, innerDraw);
        }//DrawAxes

        #endregion

        /// <summary>
        /// Markers of every axis are drawn last so they stay on top of the plots.
        /// </summary>
        private void RenderMarkers(Graphics grfx, RectangleF plotsRect)
        {
            for (int y = 0; y < this.axisCollection.Count; y++)
            {
                foreach (Marker mkr in this.axisCollection[y].Markers)
                {
                    mkr.Draw(grfx, plotsRect);
                }
            }
        }//RenderMarkers

        private void DrawPlots(Graphics grfx, RectangleF plotsRect)
        {
            //if there are plots - render them.
            if (this.Plots.Count > 0)
            {
                this.Plots.Draw(grfx, plotsRect,this.Pen);
            }
            else
            {
                //NO PLOTS - Render this message.
                this.RenderNoPlotsText(grfx, plotsRect);
            }
        }//RenderPlots

        /// <summary>
        /// Each axis keeps its own depth but is stretched to the left X and to the final plot width
        /// or height, so the axes line up with the plot area; only the last axis rectangle is
        /// returned.
        /// </summary>
        private RectangleF DrawAllAxis(Graphics grfx, RectangleF[] innerRect)
        {
            RectangleF axisRect = new RectangleF();

            // set each axis to draw it's own interiorRectangle at the same time
            if (this.axisCollection.TopAxis != null)
            {
                axisRect = this.axisCollection.TopAxis.DrawRect;
                axisRect.X = innerRect[(int)AxisIndex.Left].X;
                axisRect.Width = innerRect[(int)AxisIndex.Right].Width;

                this.axisCollection.TopAxis.Draw(grfx, axisRect);
            }

            if (this.axisCollection.LeftAxis != null)
            {
                axisRect = this.axisCollection.LeftAxis.DrawRect;
                axisRect.Y = innerRect[(int)AxisIndex.Top].Y;
                axisRect.Height = innerRect[(int)AxisIndex.Right].Height;

                this.axisCollection.LeftAxis.Draw(grfx, axisRect);
            }

            if (this.axisCollection.BottomAxis != null)
            {
                axisRect = this.axisCollection.BottomAxis.DrawRect;
                axisRect.X = innerRect[(int)AxisIndex.Left].X;
                axisRect.Width = innerRect[(int)AxisIndex.Right].Width;

                this.axisCollection.BottomAxis.Draw(grfx, axisRect);
            }

            if (this.axisCollection.RightAxis != null)
            {
                axisRect = this.axisCollection.RightAxis.DrawRect;
                axisRect.Y = innerRect[(int)AxisIndex.Top].Y;
                axisRect.Height = innerRect[(int)AxisIndex.Right].Height;

                this.axisCollection.RightAxis.Draw(grfx, axisRect);
            }

            return axisRect;
        }

        private void DrawLabelOnTopAxis(Graphics grfx, RectangleF plotsRect)
        {
            // The font and brush come from the left axis, else the right, and then from the bottom
            // or top axis; the result is drawn centred just above the plot area.
            if (!string.IsNullOrEmpty(this.label))
            {
                Font theFont = null;
                Brush brush = null;
                if (this.Axes.LeftAxis != null)
                {
                    theFont = this.Axes.LeftAxis.MajorTickFont;
                    brush = this.Axes.LeftAxis.Brush;
                }
                else if (this.Axes.RightAxis != null)
                {
                    theFont = this.Axes.RightAxis.MajorTickFont;
                    brush = this.Axes.RightAxis.Brush;
                }

                if ((theFont == null || brush == null) && this.Axes.BottomAxis != null)
                {
                    theFont = this.Axes.BottomAxis.MajorTickFont;
                    brush = this.Axes.BottomAxis.Brush;
                }
                else if ((theFont == null || brush == null) && this.Axes.TopAxis != null)
                {
                    theFont = this.Axes.TopAxis.MajorTickFont;
                    brush = this.Axes.TopAxis.Brush;
                }

                SizeF size = grfx.MeasureString(this.label, theFont);

                // For example a 400 wide plot and a 100 wide label put the label 150 in from the
                // plot's left edge.
                PointF point = new PointF(plotsRect.X + ((plotsRect.Width / 2) - (size.Width / 2)), plotsRect.Y - size.Height);

                grfx.DrawString(this.label, theFont, brush, point);
            }
        }

        private void PaintPlotSegments(Graphics grfx, RectangleF plotsRect)
        {
            int axisI = 0;

            // just cycle through all the axis in the collection
            for (axisI = 0; axisI < this.axisCollection.Count; axisI++)
            {
                foreach (ChartSegment segment in this.axisCollection[axisI].Segments)
                {
                    segment.Draw(grfx, plotsRect, this.axisCollection[axisI]);
                }
            }
        }

        private void RenderNoPlotsText(Graphics grfx, RectangleF plotsRect)
        {
            // Uses the family of the set font at a fixed size of 10, so a font must be in place
            // before this runs.
            if (!string.IsNullOrEmpty(this.noPlotsText))
            {
                StringFormat fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;

                Font newFont = new Font(defaultFont.Name, 10);

                grfx.DrawString(this.noPlotsText, newFont, SystemBrushes.InactiveCaption, plotsRect, fmt);
            }
        }  // RenderNoPlotsText
    }

}
