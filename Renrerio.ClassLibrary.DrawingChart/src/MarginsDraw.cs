/*
 * Holds four chart margins, their unit of measure and the chart they belong to; ChartBase.Margins
 * creates one and keeps it. Values are stored as given, with no range checks, so zero or negative
 * margins are accepted.
 */
using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingChart
{
    public class MarginsDraw
    {
        /// <summary>
        /// Chart passed to the constructor; nothing here checks it for null.
        /// </summary>
        protected ChartBase parent = null;

           // The draw rectangle includes the margins area - just compensate them in the drawing process
        protected RectangleF drawRect = new RectangleF(0, 0, 0, 0);

        // Margins will be stored in whatever UOM is specified
        protected float topMargin = 0;
        protected float bottomMargin = 0;
        protected float leftMargin = 0;
        protected float rightMargin = 0;

        protected UnitOfMeasure unitMeasure = UnitOfMeasure.Inches;

        /// <summary>
        /// Note the argument order left, top, right, bottom; this public constructor always uses
        /// inches, while the internal one takes any UnitOfMeasure.
        /// </summary>
        public MarginsDraw(ChartBase parent, float left, float top, float right, float bottom)
            : this(parent, UnitOfMeasure.Inches, left, top, right, bottom) { }

        internal MarginsDraw(ChartBase parent, UnitOfMeasure unitOM, float left, float top, float right, float bottom)
        {
            this.unitMeasure = unitOM;

            this.topMargin = top;
            this.bottomMargin = bottom;

            this.leftMargin = left;
            this.rightMargin = right;

            this.parent = parent;
        }
        
        // Public Propertys
        public float Top
        {
            get { return this.topMargin; }
            set { this.topMargin = value; }
        }

        public float Bottom
        {
            get { return this.bottomMargin; }
            set { this.bottomMargin = value; }
        }

        public float Left
        {
            get { return this.leftMargin; }
            set { this.leftMargin = value; }
        }

        public float Right
        {
            get { return this.rightMargin; }
            set { this.rightMargin = value; }
        }
    }
}
