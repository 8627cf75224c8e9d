using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    #region

    /// <summary>
    /// All printable items derive from this:
    /// A DocContainerBase parent contains collection of DrawItem items.
    /// Use its Clone() method to construct any items which implemented this and/or "DrawItem" interface.
    /// A DrawItem may be "grid positioned" which uses the containers like "cells" in a table, using the
    /// parents "next grid position".
    /// </summary>
    public abstract class DrawItem
    {
        #region Variables
        private const string CDRAWITEM = "DrawItem";
        private const string CDOCCONTAINERBASE = "DocContainerBase";
        private const string CARIALFONT = "Arial";

        protected DesignLocation designLocationItem;          // X, Y for container or item origin
        protected DesignSize designSizeItem;                  // Initial width and height
        protected object parentDrawItem;                      // Layout, Draw uses for coord units (in/mm) and header, footer
        protected Halign horizontalAlign;                    // Horizontal alignment Left, Center, Right (default left)
        protected Valign verticalAlign;                      // Vertical alignment Top, Middle, Bottom (default Top)
        /// <summary>
        /// Empty means unset, and the getters then walk the parent chain.
        /// </summary>
        protected Color backgroundColor;                      // Background color, use to indicate selected item (default: empty)
        protected Color foregroundColor;                      // Text/Line color (default: parent, else SystemColors.ControlText)
        protected Image backImage;                            // Optional background image
        protected BorderObject borderDefinition;              // Lines around item (box item nulls left-right field lines)
        protected string defaultFontFace;                     // Name of font family used to cteate local font (default parent, else Arial)
        /// <summary>
        /// The sentinel -1 for size and style means inherit from the parent. Any value of zero or
        /// more is used as given.
        /// </summary>
        protected float defaultFontSize;                      // Font size (default -1 for parent size, else 10)
        protected int defaultFontStyle;                       // Regular, Blod, Italic,... same a Fonts.FontStyle (default parent, else regular)
        protected Color defaultFontColor;                     // Use alternate color from foreground (default parent)

        protected FontDrawStyle optionFontDrawStyle;          // Use alternate to DefaultFont face, size, style, foreground
        protected bool isGridPosItem;                         // True=Grid pos item, false=Absolute x/j Pos (only for PageHeader/Footer)
        protected bool wantYHeight;                           // Request new line after this item (i.e. LF) - within a container only
        protected bool wantXContainer;                        // Request new page or table cell after this item (i.e. CR) - page only
        protected RectangleF drawRectangle;                   // Set by li item during layout (X, Y, Width, Height)
        protected Font defaultFont;                           // Font drawer used with current settings
        protected Brush defaultFontBrush;                     // Font brush, e.g. use to set color
        protected Pen penDrawLine;                            // Pen drawer, e.g. used to draw an underline
        protected Brush backgroundBrush;                      // Background color or image brush
        #endregion Variables

        /// <summary>
        /// Default item placed at the current grid position of its container.
        /// </summary>
        protected DrawItem()
        {
            Initialize();
            // InchesCurrent with a 0 offset places the item exactly at the container's grid
            // cursor, which is what makes it flow in sequence.
            designLocationItem = new DesignLocation(DesignUnit.InchesCurrent, 0f, DesignUnit.InchesCurrent, 0f);
            this.DesignSize = new DesignSize(DesignUnit.InchesOffset, 0f, DesignUnit.InchesOffset, 0f);
        }

        /// <summary>
        /// Container item always "Grid postitions" but we setup so we can push the location wherever within the layer.
        /// This constructor is so we can push next page later in Layout.
        /// </summary>
        /// <param name="designLocation">XY Location</param>
        /// <param name="designSize">WH Size</param>
        protected DrawItem(DesignLocation designLocation, DesignSize designSize)
        {
            // Initialize runs first, so the given location and size override its defaults.
            Initialize();
            designLocationItem = designLocation;
            designSizeItem = designSize;
        }

        //////////////////////////////////////////////
        // Public Properties
        //////////////////////////////////////////////

        #region Item Properties (several useful in construction, many internal)

        /// <summary>X, Y, Height Width drawing rectangle, available after this object has completed Layout</summary>
        internal RectangleF DrawRect { get { return drawRectangle; } set { drawRectangle = value; } }

        /// <summary>Is this item placed within the container grid rather than at an absolute location.
        /// This property is set internally.
        /// </summary>
        public bool IsGridItem { get { return isGridPosItem; } set { isGridPosItem = value; } }

        /// <summary>After drawing this item, advance the container cursor carriage return - parent page/page-table or table cell
        /// for following typical containers like: pages, page header/footer,
        /// </summary>
        public bool WantLF { get { return wantYHeight; } set { wantYHeight = value; } }

        /// <summary>After drawing this item, advance the container cursor to new line, - typically parent container table-page or page-table cell</summary>
        public bool WantCR { get { return wantXContainer; } set { wantXContainer = value; } }

        /// <summary>Shortcut to set both WantLF and WantCR to value within the layer parent and within table cell </summary>
        public bool WantBreak { get { return wantYHeight && wantXContainer; } set { wantYHeight = wantXContainer = value; } }

        //////////////////////////////////////////////
        // DrawItems available on all item types
        //////////////////////////////////////////////

        /// <summary>Horizontal Alignment of text within drawing rect parent page, page table, page table cell
        /// or header/footer</summary>
        public Halign Halign { get { return horizontalAlign; } set { horizontalAlign = value; } }

        /// <summary>Vertical Alignment of text within drawing rect parent page, page table, page table cell
        /// or header/footer. If parent page, user ignores/overrides this value to place next item.</summary>
        public Valign Valign { get { return verticalAlign; } set { verticalAlign = value; } }

        /// <summary>Background color.  Empty if unset </summary>
        public Color BackColor
        {
            get
            {
                if (!backgroundColor.IsEmpty)
                    return backgroundColor;
                return Color.Empty;
            }
            set { backgroundColor = value; }
        }

        /// <summary>Forground color.  Value may come from parent if unset </summary>
        public Color ForeColor
        {
            get
            {
                if (!foregroundColor.IsEmpty)
                    return foregroundColor;

                for (object item = parentDrawItem; item != null; )
                {
                    // The match is on the immediate base type name, so only classes derived
                    // directly from DrawItem or DocContainerBase are followed. Deeper subclasses
                    // end the walk and get the default.
                    switch (item.GetType().BaseType.Name)
                    {
                        case CDRAWITEM:
                            if (!((DrawItem)item).ForeColor.IsEmpty)
                                return ((DrawItem)item).ForeColor;
                            else
                                item = ((DrawItem)item).Parent;
                            break;
                        case CDOCCONTAINERBASE:
                            if (!((DocContainerBase)item).ForeColor.IsEmpty)
                                return ((DocContainerBase)item).ForeColor;
                            else
                                item = ((DocContainerBase)item).Parent;
                            break;
                        default:
                            item = null;
                            break;
                    }
                }
                // With no colour set anywhere up the chain, the system control text colour is
                // used.
                return SystemColors.ControlText;
            }
            set { foregroundColor = value; }
        }

        /// <summary>Draw border around item.  The bounds happen around text if this precedes text item.
        /// Note that if Bounds is true, the item must specify "DesignUnit.Percentage" for its bounds.
        /// </summary>
        public BorderObject Border
        {
            get { return borderDefinition; }
            set
            {
                borderDefinition = value;
                if (borderDefinition != null)
                    borderDefinition.Parent = this;
            }
        }
        #endregion Item Properties

        #region Item Properties (useful in custom constructors)
        /// <summary>Expected size of this item.  If width is 0, column remainder fills in. If height is 0, "use any height".
        /// Default DesignUnit is DesignUnit.Inch.  Default decimal (=0) is in inches (DesignUnit.Inch).  Use DesignUnit.mm
        /// to distinguish millimeters.  Use DesignUnit.Percentage (DesignUnit.P) to specify percentage of parent container.
        /// </summary>
        public DesignSize DesignSize { get { return designSizeItem; } set { designSizeItem = value; } }
        #endregion Item Properties

        #region Item Properties (used internally)

        /// <summary>FontFace - Draw with saved font handle,
        /// </summary>
        public string FontFace
        {
            get
            {
                if (string.IsNullOrEmpty(defaultFontFace))
                {
                    // Each level's FontFace getter resolves its own parents recursively. A parent
                    // of any other type stops the walk with Arial.
                    for (object item = parentDrawItem; item != null; )
                    {
                        string fontFace = string.Empty;
                        switch (item.GetType().BaseType.Name)
                        {
                            case CDRAWITEM:
                                if (!string.IsNullOrEmpty(((DrawItem)item).FontFace))
                                    fontFace = ((DrawItem)item).FontFace;
                                item = ((DrawItem)item).parentDrawItem;
                                break;
                            case CDOCCONTAINERBASE:
                                if (!string.IsNullOrEmpty(((DocContainerBase)item).FontFace))
                                    fontFace = ((DocContainerBase)item).FontFace;
                                item = ((DocContainerBase)item).Parent;
                                break;
                            default:
                                fontFace = CARIALFONT;
                                break;
                        }
                        if (!string.IsNullOrEmpty(fontFace)) return fontFace;
                    }
                    return CARIALFONT; // Arial Default
                }
                return defaultFontFace;
            }
            set { defaultFontFace = value; }
        }

        /// <summary>Font Size - Draw with saved font handle, 
        /// </summary>
        public float FontSize
        {
            get
            {
                if (defaultFontSize < 0f)
                {
                    for (object item = parentDrawItem; item != null; )
                    {
                        float fontSize = -1f;
                        switch (item.GetType().BaseType.Name)
                        {
                            case CDRAWITEM:
                                if (((DrawItem)item).FontSize >= 0f)
                                    fontSize = ((DrawItem)item).FontSize;
                                item = ((DrawItem)item).parentDrawItem;
                                break;
                            case CDOCCONTAINERBASE:
                                if (((DocContainerBase)item).FontSize >= 0f)
                                    fontSize = ((DocContainerBase)item).FontSize;
                                item = ((DocContainerBase)item).Parent;
                                break;
                            default:
                                fontSize = 10f;
                                break;
                        }
                        if (fontSize >= 0f) return fontSize;
                    }
                    if (defaultFontSize < 0f)
                        return 10f;
                }
                return defaultFontSize;
            }
            set
            {
                // The cached font is dropped only when the size really changes, so the next Font
                // access rebuilds it. The cached brush and pen are not affected.
                if (defaultFontSize != value)
                {
                    defaultFontSize = value;
                    if (defaultFont != null)
                    {
                        defaultFont.Dispose();
                        defaultFont = null;
                    }
                }
            }
        }

        /// <summary>FontStyle - Draw with saved font handle</summary> 
        public FontStyle FontStyle
        {
            get
            {
                if (defaultFontStyle >= 0)
                    return (FontStyle)defaultFontStyle;

                // Only DrawItem parents are checked here, and their raw style field is read. A
                // DocContainerBase parent ends the walk with Regular.
                for (object item = parentDrawItem; item != null; )
                {
                    if (item.GetType().BaseType.Name == CDRAWITEM)
                    {
                        if (((DrawItem)item).defaultFontStyle >= 0)
                            return (FontStyle)((DrawItem)item).defaultFontStyle;
                        else
                            item = ((DrawItem)item).parentDrawItem;
                    }
                    else
                        item = null;
                }
                return FontStyle.Regular;
            }
            set
            {
                if (defaultFontStyle != (int)value)
                {
                    defaultFontStyle = (int)value;
                    if (defaultFont != null)
                    {
                        defaultFont.Dispose();
                        defaultFont = null;
                    }
                }
            }
        }

        /// <summary>Font drawing color (applies to DrawRectString, DrawString, DrawLine, DrawLines)</summary> 
        public Color FontColor
        {
            get
            {
                if (!defaultFontColor.IsEmpty)
                    return defaultFontColor;

                for (object item = parentDrawItem; item != null; )
                {
                    switch (item.GetType().BaseType.Name)
                    {
                        case CDRAWITEM:
                            if (!((DrawItem)item).FontColor.IsEmpty)
                                return ((DrawItem)item).FontColor;
                            else
                                item = ((DrawItem)item).Parent;
                            break;
                        case CDOCCONTAINERBASE:
                            if (!((DocContainerBase)item).FontColor.IsEmpty)
                                return ((DocContainerBase)item).FontColor;
                            else
                                item = ((DocContainerBase)item).Parent;
                            break;
                        default:
                            item = null;
                            break;
                    }
                }
                // With no font colour anywhere up the chain, the text falls back to the resolved
                // foreground colour.
                return ForeColor;
            }
            set { defaultFontColor = value; }
        }

        /// <summary>Shared Font drawing style.  If this is set, individual settings are ignored.</summary>
        public FontDrawStyle FontDrawStyle { get { return optionFontDrawStyle; } set { optionFontDrawStyle = value; } }

        #endregion Item Properties

        #region Internal Construction Properties

        /// <summary>Use this handle. Font, Brush, Pen</summary> 
        internal Font Font
        {
            get
            {
                // A shared FontDrawStyle is returned without being cached, so a style assigned
                // later still takes effect. A font built locally stays cached until size or style
                // changes.
                if (defaultFont == null)
                {
                    if (optionFontDrawStyle == null)
                        defaultFont = new Font(FontFace, FontSize, FontStyle);
                    else
                        return optionFontDrawStyle.Font;
                }
                return defaultFont;
            }
        }

        /// <summary>Use this handle. Font, Brush, Pen</summary> 
        internal Brush FontBrush
        {
            get
            {
                if (defaultFontBrush == null)
                {
                    // An explicit local colour takes precedence over the shared style's brush.
                    // Without one, an inherited colour is captured once and cached, so later
                    // parent changes don't reach it.
                    if (defaultFontColor.IsEmpty)
                    {
                        if (optionFontDrawStyle == null)
                            defaultFontBrush = new SolidBrush(FontColor);
                        else
                            return optionFontDrawStyle.FontBrush;
                    }
                    else
                        defaultFontBrush = new SolidBrush(defaultFontColor);
                }
                return defaultFontBrush;
            }
        }

        /// <summary>Use this handle. Font, Brush, Pen</summary> 
        internal Pen Pen
        {
            get
            {
                // The pen is built once from the resolved ForeColor. Later colour changes don't
                // update it.
                if (penDrawLine == null)
                    penDrawLine = new Pen(ForeColor, 1f);
                return penDrawLine;
            }
        }

        /// <summary>Actual draw Size X, Y determined during Layout. 
        /// </summary> 
        internal SizeF Size { get { return drawRectangle.Size; } }

        /// <summary>Parent container.  This property is set interally during layout.</summary>
        internal object Parent { get { return parentDrawItem; } set { parentDrawItem = value; } }

        #endregion Internal Construction Properties

        //////////////////////////////////////////////
        // Public Methods
        //////////////////////////////////////////////

        /// <summary>Invoke this method to paint this object content to graphics</summary>
        /// <param name="grfx">Graphics handle used to paint contents</param>
        /// <param name="drawParent">Parent item of this item (i.e. container)</param>
        public abstract void Draw(Graphics grfx, DocContainerBase drawParent);

        //////////////////////////////////////////////
        //  Layout Support (simplify processing)
        //////////////////////////////////////////////
        #region Layout Support Methods
        protected static void AdvanceGridPos(DocContainerBase container, RectangleF layoutArea)
        {
            container.GridPos = layoutArea;
        }


        /// <summary>Sample: Resolve initial point of drawing item.  If grid item, resolve based on design and grid rule.
        /// If not grid item, resolve based on design layout coordinates.</summary>
        /// <param name="designLocation">Design location of the item</param>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>X coordinate of the item within the container</returns>
        internal static float GetXGrid(DesignLocation designLocation, DocContainerBase container)
        {
            float xGrid;

            // Inch is absolute within the container. InchesCurrent is relative to the grid cursor.
            // Anything else is a percentage of the width. For example, Left = 25 in a container
            // 600 wide starting at X = 100 gives X = 250.
            if (designLocation.XType == DesignUnit.Inch)
                xGrid = container.DrawRect.X + designLocation.Left;
            else if (designLocation.XType == DesignUnit.InchesCurrent)
                xGrid = container.GridPos.X + designLocation.Left;
            else // percentage field width
                xGrid = container.DrawRect.X + (container.DrawRect.Width * (designLocation.Left / 100f));
            return xGrid;
        }

        /// <summary>Sample: Resolve initial point of drawing item.  If grid item, resolve based on design and grid rule.
        /// If not grid item, resolve based on design layout coordinates.</summary>
        /// <param name="designLocation">Design location of the item</param>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Y coordinate of the item within the container</returns>
        internal static float GetYGrid(DesignLocation designLocation, DocContainerBase container)
        {
            float yGrid;

            if (designLocation.YType == DesignUnit.Inch)
            {
                yGrid = container.DrawRect.Y + designLocation.Top;
                // An absolute or percentage Y starts a new line measurement, so the running line
                // height is reset.
                container.LineHeight = 0f;
            }
            else if (designLocation.YType == DesignUnit.InchesCurrent)
                yGrid = container.GridPos.Y + designLocation.Top;
            else // percentage field height
            {
                yGrid = container.DrawRect.Y + (container.DrawRect.Height * (designLocation.Top / 100f));
                container.LineHeight = 0f;
            }
            return yGrid;
        }
        #endregion Layout Support Methods

        //////////////////////////////////////////
        #region Internal Operations
        //////////////////////////////////////////

        /// <summary>
        /// Initializes the default settings of this item.
        /// </summary>
        private void Initialize()
        {
            horizontalAlign = Halign.Left;
            verticalAlign = Valign.Top;
            backgroundColor = Color.Empty;
            foregroundColor = Color.Empty;
            backImage = null;
            borderDefinition = null;
            defaultFontFace = string.Empty;
            defaultFontSize = -1f;
            defaultFontStyle = -1;
            defaultFontColor = Color.Empty;
            optionFontDrawStyle = null;
            isGridPosItem = true;
            wantYHeight = false;     // Do not advance vertically within sequential containers.
            wantXContainer = false;  // Keep all items on the same container row.
            drawRectangle = new RectangleF(0f, 0f, 0f, 0f);
            defaultFont = null;
            defaultFontBrush = null;
            penDrawLine = null;
            backgroundBrush = null;
            parentDrawItem = null;
        }

        /// <summary>
        /// Copies (deep copy) this object to a new instance (inherited from ICloneable interface)
        /// The new instance created should contain the same data as the original instance.  All other
        /// set/Get properties should be performed to make changes to the object.
        /// </summary>
        /// <param name="clonedItem">New object instance created from the orignal.  Cast to "DrawItem"</param>
        internal void Clone(DrawItem clonedItem)
        {
            clonedItem.designLocationItem = designLocationItem;
            clonedItem.designSizeItem = designSizeItem;
            // Parent, back image and border are copied by reference, so the clone shares them with
            // the original.
            clonedItem.parentDrawItem = parentDrawItem;
            clonedItem.horizontalAlign = horizontalAlign;
            clonedItem.verticalAlign = verticalAlign;
            clonedItem.backgroundColor = backgroundColor;
            clonedItem.foregroundColor = foregroundColor;
            clonedItem.backImage = backImage;
            clonedItem.borderDefinition = borderDefinition;
            // A null defaultFontFace is copied as null. Initialize sets it to an empty string, but
            // the public FontFace setter can store null.
            clonedItem.defaultFontFace = defaultFontFace == null ? null : (string)defaultFontFace.Clone();
            clonedItem.defaultFontSize = defaultFontSize;
            clonedItem.defaultFontStyle = defaultFontStyle;
            clonedItem.defaultFontColor = defaultFontColor;
            if (optionFontDrawStyle != null)
                clonedItem.optionFontDrawStyle = (FontDrawStyle)optionFontDrawStyle.Clone();
            clonedItem.isGridPosItem = isGridPosItem;
            clonedItem.wantYHeight = wantYHeight;
            clonedItem.wantXContainer = wantXContainer;
            clonedItem.drawRectangle = drawRectangle;
            if (defaultFont != null)
                clonedItem.defaultFont = (Font)defaultFont.Clone();
            if (defaultFontBrush != null)
                clonedItem.defaultFontBrush = (Brush)defaultFontBrush.Clone();
            if (penDrawLine != null)
                clonedItem.penDrawLine = (Pen)penDrawLine.Clone();
            if (backgroundBrush != null)
                clonedItem.backgroundBrush = (Brush)backgroundBrush.Clone();
        }
        ///////////////////////////////////////////////////////////////
        #region Layout Support

        /// <summary>
        /// Layout items (invoked from paint handler) X,Y Sequential of placement drawing rectangle within layout "fields"
        /// </summary>
        /// <param name="grfx">Graphics device content for painting</param>
        /// <param name="container">Sequential Container of this item, e.g. cell</param>
        /// <returns>Character position in text item where page break occurred.  0 advance element to newpage</returns>
        internal virtual int Layout(Graphics grfx, DocContainerBase container)
        {
            // A non-grid item gets a zero rectangle here and reports no page break. Placing it is
            // left to the derived type.
            int pagePosition = 0;

            // setup initial rectangle
            drawRectangle = new RectangleF(0f, 0f, 0f, 0f);

            if (isGridPosItem)
            {
                drawRectangle.X = this.GetXGrid(container);
                drawRectangle.Y = this.GetYGrid(container);
                pagePosition = ResolveSize(container);
            }
            return pagePosition;
        }

        /// <summary>Sample: Resolve the size (width/height) of a drawn item. 
        /// Most items typically use this sample code for width/midth resolution within Layout method of each item.
        /// </summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Next position in container area.  -2 go to next lower row, page overflow</returns>
        private int ResolveSize(DocContainerBase container)
        {
                int breakPos = 0;

            if (isGridPosItem)
            {
                // Set a width based on remaining width, design width or remaining drawing area
                // if you can and wish.  RectangleF.Width setting is indicating current width dimension,
                // i.e. drawRectangle.Right;  not requested grid cell width, e.g. this.GetWidthGrid(container)            
                drawRectangle.Width = this.GetWidthGrid(container);

                if (this.designLocationItem.XType == DesignUnit.InchesCurrent)
                {

                    // The comparison uses floor values, so a fractional overrun under one unit
                    // doesn't wrap the item. A wrapping item moves to a new row just below the
                    // last laid-out content, or to the container top when the container is empty.
                    if (Math.Floor(drawRectangle.Right) > Math.Floor(container.DrawRect.Right))
                    {
                        RectangleF rect = (container.Contents_.Count > 0 ? container.Contents_[container.Contents_.Count - 1].DrawRect :
                            new RectangleF(container.DrawRect.X, container.DrawRect.Y, container.DrawRect.Width, 0f));
                        container.GridPos = new RectangleF(container.DrawRect.X, rect.Y + rect.Height, container.DrawRect.Width,
                                container.DrawRect.Y + container.DrawRect.Height - (rect.Y + rect.Height));
                        // reset initial rectangle of the request
                        drawRectangle.X = this.GetXGrid(container);
                        // X, Y and width are worked out again against the new row, because they
                        // depended on the old cursor.
                        drawRectangle.Y = this.GetYGrid(container);
                        drawRectangle.Width = this.GetWidthGrid(container);
                    }
                }

                // Set a height based on remaining height, design height or remaining drawing area
                // if you can and wish.  RectangleF.Height setting is indicating next height dimension,
                // i.e. drawRectangle.Right; not requested grid cell width, e.g. this.GetHeightGrid(container)
                drawRectangle.Height = this.GetHeightGrid(container);

                if (this.designLocationItem.YType == DesignUnit.InchesCurrent)
                {
                    // When the bottom passes the container bottom, -2 is returned. Document treats
                    // that as a request to back up to earlier text and move to a new page.
                    if (Math.Floor(drawRectangle.Bottom) > Math.Floor(container.DrawRect.Bottom))
                        breakPos = -2;
                }
            }
            return breakPos;
        }


        /// <summary>Sample: Advance grid position for next container</summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        protected void AdvanceGridPos(DocContainerBase container)
        {
            // Define the next grid position to be returned to the parent container.
            // If X, Y not explicity scanned, assume coutainer scanning to the right.
            RectangleF pos = new RectangleF(drawRectangle.X + drawRectangle.Width, drawRectangle.Y, 0, 0);
            // Passing the right edge forces both the line feed and the carriage return, even when
            // neither was requested, so the cursor never stays outside the container.
            if (this.WantLF || pos.X >= container.Location.X + container.Size.Width)
            {
                pos.Y += drawRectangle.Height;
            }
            if (this.WantCR || pos.X >= container.Location.X + container.Size.Width)
            {
                pos.X = container.Location.X;
            }
            // place holder till parents limit rectangle is pushed to next row just visible. 
            pos.Size = new SizeF(container.Location.X + container.Size.Width - pos.X, drawRectangle.Height);

            container.GridPos = pos;
        }

        /// <summary>Sample: Layout the next row in the cell conents.(RectangeF)System.Drawing.Rectangle.
        /// Text and Container items override this method.
        /// </summary>
        /// <param name="container">Container parent of this item (e.g. page for a table handle)</param>
        /// <param name="layoutArea">PointF (x, y) and SizeF (width, height) of table container and follow on items</param>
        /// <param name="lineHeight">Next row height, e.g. typically 12</param>
        internal void AdvanceNextLine(DocContainerBase container, float lineHeight, ref RectangleF layoutArea)
        {
            layoutArea.Y += lineHeight;
            layoutArea.Height -= lineHeight;

            if (this.IsGridItem)
            {
                // An explicitly sized item keeps its column, so the next line starts under it.
                // Otherwise the next line starts again at the container's left edge.
                if (designSizeItem.XType == DesignUnit.Percentage || designSizeItem.Width != 0f)
                {
                    // adjust remaining position in space to the container width provided
                    layoutArea.X = drawRectangle.X;
                    layoutArea.Width = (container.DrawRect.Left + container.DrawRect.Width) - drawRectangle.Left;
                }
                else
                {
                    // adjust next position to the container left starting position
                    layoutArea.X = container.DrawRect.X;
                    layoutArea.Width = container.DrawRect.Width;
                }
            }
        }

        /// <summary>Resolve the X position of this item within the container from its design location.</summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>X coordinate of the item</returns>
        internal float GetXGrid(DocContainerBase container)
        {
            return GetXGrid(designLocationItem, container);
        }

        /// <summary>Resolve the Y position of this item within the container from its design location.</summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Y coordinate of the item</returns>
        internal float GetYGrid(DocContainerBase container)
        {
            return GetYGrid(designLocationItem, container);
        }
        #endregion Layout Support

        #region Support Methods
        ///////////////////////////////////////////////////////////////
        // Get Position Methods:  Get an item position and size, e.g. Width/Height, X/Y
        ///////////////////////////////////////////////////////////////

        /// <summary>
        /// Get explicit width specfied by current item length requested if specified
        /// 'Design' value specified in width will overwrite rest of page if the amount is specified.
        /// </summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Explicit requested item width: )0 if not specified</returns>
        protected float GetExplicitWidth(DocContainerBase container)
        {
            float explicitWidth = 0f;
            if (designSizeItem.Width > 0f)
            {
                if (designSizeItem.XType == DesignUnit.Percentage)
                {
                    // Set a width of text, or percentage from width container
                    explicitWidth = container.DrawRect.Width * (designSizeItem.Width / 100f);
                }
                else
                    explicitWidth = designSizeItem.Width;
            }
            // The explicit width is capped at the container width, so a percentage over 100 or a
            // too-large inch value can't overflow it.
            if (explicitWidth > container.DrawRect.Width)
                explicitWidth = container.DrawRect.Width;
            return explicitWidth;
        }
        /// <summary>
        /// Get explicit width specfied by current item length requested if specified
        /// 'Design' value specified in width will overwrite rest of page if the amount is specified.
        /// </summary>
        /// <param name="containerWidth">Parent container width this item will be drawn into</param>
        /// <returns>Explicit requested item width: )0 if not specified</returns>
        protected internal float GetExplicitWidth(float containerWidth)
        {
            float explicitWidth = 0f;
            if (designSizeItem.Width > 0f)
            {
                if (designSizeItem.XType == DesignUnit.Percentage)
                {
                    // Set a width of text, or percentage from width container
                    explicitWidth = containerWidth * (designSizeItem.Width / 100f);
                }
                else if (designSizeItem.XType == DesignUnit.InchesCurrent)
                    explicitWidth = 0f;
                else
                    explicitWidth = designSizeItem.Width;
            }
            if (explicitWidth > containerWidth)
                explicitWidth = containerWidth;
            return explicitWidth;
        }

        /// <summary>
        /// Get remaining width supplied by container for this item (i.e. remaining cell width) or rest of page width)
        /// </summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Width of remainder of page.  ) For explicit amount see GetExplicitWidth) Text overrides this.</returns>
        protected float GetWidthGrid(DocContainerBase container)
        {
            float gridWidth = this.GetExplicitWidth(container);
            if (gridWidth == 0f)
            {   // default - rest of page width for grid layout items (othewise use GetExplicitWidth, or drawRect.Right1
                // The default width runs from the item's left edge to the container's right edge.
                // DrawRect.X must already be set before this is called.
                gridWidth = (container.DrawRect.X + container.DrawRect.Width) - drawRectangle.Left;
            }
            return gridWidth;
        }

        /// <summary>
        /// Get explicit Height specfied by current item length requested if specified.
        /// 'Design' value specified in width will overwrite rest of page if the amount is specified.
        /// </summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Explicit requested item Height: 0 if not specified</returns>
        protected float GetExplicitHeight(DocContainerBase container)
        {
            float explicitHeight = 0f;
            if (designSizeItem.Height > 0f)
            {
                if (designSizeItem.YType == DesignUnit.Percentage)
                {
                    // Set a Height of text, or percentage from Height container
                    explicitHeight = container.DrawRect.Height * (designSizeItem.Height / 100f);
                }
                else
                    explicitHeight = designSizeItem.Height;
            }
            if (explicitHeight > container.DrawRect.Height)
                explicitHeight = container.DrawRect.Height;
            return explicitHeight;
        }

        /// <summary>Get remaining height in container window after draw item. This means rest of bage, rest of table, etc
        /// including this item's drawing position (row, column size) - Text/Container method override this method</summary>
        /// <param name="container">Parent container this item will be drawn into</param>
        /// <returns>Next height available with item includsion.</returns>
        protected float GetHeightGrid(DocContainerBase container)
        {
            float gridHeight = this.GetExplicitHeight(container);
            if (gridHeight == 0f)     // param = default value 
                gridHeight = (container.DrawRect.Y + container.DrawRect.Height) - drawRectangle.Top;
            return gridHeight;
        }

        ///////////////////////////////////////////////////////////////
        #endregion Support Methods

        ///////////////////////////////////////////////////////////////
        // Construction Commonly Used Methods
        ///////////////////////////////////////////////////////////////

        protected StringFormat CreateStringFormat()
        {
            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
            // GenericTypographic drops trailing spaces when measuring. Measuring them keeps
            // measured widths in line with split positions that fall after spaces.
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            if (horizontalAlign == Halign.Left)
                stringFormat.Alignment = StringAlignment.Near;
            else if (horizontalAlign == Halign.Center)
                stringFormat.Alignment = StringAlignment.Center;
            else
                stringFormat.Alignment = StringAlignment.Far;
            if (verticalAlign == Valign.Top)
                stringFormat.LineAlignment = StringAlignment.Near;
            else if (verticalAlign == Valign.Center)
                stringFormat.LineAlignment = StringAlignment.Center;
            else
                stringFormat.LineAlignment = StringAlignment.Far;
            stringFormat.Trimming = StringTrimming.Word;
            // default 1 tab at 50 --- stringformat Tab
            stringFormat.SetTabStops(0, new float[] { 50 });    // set tab stops at 50, 100, 150, etc marks.
            return stringFormat;
        }
    }
    #endregion Internal Operations
    #endregion
}
