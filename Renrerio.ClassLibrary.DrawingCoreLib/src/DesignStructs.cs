using System.Linq;
using Renrerio.ClassLibrary.DrawingChart;
using System.Drawing;
using System.Windows.Forms;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    #region

    /// <summary>
    /// Define the current X/Y location in the container.
    /// Location is defined relative (offset) from current position within the parent. YX offset from
    /// (left, top) corner of parent container. Use "DesignUnit.Percentage" location for absolute
    /// location within container.
    /// </summary>
    public struct DesignLocation
    {
        /// <summary>
        /// The unit types choose how Left and Top are read: Inch is measured from the container
        /// origin, InchesCurrent from the container's grid cursor, and any other value is a
        /// percentage of the container.
        /// </summary>
        public DesignUnit XType;            // Left field type
        public float Left;                  // Horizontal Design units relative to parent container (in Inches)
        public DesignUnit YType;            // Top field type
        public float Top;                   // Vertical Design units relative to parent container (in Inches)

        public DesignLocation(DesignUnit xType, float left, DesignUnit yType, float top)
        {
            this.XType = xType;
            this.Left = left;
            this.YType = yType;
            this.Top = top;
        }

        /// <summary>Inches relative to current location.</summary>
        public DesignLocation(float left, float top)
        {
            XType = DesignUnit.InchesOffset;
            this.Left = left;
            YType = DesignUnit.InchesOffset;
            this.Top = top;
        }
    }

    /// <summary>
    /// Define the Item width/height used with best good fit in parent container work area layout.
    /// If the width (x) is less than the remaining space, an item may be placed with this object.
    /// All values are in inches.  The work area layout achieves this rule.
    /// </summary>
    public struct DesignSize
    {
        public DesignUnit XType;            // DesignUnit field
        public DesignUnit YType;            // DesignUnit field
        public float Width;                 // Design Width relative to parent container (in Inches)
        public float Height;                // Design Height relative to parent container (in Inches)

        /// <summary>DesignUnit types (param 1) specify other than Inches</summary>
        public DesignSize(DesignUnit xType, float width, DesignUnit yType, float height)
        {
            this.XType = xType;
            this.Width = width;
            this.YType = yType;
            this.Height = height;
        }

        /// <summary>Set both axis to DesignUnit type and Width height (together)</summary>
        public DesignSize(DesignUnit unitType, float width, float height)
        {
            this.XType = unitType;
            this.Width = width;
            this.YType = unitType;
            this.Height = height;
        }

        /// <summary>Width and Heignt, both in Design offset inches</summary>
        public DesignSize(float width, float height)
        {
            this.XType = DesignUnit.InchesOffset;
            this.Width = width;
            this.YType = DesignUnit.InchesOffset;
            this.Height = height;
        }

        /// <summary>Set both axis to DesignUnit type and 0 Width, 0 Height</summary>
        public DesignSize(DesignUnit unitType)
        {
            this.XType = unitType;
            this.Width = 0f;
            this.YType = unitType;
            this.Height = 0f;
        }
    }

    /// <summary>
    /// Define Item rectangle values.  Contains just properties.  Methods are in DrawRect class.
    /// </summary>
    public struct DesignRect
    {
        private UnitOfMeasure unitType;     // Default unit of measure
        private PointF location;            // Top Left location relative to parent
        private SizeF size;                 // Width, Height

        public DesignRect(UnitOfMeasure unitType)
        {
            this.unitType = unitType;
            // The far-off location shows the rectangle hasn't been placed yet. The parent's Layout
            // must set it before Draw.
            location = new PointF(-10000f, -10000f);    // Set in Layout by parent prior to Draw
            size = new SizeF(0f, 0f);
        }

        public DesignRect(UnitOfMeasure unitType, float width, float height)
        {
            this.unitType = unitType;
            location = new PointF(-10000f, -10000f);    // Set in Layout by parent prior to Draw
            size = new SizeF(width, height);
        }

        public DesignRect(UnitOfMeasure unitType, float left, float top, float width, float height)
        {
            this.unitType = unitType;
            location = new PointF(left, top);
            size = new SizeF(width, height);
        }
    }
    #endregion
}
