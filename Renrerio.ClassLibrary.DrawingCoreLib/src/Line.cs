using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Represents a line to draw on the page.
    /// </summary>
	public class Line : DrawItem, ICloneable {

        #region Instance members

        private bool isVertical;
        private int thickness;
        private DashStyle lineStyle;
        private DesignLocation toLocation;
        private bool fromToStyle; // if true then using from-to point to draw line
        private PointF drawToLocation;

        #endregion Instance members

        #region Constructors

        /// <summary>
        /// Horizontal line constructor
        /// </summary>
        public Line() {
            this.isVertical = false;
            this.thickness = 1;
            this.lineStyle = DashStyle.Solid;
            fromToStyle = false;
            this.wantYHeight = this.wantXContainer = true;
        } // Line()

        /// <summary>
        /// From-to line constructor
        /// </summary>
        public Line(DesignLocation fromLocation, DesignLocation toLocation)
            : this(fromLocation, toLocation, 1, DashStyle.Solid) { }

        /// <summary>
        /// Vertical line constructor
        /// </summary>
        public Line(DesignLocation fromLocation, DesignSize size, bool isVertical)
            : this(fromLocation, size, isVertical, 1, DashStyle.Solid) { }

        /// <summary>
        /// From-to line constructor
        /// </summary>
        public Line(DesignLocation fromLocation, DesignLocation toLocation, int thickness,
                      DashStyle lineStyle) {
            this.designLocationItem = fromLocation;
            this.toLocation = toLocation; 
            this.thickness = thickness;
            this.lineStyle = lineStyle;
            this.fromToStyle = true;
            this.wantYHeight = this.wantXContainer = true;
        } // Line()

        /// <summary>
        /// Vertical line constructor
        /// </summary>
        public Line(DesignLocation fromLocation, DesignSize size, bool isVertical, int thickness,
                      DashStyle lineStyle) {
              this.designLocationItem = fromLocation;
              this.designSizeItem = size; 
              this.isVertical = isVertical;
              this.thickness = thickness;
              this.lineStyle = lineStyle;
              this.fromToStyle = false;
              this.wantYHeight = this.wantXContainer = true;
        } // Line()

        #endregion Constructors

        #region Properties

		/// <summary>
		/// The thickness of line to draw (Get/Set)
		/// </summary>
		public int Thichness {
			get {return thickness;}
			set {thickness = value;}
		}

        /// <summary>
        /// The dash style of line to draw (Get/Set)
        /// </summary>
        public DashStyle LineStyle {
            get { return lineStyle; }
            set { lineStyle = value; }
        }

        #endregion Properties

        #region methods

        /// <summary>
        /// Lays out the line once the base placement succeeds (returns 0); any nonzero result from
        /// the base is passed back unchanged and the grid position is not advanced.
        /// </summary>
        internal override int Layout(Graphics grfx, DocContainerBase container) {
            int ret = base.Layout(grfx, container);
            if (ret == 0) {
                if (fromToStyle) {
                    // The end point is resolved against the same container grid as the start, so
                    // both ends move together when the container shifts.
                    drawToLocation = new PointF(GetXGrid(toLocation, container), GetYGrid(toLocation, container));
                    // DrawRect is the region that needs newline handling
                    DrawRect = new RectangleF(drawRectangle.X, drawRectangle.Y, 0, 0);
                }
                else if (isVertical) {
                    // A vertical line runs down from the start by the item height; its DrawRect
                    // has zero height, so it adds nothing to the newline handling.
                    drawToLocation = new PointF(drawRectangle.X, drawRectangle.Y + Size.Height);
                    // DrawRect is the region that needs newline handling
                    DrawRect = new RectangleF(drawRectangle.X, drawRectangle.Y, 0, 0);
                }
                else { 
                    // A horizontal line runs right by the item width, and its DrawRect height is
                    // the thickness, so a 2-unit line reserves 2 units of row height.
                    drawToLocation = new PointF(drawRectangle.X + Size.Width, drawRectangle.Y);
                    // DrawRect is the region that needs newline handling
                    DrawRect = new RectangleF(drawRectangle.X, drawRectangle.Y, 0, thickness);
                }
                // Advance only after DrawRect is set, since the grid advance reads this item's
                // rectangle.
                this.AdvanceGridPos(container);
            }
            return ret;
        } // Layout()


        /// <summary>
        /// Draw the item to the sheet or page
        /// </summary>
        public override void Draw(Graphics grfx, DocContainerBase drawParent) {
            // A zero or negative thickness is forced to 1 here and written back to the field, so
            // later reads of Thichness also see 1.
            if (thickness <= 0)
                thickness = 1;
            // The pen is created once and reused, so changing thickness or colour after the first
            // draw does not change the pen width; the dash style is reapplied on every draw.
            if (penDrawLine == null)
                penDrawLine = new Pen(ForeColor, thickness);
            penDrawLine.DashStyle = lineStyle;
            grfx.DrawLine(penDrawLine, drawRectangle.Location, this.drawToLocation);
        } // Draw()
        
        #endregion methods

        #region ICloneable Members

        /// <summary>
        /// Clone() is a shallow copy of the Line.
        /// </summary>
        /// <returns></returns>
        public object Clone() {
            // The parameterless constructor leaves fromToStyle false and toLocation unset, so
            // both are copied here to keep a from-to line drawn as a from-to line.
            Line cloned = new Line();
            cloned.isVertical = isVertical;
            cloned.toLocation = toLocation;
            cloned.fromToStyle = fromToStyle;
            cloned.Thichness = thickness;
            cloned.LineStyle = lineStyle;
            Clone(cloned);
            return cloned;
        } // Clone()

        #endregion ICloneable Members       
    
    } // class Line
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
