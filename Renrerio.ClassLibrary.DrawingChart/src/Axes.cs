using System;
using System.Drawing;
using System.Collections;
using Renrerio.ClassLibrary.DrawingChart.Resources.Localization;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// 2D Axes class. It contains all axis. You can have from zero to four axes.
    /// </summary>
    public class Axes
    {

        /// Data structure holding all axis
        protected ArrayList axes;

        /// Chart that own this object.
        private ChartBase parent;

        /// <summary>
        /// Constructor for the 2D chart axes
        /// </summary>
        /// <param name="chartParent"></param>
        internal Axes(ChartBase chartParent)
        {
            // All four side references start null until Add fills them.
            axes = new ArrayList ();
            TopAxis = null;
            BottomAxis = null;
            LeftAxis = null;
            RightAxis = null;
            parent = chartParent;
        }

        /// <summary>
        /// Access to axis at position i.
        /// </summary>
        public AxisChart this[int i]
        {
            get
            {
                // Valid indices run from 0 to Count-1. With no axes, every index throws.
                if(i>=0 && i<=axes.Count-1 )
                    return (AxisChart)axes[i];
                else
                    throw new IndexOutOfRangeException ( Language.s_AttemptRetrieveAxesElement + i.ToString () );
            }
        }

        /// <summary>
        /// Top axis. It could be null if there is not one.
        /// </summary>
        public AxisChart TopAxis{ get; private set; }

        /// <summary>
        /// Bottom axis. It could be null if there is not one.
        /// </summary>
        public AxisChart BottomAxis{ get; private set; }

        /// <summary>
        /// Left axis. It could be null if there is not one.
        /// </summary>
        public AxisChart LeftAxis{ get; private set; }

        /// <summary>
        /// Right axis. It could be null if there is not one.
        /// </summary>
        public AxisChart RightAxis{ get; private set; }


        /// <summary>
        /// Add a new axis. 
        /// </summary>
        /// <param name="axisTitle"></param>
        /// <param name="orient"></param>
        /// <param name="isXaxis"></param>
        /// <param name="nbrMajorTicks"></param>
        /// <param name="nbrMinorTicks"></param>
        /// <returns></returns>
        public AxisChart Add ( string axisTitle, AxisOrientations orient, bool isXaxis, int nbrMajorTicks, int nbrMinorTicks )
        {
            AxisChart axis = new AxisChart ( axisTitle, orient, isXaxis, nbrMajorTicks, nbrMinorTicks );
            Add ( axis );
            return axis;
        }

        /// <summary>
        /// Add a new axis. If the axis orientation represent an axis of same way, this axis is deleted and the new one is inserted in the structure.
        /// </summary>
        /// <param name="axis"></param>
        public void Add ( AxisChart axis )
        {
            //verify that exist an axis of same orientation
            for ( int i = 0; i<axes.Count; i++ )
            {
                if ( ((AxisChart)axes[i]).AxisOrientation == axis.AxisOrientation )
                {
                    axes.RemoveAt ( i );	//delete axis
                    // Add keeps at most one axis per orientation, so the search can stop at the
                    // first match. Stopping right after RemoveAt also avoids the index shift that
                    // removal causes.
                    break;	//work finished
                }
            }
            //add axis
            axes.Add ( axis );
            // The chart parent is set on every added axis, including one that replaces an earlier
            // axis.
            axis.Parent = parent;	//set chart
            //asign value to special axis
            switch ( axis.AxisOrientation )
            {
                case AxisOrientations.Top:
                    TopAxis = axis;
                    break;
                case AxisOrientations.Bottom:
                    BottomAxis = axis;
                    break;
                case AxisOrientations.Left:
                    LeftAxis = axis;
                    break;
                // Any orientation other than Top, Bottom or Left is stored as the right axis.
                default:
                    RightAxis = axis;
                    break;
            }
        }



        /// <summary>
        /// Number of axis allocated.
        /// </summary>
        public int Count
        {
            get
            {
                return axes.Count;
            }
        }

        /// <summary>
        /// Set min and max of all axis
        /// </summary>
        public void SetMinMax ()
        {
            for ( int i = 0; i< axes.Count; i++ )
            {
                AxisChart axis = this[i];
                // Assigning AutoScale to itself is done for the setter's side effect, which
                // recomputes the axis minimum and maximum. Removing this line leaves the ranges
                // stale.
                axis.AutoScale = axis.AutoScale;	//set min max, if change
            }
        }

        /// <summary>
        /// Draw the axes grid.
        /// </summary>
        /// <param name="grfx"></param>
        public void DrawGrid(System.Drawing.Graphics grfx)
        {
            //find axis to draw horizontal line (one that is vertical)
            AxisChart axisVert;
            // The left axis is preferred only when it has major ticks. Otherwise the right axis is
            // used even if it is null, and that case is caught by the check below.
            if ( LeftAxis != null && LeftAxis.MajorTicksCount > 0 )
                axisVert = LeftAxis;
            else
                axisVert = RightAxis;
            //find axis to draw vertical lines
            AxisChart axisHoriz;
            if ( TopAxis != null && TopAxis.MajorTicksCount > 0 )
                axisHoriz = TopAxis;
            else
                axisHoriz = BottomAxis;
            
            // Without an axis on each direction there is no span to bound the grid, so nothing is
            // drawn.
            if ( axisVert != null && axisHoriz != null )
            {
                float xOrg, yOrg, xEnd, yEnd;
                // Horizontal grid lines use the vertical axis's Y extent, and vertical lines use
                // the horizontal axis's X extent.
                yOrg = axisVert.OriginPoint.Y;	//horizontal lines
                yEnd = axisVert.EndPoint.Y;
                xOrg = axisHoriz.OriginPoint.X;	//vertical lines
                xEnd = axisHoriz.EndPoint.X;

                //horizontal lines
                PointF[] pnt = new PointF[2] { new PointF(xOrg, yOrg), new PointF(xEnd, yOrg) };
                // The first and last major labels are skipped, so a line is drawn only at the
                // interior ticks. Each line is one MajorTickGap.Height above the previous one,
                // starting from the origin. For example, 5 labels give 3 lines.
                for ( int i = 1; i<axisVert.MajorTickLabels.Length -1; i++ )
                {
                    pnt = new PointF[2]{ new PointF ( pnt[0].X, pnt[0].Y -axisVert.MajorTickGap.Height ), new PointF ( pnt[1].X, pnt[1].Y -axisVert.MajorTickGap.Height ) };
                    grfx.DrawLine ( Pens.LightGray, pnt[0], pnt[1] );
                }
                //vertical lines
                pnt = new PointF[2] { new PointF(xOrg, yOrg), new PointF(xOrg, yEnd) };
                for ( int i=1; i<= axisHoriz.MajorTicksCount;i++ )
                {
                    // Both endpoints take pnt[0].X plus the gap, so every line stays vertical. The
                    // lines run from yOrg to yEnd, the vertical axis span.
                    pnt = new PointF[2]{ new PointF ( pnt[0].X +axisHoriz.MajorTickGap.Width, pnt[0].Y ), new PointF ( pnt[0].X +axisHoriz.MajorTickGap.Width, pnt[1].Y ) };
                    grfx.DrawLine ( Pens.LightGray, pnt[0], pnt[1] );
                
                }

            }
        }
    }
}
