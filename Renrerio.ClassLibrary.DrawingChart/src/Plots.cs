namespace Renrerio.ClassLibrary.DrawingChart;

using System;
using System.Collections;
using System.Drawing;
using static System.Math;

using Resources.Localization;


	/// <summary>
	/// This class manages all plot buffer created for the Renrerio graph.
	/// </summary>
	public class Plots
	{
		ChartBase parent ;
		ArrayList plots ;
	
		internal Plots(ChartBase chartPar)
		{
			this.plots = new ArrayList() ;
			this.parent = chartPar ;
		}	
		/// <summary>
		/// Allow getting a plot created on the graph.
		/// </summary>
		public DrawPlot this[int i]
		{
			get
			{
				if (i >= 0 && i < this.plots.Count)
					return (DrawPlot)this.plots[i] ;
				else
				throw new IndexOutOfRangeException( Language.s_AttemptRetrievePlot + i.ToString()) ;
			}
		}

		/// <summary>
		/// Create a new plot, with the given samples. The range of the plot is determined by the parameters
		/// in the creation of the graph, and is not displayed. This allow a consistant scrolling of the plots,
		/// when you are using a scrollbar for exemple. 
		/// </summary>
		/// <param name="fXSamples">X samples list.</param>
		/// <param name="fYSamples">Y samples list.</param>
		public DrawPlot Add(float[] fXSamples, float[] fYSamples)
		{
			DrawPlot newPlot = new DrawPlot(this.parent, fXSamples, fYSamples) ;
			this.plots.Add(newPlot) ;
			// The axes are refreshed after every add so they cover the new plot.
			parent.Axes.SetMinMax();
		
			return newPlot ;
		}

		/// <summary>
		/// Remove all plots from this sequence.
		/// </summary>
		public void Clear()
		{
			this.plots.Clear() ;
		}

		/// <summary>
		/// Give the number of plots added on the graph.
		/// </summary>
		public int Count
		{
			get
			{
				return this.plots.Count ;
			}
		}

		/// <summary>
		/// Resets the minimum and maximum in the associates axes.
		/// </summary>
		public void SetMinMax()
		{
			float i = 0;
			DrawPlot plot;
			float ymin, ymax, xmin, xmax ;
			xmax = i;
			xmin = i;
			ymax = i;
			ymin = i;

			for (i = 0; i < plots.Count; i++)
			{
				plot = (DrawPlot)plots[(int)i];
				if (i == 0)
				{
					ymin = plot.Ymin ;
					ymax = plot.Ymax ;
					xmin = plot.Xmin ;
					xmax = plot.Xmax ;
				}
				else
				{
					ymin = Min(ymin, plot.Ymin) ;
					ymax = Max(ymax, plot.Ymax) ;
					xmin = Min(xmin, plot.Xmin) ;
					xmax = Max(xmax, plot.Xmax) ;
				}
			}

			for (i=0 ; i < plots.Count ; i++)
			{
				plot = (DrawPlot)plots[(int)i] ;
				plot.Xmin = xmin ;
				plot.Xmax = xmax ;
				plot.Ymin = ymin ;
				plot.Ymax = ymax ;
			}
		}

		public void Draw(Graphics grfx,
			RectangleF rectPlots, Pen pen)
		{
			// Plots are drawn in the order they were added, so later ones paint over earlier ones.
			foreach (var plot in plots)
				((DrawPlot)plot).Draw(grfx, rectPlots, pen) ;
		}

	}
