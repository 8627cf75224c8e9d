namespace Renrerio.ClassLibrary.DrawingChart;

using System;
using System.Drawing;
using static System.Math;

using Resources.Localization;

	/// <summary>
	/// Base class for os Plot system. This class contains all pointers and data to 
	/// define and draw a plot in a given rectangle in pixel dimentions.
	/// </summary>
	public class DrawPlot
	{
		private ChartBase	parent ;

		public  RectangleF	DrawRectanglePix ;	   // The rectangle that we stay within.
		protected Pen		defaultPen ;
		
	
		protected PointF[]	samplePoints ;		   // scaled plot points
		protected float		xSampleScale, ySampleScale ;
		
	
		protected PointF[]	plotSamples ;	   // full-scale plot points
		protected float		xMinValue, xMaxValue ;	   // limit values of plots
		protected float		yMinValue, yMaxValue ;
		
		private readonly CursorMarkers cursors;
	
		protected PointF	minSamples ;		   // sOriginal points  
		protected PointF	maxSamples ;
	
		protected PointF	minPlotPoint ;	   // Min and max points associated with plot (limited by axes)
		protected PointF	maxPlotPoint ;

		/// <summary>
		/// Create a plot buffer to be used in the .NET UC plot for drawing
		/// </summary>
		internal protected DrawPlot(ChartBase parent)
		{
			this.parent = parent ;

			xSampleScale = ySampleScale = 0.0F ;
			// A placeholder rectangle that Draw replaces with the rectangle it is given.
			this.DrawRectanglePix = new Rectangle(0,0,1000,1000) ;
			this.cursors = new CursorMarkers(this);
	
			this.Pen = null;
			this.minSamples = PointF.Empty ;
			this.maxSamples = PointF.Empty ;
			this.minPlotPoint = PointF.Empty ;
			this.maxPlotPoint = PointF.Empty ;
		}

		internal protected DrawPlot(ChartBase parent, PointF[] plotSamples)
			:this(parent, plotSamples, 0F, 0F, 0F, 0F)
		{
		}

		internal DrawPlot(ChartBase parent, PointF[] plotSamples, float xMinSample, 
			float xMaxSample, float yMinSample, float yMaxSample) : this(parent)
		{
			Samples = plotSamples ;
			SetMinMax(xMinSample, xMaxSample, yMinSample, yMaxSample) ;
		}

		internal DrawPlot(ChartBase parent, float[] fXSamples, float[] fYSamples)
			:this(parent, fXSamples, fYSamples, 0F, 0F, 0F, 0F)
		{
		}

		internal protected DrawPlot(ChartBase parent, float[] xSamples, float[] ySamples, float xMinSample, 
			float xMaxSample, float yMinSample, float yMaxSample) : this(parent)
		{
			// X and Y arrays must be the same length, since each index forms one point.
			if (xSamples.Length != ySamples.Length)
				throw new ArgumentException(Language.s_AttemptSetJaggedPlotSamples) ;
		
			// Starting from the extreme float values lets the first sample set both bounds.
			this.minSamples = new PointF(float.MaxValue,float.MaxValue) ;
			this.maxSamples = new PointF(float.MinValue,float.MinValue) ;
		
			plotSamples = new PointF[xSamples.Length] ;
			for (int i = 0 ; i < xSamples.Length ; i++)
			{
				plotSamples[i].X = xSamples[i] ;
				minSamples.X = Min(minSamples.X, plotSamples[i].X) ;
				maxSamples.X = Max(maxSamples.X, plotSamples[i].X) ;
			
				plotSamples[i].Y = ySamples[i] ;
				minSamples.Y = Min(minSamples.Y, plotSamples[i].Y) ;
				maxSamples.Y = Max(maxSamples.Y, plotSamples[i].Y) ;
			}

			SetMinMax(xMinSample, xMaxSample, yMinSample, yMaxSample) ;
		}

		/// <summary>
		/// Equal min and max arguments, such as the zeros passed by the shorter constructors, mean
		/// take the range from the samples themselves; plotSamples must then hold at least one
		/// point.
		/// </summary>
		private void SetMinMax(float xMinSample,float xMaxSample, float yMinSample, float yMaxSample)
		{	
			if (xMinSample == xMaxSample)
			{
				this.xMinValue = plotSamples[0].X ;
				this.xMaxValue = plotSamples[0].X ;
				for (int i = 1 ; i < plotSamples.Length ; i++)
				{
					this.xMinValue = Min(this.xMinValue, plotSamples[i].X) ;
					this.xMaxValue = Max(this.xMaxValue, plotSamples[i].X) ;
				}
				this.maxSamples.X = xMinValue ;
				this.maxSamples.X = xMaxValue ;
			}
			else
				{
				this.xMinValue = xMinSample ;
				this.xMaxValue = xMaxSample ;
			}
	
			if (yMinSample == yMaxSample)
			{
				this.yMinValue = plotSamples[0].Y ;
				this.yMaxValue = plotSamples[0].Y ;
				for (int i = 1 ; i < plotSamples.Length ; i++)
				{
					this.yMinValue = Min(this.yMinValue, plotSamples[i].Y) ;
					this.yMaxValue = Max(this.yMaxValue, plotSamples[i].Y) ;
				}
				this.maxSamples.Y = yMinValue ;
				this.maxSamples.Y = yMaxValue ;
			}
			else
				{
				this.yMinValue = yMinSample ;
				this.yMaxValue = yMaxSample ;
			}	
		}
	
		internal RectangleF DrawRect
		{
			get
			{
				return this.DrawRectanglePix ;
			}
		}

		public float Xmin
		{
			get
			{
				return xMinValue ;
			}
			set
			{
				xMinValue = value ;
			}
		}

		public float Xmax
		{
			get
			{
				return xMaxValue;
			}
			set
			{
				xMaxValue = value ;
			}
		}

		public float Ymin
		{
			get
			{
				return yMinValue ;
			}
			set
			{
				yMinValue = value ;
			}
		}

		public float Ymax
		{
			get
			{
				return yMaxValue ;
			}
			set
			{
				yMaxValue = value ;
			}
		}

		public PointF[] PtSamples
		{
			get
			{
				return samplePoints;
			}
		}

		public ChartBase Parent
		{
			get
			{
				return parent ;
			}
			set
			{
				parent = value ;
			}
		}

		public Pen Pen
		{
			get
			{
				return defaultPen ;
			}
			set
			{
				defaultPen = value ;
			}
		}

		public CursorMarkers CursorMarkers
		{
			get
			{
				return cursors;
			}
		}

		public PointF EndPoint
		{
			get
			{
				PointF endPt = PointF.Empty;
				if (samplePoints !=null)
					endPt = samplePoints[samplePoints.Length-1];
				return endPt;
			}
		}

		public virtual PointF[] Samples
		{
			get
			{
				return this.plotSamples ;
			}
			set
			{
				// An empty array is rejected because SetMinMax reads element zero.
				if (value.Length == 0)
					throw new ArgumentException(Language.s_AttemptSetInvalidArray) ;

				this.plotSamples = new PointF[value.Length] ;

				this.minSamples= new PointF(float.MaxValue,float.MaxValue) ;
				this.maxSamples= new PointF(float.MinValue,float.MinValue) ;
		
				for (int i = 0 ; i < value.Length ; i++)
				{		
					plotSamples[i].X = value[i].X  ;
					minSamples.X = Min(minSamples.X, plotSamples[i].X) ;
					maxSamples.X = Max(maxSamples.X, plotSamples[i].X) ;
			
					plotSamples[i].Y = value[i].Y ;
					minSamples.Y = Min(minSamples.Y, plotSamples[i].Y) ;
					maxSamples.Y = Max(maxSamples.Y, plotSamples[i].Y) ;
				}
				
				// All zeros makes SetMinMax compute the range from the new samples.
				SetMinMax(0,0,0,0);

				// need to update all axes after changing samples
				this.parent.Axes.SetMinMax() ;
			}	
		}
	
		/// <summary>
		/// Given searchValue as X coordinate, find the corresponding Y coordinate
		/// from the set of plotSamples.  If searchValue not an exact match, use
		/// interpolation to find points on either side.  The returned value
		/// can be limited to plotted portion (between bounding axes).
		/// </summary>
		/// <param name="searchValue">X position in plotSamples for which to find Y</param>
		/// <returns>Corresponding Y value of curve fit to plotSamples points</returns>
		private float GetVertSampleValue(float searchValue) 
		{
			// float.MaxValue means no value was given, so the search is skipped and float.MaxValue
			// is returned.
			if (searchValue < float.MaxValue)
			{
				// A linear scan that expects X to rise from one sample to the next; the first
				// bracketing pair wins.
				for (int index = 0 ; index < plotSamples.Length ; index++)
				{
					if (plotSamples[index].X == searchValue)
					{
						return plotSamples[index].Y;
					}
					else if ((index > 0) &&
						(plotSamples[index].X > searchValue) &&
						(plotSamples[index-1].X <= searchValue))
					{
						// let index_1 -> lastPos, index_2 -> index 
						// value positions, compute relative x and y deltas, then
						// use interpolation with searchValue
						int index_1 = index - 1 ;	// index of lastPoint
						int index_2 = index ;	// index of this point
						float xDiff = plotSamples[index_2].X - plotSamples[index_1].X ;
						float yDiff = plotSamples[index_2].Y - plotSamples[index_1].Y ;
						float alpha = searchValue- plotSamples[index_1].X ;
						// With samples (0, 10) and (4, 30), a search of 1 gives 10 + 1 / 4 * 20 =
						// 15.
						float yValue = plotSamples[index_1].Y + (alpha/xDiff * yDiff) ;
		
						// The result is held within the Y range found over the samples.
						if ((yValue >= this.minSamples.Y) &&
							(yValue <= this.maxSamples.Y))
						{
							return yValue ;
						}
						else if (yValue >= this.minSamples.Y)
						{
							return this.maxSamples.Y ;
						}
						else
						{
							return this.minSamples.Y ;
						}
					}				
				}
			}

			// fall here if not found:
			return float.MaxValue ;
		}

		/// <summary>
		/// The same search with X and Y swapped: finds X for a given Y and expects Y to rise
		/// between the bracketing samples.
		/// </summary>
		private float GetHorizSampleValue(float searchValue) 
		{
			if (searchValue < float.MaxValue)
			{
				for (int index = 0 ; index < plotSamples.Length ; index++)
				{
					if (plotSamples[index].Y == searchValue)
					{
						return plotSamples[index].X;
					}
					else if ((index > 0) &&
						(plotSamples[index].Y >= searchValue) &&
						(plotSamples[index-1].Y < searchValue))
					{
						// let index_1 -> lastPos, index_2 -> index 
						// value positions, compute relative x and y deltas, then
						// use interpolation with searchValue
						int index_1 = index - 1 ;	// index of lastPoint
						int index_2 = index ;	// index of this point
						float xDiff = plotSamples[index_2].X - plotSamples[index_1].X ;
						float yDiff = plotSamples[index_2].Y - plotSamples[index_1].Y ;
						float alpha = searchValue - plotSamples[index_1].Y ;
						float xValue = plotSamples[index_1].X +
							(alpha / yDiff * xDiff) ;
		
						if ((xValue >= this.minSamples.X) &&
							(xValue <= this.maxSamples.X))
						{
							return xValue ;
						}
						else if (xValue >= this.minSamples.X)
						{
							return this.maxSamples.X ;
						}
						else
						{
							return this.minSamples.X ;
						}
					}				
				}
			}

			// fall here if not found:
			return float.MaxValue ;
		}
	
		/// <summary>
		/// Prefers the left axis for Y and the bottom axis for X, falling back to right and top;
		/// this requires the parent to be a ChartXY.
		/// </summary>
		private void SetAxis(ref AxisChart xSource, ref AxisChart ySource)
		{

			if (((ChartXY)parent).Axes.LeftAxis!=null)
				ySource = ((ChartXY)parent).Axes.LeftAxis;
			else
				ySource = ((ChartXY)parent).Axes.RightAxis;
	
		
			if (((ChartXY)parent).Axes.BottomAxis!=null)
				xSource = ((ChartXY)parent).Axes.BottomAxis;
			else
				xSource = ((ChartXY)parent).Axes.TopAxis;
		}
	
	
		private void DrawLine(Graphics grfx)
		{
			
			// A single sample is drawn as a zero-length line, since DrawLines needs at least two
			// points.
			if (samplePoints.Length > 1)
				grfx.DrawLines(defaultPen, samplePoints) ;
			else if (samplePoints.Length != 0) 
				grfx.DrawLine(defaultPen, samplePoints[0], samplePoints[0]) ;
		}

		/// <summary>
		/// The first pen seen is kept for all later draws; blue is used when none is given.
		/// </summary>
		private void EnsureDefaultPen(Pen pen)
		{
			if (this.defaultPen == null)
			{
				// no value for color desired, so use default
				if (pen==null)
				{
					this.defaultPen= new Pen(Color.Blue) ;
				}
				else
				{
					this.defaultPen = pen;
				}
			}
		}

		/// <summary>
		/// Enables to transform a X coordinate into a full scale plot sample (exact value of
		/// plot) or a full scale Y value into a X value by calculating it with interpolation. 
		/// </summary>
		/// <param name="searchValue">A value wich you need to find its transformation with a current plot. 
		/// The PointF.X must equal to float.MaxValue if you want to find a X value from his Y associated
		/// or a PointF.Y equal to float.MaxValue if you want to find the Y associated to a X.</param>
		/// <returns>A point where his X or Y value respectly has been found with the help of
		/// PlotSample using interpolation.
		/// </returns>
		public PointF TransformPlotSample(ref PointF searchValue)
		{
			if (!searchValue.IsEmpty)
			{
				// Want to calculate a X value of plot from a Y value
				if (searchValue.X == float.MaxValue)
				{
					searchValue.X = GetHorizSampleValue(searchValue.Y);
				} // Want to calculate a Y value of plot from a X value
				else if (searchValue.Y == float.MaxValue)
				{
					searchValue.Y = GetVertSampleValue(searchValue.X);
				}


				if (plotSamples.Length > 1)
				{
					for (int i = 0; i < plotSamples.Length; i++)
					{
						if ((i > 0) && (plotSamples[i].X >= searchValue.X) &&
							(plotSamples[i - 1].X <= searchValue.X))
						{

							int index_1 = i - 1; // index of lastPoint
							int index_2 = i; // index of this point

							float diffPltX = plotSamples[index_2].X - plotSamples[index_1].X;
							float diffSmpX = samplePoints[index_2].X - samplePoints[index_1].X;
							float diffPltY = plotSamples[index_2].Y - plotSamples[index_1].Y;
							float diffSmpY = samplePoints[index_2].Y - samplePoints[index_1].Y;
							float alphaX = searchValue.X - plotSamples[index_1].X;
							float alphaY = searchValue.Y - plotSamples[index_1].Y;
							float yValue = 0;

							if (diffPltY != 0)
							{
								// A flat segment has no Y difference to divide by, so the pixel Y
								// stays that of the earlier sample.
								yValue = (alphaY / diffPltY) * diffSmpY;
							}

							PointF ptFind = new PointF(samplePoints[index_1].X + (alphaX / diffPltX) * diffSmpX, samplePoints[index_1].Y + yValue);

							// Half the X spacing of the segment picks the nearer of its two
							// samples for the closeness check below.
							float moyX_plt = (plotSamples[i].X - plotSamples[i - 1].X) / 2;

							if (searchValue.X < plotSamples[i - 1].X + moyX_plt)
								i--;

							// The point is returned only when the Y searched for is within 10 data
							// units of the nearer sample.
							if ((searchValue.Y > plotSamples[i].Y - 10) &&
								(searchValue.Y < plotSamples[i].Y + 10))
								return ptFind;
							else
								i++;
						}
					}
				}
				else if (plotSamples[0].X == searchValue.X)
				{
					return new PointF(samplePoints[0].X, samplePoints[0].Y);
				}

			}
			// An empty point means nothing matched or the input was empty.
			return PointF.Empty;

		}

		/// <summary>
		/// Rebuilds the pixel points on every call from the current axis ranges, then draws the
		/// line and the cursor markers.
		/// </summary>
		public virtual void Draw(Graphics grfx,
			RectangleF rectPlots, Pen pen)
		{
			this.DrawRectanglePix = rectPlots;

			float xMin, xMax, yMin, yMax ;
			AxisChart yAxis=null, xAxis=null;

			SetAxis(ref xAxis, ref yAxis);
			EnsureDefaultPen(pen);

			if (plotSamples == null)
				throw new InvalidOperationException(Language.s_AttemptDrawPlotWithoutSamples) ;

			xMin = xAxis.Minimum ;
			xMax = xAxis.Maximum ;
			yMin = yAxis.Minimum ;
			yMax = yAxis.Maximum ;

			// Equal axis minimum and maximum would make these scales infinite.
			this.xSampleScale = this.DrawRectanglePix.Width / (xMax - xMin) ;
			this.ySampleScale = this.DrawRectanglePix.Height / (yMax - yMin) ;

			this.samplePoints = new PointF[this.plotSamples.Length];
			float yBaseReal = this.DrawRectanglePix.Top + this.DrawRectanglePix.Height;

			for (int i = 0 ; i < samplePoints.Length ; i++)
			{
				// Samples outside the axis range are pinned to the plot edge rather than skipped.
				float xPlotValue = Min(plotSamples[i].X, xMax) ;
				xPlotValue = Max(xPlotValue, xMin) ;
				samplePoints[i].X = this.DrawRectanglePix.Left + (xPlotValue - xMin) * xSampleScale ;
		
				float yPlotValue = Min(plotSamples[i].Y, yMax) ;
				yPlotValue = Max(yPlotValue, yMin) ;
				// Pixel Y grows downward, so values are measured up from the rectangle's bottom.
				samplePoints[i].Y = yBaseReal - (yPlotValue - yMin) * ySampleScale ;
			}

			DrawLine(grfx) ;

			// Draw CursorMarkers
			this.CursorMarkers.Draw(grfx, pen) ;	
		}
	
	}
