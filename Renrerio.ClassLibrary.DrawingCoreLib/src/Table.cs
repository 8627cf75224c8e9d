/*
 * Lays out a table with a header, body and footer and draws it, splitting the body rows across
 * several segments when they do not fit in one container. The first Layout call measures column
 * widths and section heights once. That call and each later one add one TableSegment holding the
 * next range of rows, starting after the previous segment's UpperBound. Layout returns -2 when
 * nothing can be placed, 0 when rows remain for another call, and the segment count once every row
 * is placed. Draw picks the segment matching the page being drawn and renders its background,
 * sections and border.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
  using DrawingCoreLib.Resources.Localization;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Is a container for the table portion of the Report layout
  /// </summary>
  public class Table : DrawItem
  {
    /// <summary>
    /// Initializes a new instance of the Table class
    /// </summary>
    public Table(DesignLocation location, DesignSize size)
      : this(location, size, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the Table class
    /// </summary>
    public Table(DesignLocation location, DesignSize size,
      FontDrawStyle fontDrawStyle)
      : base(location, size)
    {
      // A null style leaves FontDrawStyle as the base constructor set it.
      if (fontDrawStyle != null)
      {
        this.FontDrawStyle = fontDrawStyle;
      }

      this.Border = new BorderObject();

      this.header = new TableHeader(null, this);
      this.body = new TableBody(this);
      this.footer = new TableFooter(null, this);

      this.headerSize = new SizeF(0F, 0F);
      this.bodySize = new SizeF(0F, 0F);
      this.footerSize = new SizeF(0F, 0F);

      this.cellPadding = 0F;
      this.cellSpacingPage = 0F;

      this.isGridPosItem = true;
      this.wantYHeight = this.wantXContainer = true;

      this.explicitSize = new SizeF(0F, 0F);
      this.drawSize = new SizeF(0F, 0F);

      // Stays empty until the first Layout. While it is empty, Layout measures the table and Draw
      // does nothing.
      this.segments = new List<TableSegment>();
    }

    /// <summary>
    /// Gets the column widths for this table
    /// </summary>
    internal float[] ColWidths
    {
      // Holds one width per body column and is null before the first Layout.
      get
      {
        return this.colWidths;
      }
    }

    /// <summary>
    /// Gets the collection of Segments for this table
    /// </summary>
    internal List<TableSegment> Segments
    {
      get
      {
        return this.segments;
      }
    }

    #region Public members

    /// <summary>
    /// Gets or sets the table body for this table
    /// </summary>
    public TableBody Body
    {
      get
      {
        return this.body;
      }

      set
      {
        this.body = value;
      }
    }

    /// <summary>
    /// Gets or sets the table header for this table
    /// </summary>
    public TableHeader Header
    {
      get
      {
        return this.header;
      }

      set
      {
        this.header = value;
      }
    }

    /// <summary>
    /// Gets or sets the table footer for this table
    /// </summary>
    public TableFooter Footer
    {
      get
      {
        return this.footer;
      }

      set
      {
        this.footer = value;
      }
    }

    /// <summary>
    /// Gets or sets the cell spacing for this table
    /// </summary>
    public float CellSpacing
    {
      get
      {
        return this.cellSpacingPage;
      }

      set
      {
        // A negative value is rejected with a localised message, and the old value is kept.
        if (value >= 0)
        {
          this.cellSpacingPage = value;
        }
        else
        {
          throw new Exception(Language.s_CellSpacingValue);
        }
      }
    }
    #endregion

    /// <summary>
    /// Measures and places the table only on the first call, then adds one segment of rows per call
    /// through LayoutRows.
    /// </summary>
    internal override int Layout(Graphics grfx, DocContainerBase container)
    {
      int retVal = 0;

      // If this table has not been sized then measure the cells
      if (this.segments.Count == 0)
      {
        this.explicitSize =
          new SizeF(this.GetExplicitWidth(container), 0f);

        int columns = this.body.ColumnsCount;
        this.body.BuildCellMap();

        this.tableWidth = this.explicitSize.Width;
        if (this.tableWidth == 0f) // No explicit width, so use the container
        {
          this.tableWidth = container.DrawRect.Width;
        }

        this.colWidths = new float[columns];
        for (int index = 0; index < this.colWidths.Length; ++index)
        {
          // Each column takes the wider of the header's and body's explicit widths. If neither
          // sets one, the wider measured content width is used instead.
          this.colWidths[index] =
            this.header.MeasureColumnExplicitWidth(index, this.tableWidth);
          this.colWidths[index] =
            Math.Max(this.colWidths[index],
            this.body.MeasureColumnExplicitWidth(index, this.tableWidth));

          if (this.colWidths[index] <= 0f)
          {
            this.colWidths[index] =
              this.header.MeasureColumnImplicitWidth(grfx, index, true);
            this.colWidths[index] =
              Math.Max(this.colWidths[index],
              this.body.MeasureColumnImplicitWidth(grfx, index, true));
          }
        }

        // The body may adjust colWidths, and it returns the width the table finally uses.
        this.tableWidth =
          this.body.FinalizeColWidths(this.tableWidth, this.colWidths);

        this.headerSize = this.header.MeasureHeight(grfx,
          container, this.tableWidth, this.colWidths);
        this.footerSize = this.footer.MeasureHeight(
          grfx, container, this.tableWidth);

        // NOTE: Rows is the real meat of this operation
        this.bodySize = this.body.MeasureRows(grfx,
          container, this.tableWidth, this.colWidths);
      }

      // The placement checks below run only for the first segment.
      if (this.segments.Count == 0)
      {
        // Create drawRectangle
        this.drawRectangle = new RectangleF(
            this.GetXGrid(container), this.GetYGrid(container),
            this.tableWidth, 0f);


        // When the X position is in InchesCurrent units and the table would pass the container's
        // right edge, it moves to a new grid row at the container's left, unless it already starts
        // there. Both sides are compared after Math.Floor.
        if (designLocationItem.XType == DesignUnit.InchesCurrent)
        {
          if (Math.Floor((drawRectangle.X + this.tableWidth)) > Math.Floor(container.DrawRect.X + container.DrawRect.Width))
          {
            if (Math.Floor(drawRectangle.X) > Math.Floor(container.DrawRect.X))
            {
              // The new grid row starts below the current one and spans the container's full
              // width.
              container.GridPos = new RectangleF(
              container.DrawRect.X,
              container.GridPos.Y + container.GridPos.Height,
              container.DrawRect.Width, 0);

              drawRectangle.X = this.GetXGrid(container);
              drawRectangle.Y = this.GetYGrid(container);
            }
          }
        }

        var expHeight = GetExplicitHeight(container);

        // If the explicit height would pass the container's bottom, Layout returns -2 without
        // laying out any rows.
        if (Math.Floor(drawRectangle.Y + expHeight) > Math.Floor(container.DrawRect.Y + container.DrawRect.Height))
        {
          retVal = -2;
        }

        // Only a container whose type is named exactly PageBody records the page of the first
        // segment, which Draw uses to match later pages.
        if (container.GetType().Name == "PageBody")
        {
          this.pageNbr = ((PageBody)container).Parent.PageNbr;
        }
      }

      if (retVal == 0)
      {
        retVal = this.LayoutRows(container);
      }

      return retVal;
    }

    /// <summary>
    /// Draws the Table
    /// </summary>
    /// <param name="grfx">Is the graphic engine to draw with</param>
    /// <param name="drawParent">Is the drawable container (page) holding this table</param>
    public override void Draw(Graphics grfx, DocContainerBase drawParent)
    {
      // If no table segments have been created then nothing to do
      if (this.segments.Count == 0)
      {
        return;
      }

      // Find the current table and draw
      TableSegment curTable = this.segments[0];
      int index = 0;

      // Segment i belongs to page pageNbr + i. If no segment matches, or the parent is not a Page,
      // the first segment is drawn. Example: pageNbr 3 and page 5 select segments[2].
      if (drawParent is Page)
      {
        int pageIndex = ((Page)drawParent).PageNbr;

        for (; index < this.segments.Count; ++index)
        {
          if (pageIndex == (this.pageNbr + index))
          {
            break;
          }
        }

        if (index < this.segments.Count)
        {
          curTable = this.segments[index];
        }
      }

      RectangleF newRect = new RectangleF(curTable.DrawLocation, curTable.DrawSize);
      if (!BackColor.IsEmpty)
      {
        using (Brush bkBrush = new SolidBrush(this.BackColor))
        {
          grfx.FillRectangle(bkBrush, newRect);
        }
      }

      // Header and footer with zero height are skipped, but the body is always drawn.
      if (curTable.HeaderHeight > 0f)
      {
        this.header.Draw(grfx, curTable, this.colWidths);
      }

      this.body.Draw(grfx, drawParent, curTable, this.colWidths);

      if (curTable.FooterHeight > 0f)
      {
        this.footer.Draw(grfx, curTable);
      }

      // Draw external border
      if (this.borderDefinition != null)
      {
        this.borderDefinition.Draw(grfx, newRect, this.Pen);
      }
    }

    /// <summary>
    /// Builds the next segment at the container's grid position and lets the body fill it with rows
    /// up to the container bottom. It returns -2, without keeping the segment, when the body
    /// reports all rows processed but placed none. It returns the segment count when the last rows
    /// are in, and 0 when rows remain.
    /// </summary>
    private int LayoutRows(DocContainerBase container)
    {
      int retVal = 0;

      TableSegment tableSegment = new TableSegment(container);

      tableSegment.DrawSize.Width = this.tableWidth;
      tableSegment.DrawLocation.X = this.GetXGrid(container);
      tableSegment.DrawLocation.Y = this.GetYGrid(container);

      tableSegment.HeaderHeight = this.headerSize.Height;
      tableSegment.FooterHeight = this.footerSize.Height;

      // Height available from the segment's top to the container's bottom.
      float yBottom = container.DrawRect.Y + container.DrawRect.Height -
        tableSegment.DrawLocation.Y;

      if (this.segments.Count > 0)
      {
        // Continues with the row after the last one the previous segment took.
        tableSegment.LowerBound =
          this.segments[this.segments.Count - 1].UpperBound + 1;
      }

      bool allRowsProcessed = this.body.Layout(tableSegment, yBottom);

      if (allRowsProcessed == true && tableSegment.UpperBound < 0)
      {
        retVal = -2;
      }
      else
      {
        this.segments.Add(tableSegment);

        if (allRowsProcessed)
        {
          return this.segments.Count;
        }
        else
        {
          // Rows remain, so the container's grid position moves to the right of this segment.
          // WantLF or reaching the right edge moves it down by the segment height, and WantCR or
          // reaching the edge moves it back to the container's left. Example: a container at X 0
          // with width 7 and a segment at X 1 with width 6 give X 7, so the grid moves down and
          // back to X 0.
          RectangleF gridPos = new RectangleF(
            tableSegment.DrawLocation.X + tableSegment.DrawSize.Width,
            tableSegment.DrawLocation.Y, 0f, 0f);

          if (this.WantLF || (gridPos.X >= container.Location.X + container.Size.Width))
          {
            gridPos.Y += tableSegment.DrawSize.Height;
          }

          if (this.WantCR || (gridPos.X >= container.Location.X + container.Size.Width))
          {
            gridPos.X = container.Location.X;
          }

          // The grid area runs to the container's right edge with the segment's height.
          gridPos.Size = new SizeF(
            (container.Location.X + container.Size.Width) - gridPos.X,
            tableSegment.DrawSize.Height);

          container.GridPos = gridPos;
        }
      }

      return retVal;
    }

    #region Private Members

    private TableHeader header;
    private TableBody body;
    private TableFooter footer;

    private SizeF explicitSize;
    private SizeF drawSize;
    private SizeF headerSize;
    private SizeF bodySize;
    private SizeF footerSize;

    private float tableWidth;
    private float[] colWidths;
    /// <summary>
    /// One segment for each container area the rows were split over, in layout order.
    /// </summary>
    private List<TableSegment> segments;
    /// <summary>
    /// Page number of the first segment, set only when the table is laid out in a PageBody.
    /// </summary>
    private int pageNbr;

    #endregion

    #region Protected Members

    /// <summary>
    /// Gets or sets the cell padding
    /// </summary>
    protected float cellPadding;

    /// <summary>
    /// Gets or sets the cell spacing
    /// </summary>
    protected float cellSpacingPage;
    #endregion
  }
}
