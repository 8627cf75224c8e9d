/*
 * Fills a band of a chart's plot area between two values on one axis. Draw first asks the parent
 * chart's axes to refresh their ranges. It then clamps the begin and end values to the axis
 * minimum and maximum and maps them to pixel positions along the axis direction, keeping the full
 * extent of plotsRect across it. The fill uses BackBrush when set, otherwise a temporary solid
 * brush of the constructor's color.
 */
namespace Renrerio.ClassLibrary.DrawingChart;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using static System.Math;

	public class ChartSegment
	{
		protected Brush brush ;
		protected Color? backgroundColor ;
		protected Image backgroundImage ;
		private float beginPlotValue, endPlotValue ;
		protected RectangleF drawRect ;

		public ChartSegment(Color bkgColor, float beginsAt, float endsAt)
		{
			this.backgroundColor = bkgColor;
			this.brush = null ;
			this.backgroundImage = null ;
			this.beginPlotValue = beginsAt ;
			this.endPlotValue = endsAt ;
			this.drawRect = new RectangleF(0, 0, 0, 0) ;
		}

		public Brush BackBrush
		{
			get
			{
				return this.brush ;
			}
			set
			{
				this.brush = value ;
			}
		}

		public void Draw(Graphics grfx, RectangleF plotsRect, AxisChart axis)
		{
			float plotValueTemp ;

			RectangleF rect = plotsRect ;

			axis.Parent.Axes.SetMinMax() ;

			Brush myBrush ;

			if (axis.AxisOrientation == AxisOrientations.Bottom  ||
				axis.AxisOrientation == AxisOrientations.Top)
			{
				float fMin = axis.Minimum;
				float fMax = axis.Maximum;
				// Pixels per axis unit. With Minimum 0, Maximum 10, Left 50 and Width 200 the
				// scale is 20, so begin 2 and end 5 map to x 90 and 150, a width of 60. A begin of
				// 12 is clamped to 10.
				float horzScale = plotsRect.Width / (fMax - fMin);

				plotValueTemp = Min(this.beginPlotValue, fMax) ;
				plotValueTemp = Max(plotValueTemp, fMin) ;
				float x1 = plotsRect.Left + (plotValueTemp - fMin) * horzScale ;

		
				plotValueTemp = Min(this.endPlotValue, fMax) ;
				plotValueTemp = Max(plotValueTemp, fMin) ;
				float x2 = plotsRect.Left + (plotValueTemp - fMin) * horzScale ;

				rect.X = x1 ;
				rect.Width = x2-x1;
			}
			else	// left or right axis
			{
				float fMin = axis.Minimum;
				float fMax = axis.Maximum;
				float yBaseReal = plotsRect.Top + plotsRect.Height;
				float verticalScale = plotsRect.Height / (fMax - fMin);

				plotValueTemp = Min(this.beginPlotValue, fMax) ;
				plotValueTemp = Max(plotValueTemp, fMin) ;
				float y1 =  
					yBaseReal - (plotValueTemp - fMin) * verticalScale ;
		
				plotValueTemp = Min(this.endPlotValue, fMax) ;
				plotValueTemp = Max(plotValueTemp, fMin) ;
				float y2 =
					yBaseReal - (plotValueTemp - fMin) * verticalScale ;
				// Screen y grows downward, so the end value gives the upper edge and the band's
				// height is y1 minus y2.
				rect.Y = y2 ;
				rect.Height = y1-y2 ;

			}
		
			myBrush = this.brush ;
			if (this.brush == null && this.backgroundColor.HasValue)
			{
				myBrush = new SolidBrush(this.backgroundColor.Value) ;
			}
			if (myBrush != null)
			{
				grfx.FillRectangle(myBrush, rect) ;
				//If instance of SolidBrush, do not dispose the main background brush
				//This background brush object is destroyed at the end of the program, not here.
				if (this.BackBrush == null)
				{
					// Only a brush created in this method is disposed; a brush set through
					// BackBrush stays with whoever set it.
					myBrush.Dispose() ;
				}
			}
		}

	}
