/*
 * Lays out and paints the body rows of a table. BuildCellMap expands the logical rows, kept in the
 * order they were added, into a rectangular grid that holds each cell only at its top-left slot.
 * The width and height measurements read that grid, and MeasureRows stores one height per grid
 * row. Layout and Draw use those heights to fill and paint page segments, so MeasureRows must run
 * first. The grid is built lazily when it is null, but Add only resets the cached counts, so the
 * grid and heights must be rebuilt after rows are added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	public class TableBody : DrawItem
	{
		//logical rows as they are entered into the table - may not reflect a true rectangular grid
		//for row spanned and col spanned cells
		private List<TableRow> logicalRows;
		/// <summary>
		/// One height per grid row, filled by MeasureRows and null until then.
		/// </summary>
		private float[] heightRows;
		/// <summary>
		/// Cached counts where -1 means not yet computed; Add resets both.
		/// </summary>
		private int colsCount;
		private int rowsCount;
		//rectangular grid of cells that explodes row and col spans
		private TableCell[,] cellMap;

		internal TableBody(Table parentDrawItem)
		{
			logicalRows = new List<TableRow>();
			heightRows = null;
			this.parentDrawItem = parentDrawItem;
			colsCount = -1;
			rowsCount = -1;
			cellMap = null;
		}

		public Table Parent
		{
			get { return (Table)parentDrawItem; }
		}

		/// <summary>
		/// The widest logical row, found by summing its cells' ColSpan, but never fewer than the
		/// header's columns. For example, rows with spans {2,1} and {1} against a four-column
		/// header give 4.
		/// </summary>
		public int ColumnsCount
		{
			get
			{
				if (colsCount == -1)
				{
					colsCount = 0;
					for (int i = 0; i < logicalRows.Count; i++)
					{
						TableRow logicalRow = logicalRows[i];
						int colSpan = 0;
						for (int j = 0; j < logicalRow.Count; j++)
						{
							colSpan += logicalRow[j].ColSpan;
						}
						colsCount = Math.Max(colsCount, colSpan);
					}
					int headerCols = Parent.Header.ColumnsCount;
					colsCount = Math.Max(headerCols, colsCount);
				}
				return colsCount;
			}
		}

		/// <summary>
		/// Each logical row adds the smallest RowSpan among its cells, or 1 when it has no cells,
		/// so rows spanning {2,3} and {1} give 3. This has to match how BuildCellMap advances its
		/// row index.
		/// </summary>
		public int RowsCount
		{
			get
			{
				if (rowsCount == -1)
				{
					rowsCount = 0;
					for (int i = 0; i < logicalRows.Count; i++)
					{
						TableRow logicalRow = logicalRows[i];
						int rSpan = int.MaxValue;
						for (int j = 0; j < logicalRow.Count; j++)
						{
							rSpan = Math.Min(logicalRow[j].RowSpan, rSpan);
						}
						if (rSpan == int.MaxValue)
						{
							rSpan = 1;
						}
						rowsCount += rSpan;
					}
				}
				return rowsCount;
			}
		}

		/// <summary>
		/// Only single-column cells anchored in this column count, so a column covered only by
		/// spanning cells measures 0. Rows below a row-spanned anchor hold null and add nothing.
		/// </summary>
		internal float MeasureColumnImplicitWidth(Graphics grfx, int colIndex, bool imageCellsOnly)
		{
			if (cellMap == null)
			{
				BuildCellMap();
			}

			float cWidth = 0;
			for (int rowIndex = 0; rowIndex <= cellMap.GetUpperBound(0); rowIndex++)
			{
				TableCell tc = cellMap[rowIndex, colIndex];
				if (tc != null)
				{
					float w = tc.MeasureImplicitWidth(grfx, imageCellsOnly);
					if (w > 0 && tc.ColSpan == 1)
					{
						cWidth = Math.Max(cWidth, w);
					}
				}
			}
			return cWidth;

		}

		/// <summary>
		/// Each anchor is measured at the summed width of the columns it covers, skipping columns
		/// past the array. Single-row cells set the height. A row-spanned cell's height times its
		/// RowSpan (30 with RowSpan 2 gives 60) is kept apart and is used only when no single-row
		/// cell gave a positive height.
		/// </summary>
		private float MeasureRowHeight(Graphics grfx, DocContainerBase container, int rowIndex, float[] colWidths)
		{
			if (cellMap == null)
			{
				BuildCellMap();
			}
			float heightRowSpanned = 0;
			float heightRow = 0;

			for (int colIndex = 0; colIndex <= cellMap.GetUpperBound(1); colIndex++)
			{
				TableCell tc = cellMap[rowIndex, colIndex];
				if (tc != null)
				{
					float w = 0;
					for (int i = 0; i < tc.ColSpan; i++)
					{
						if (colIndex + i < colWidths.Length)
						{
							w += colWidths[colIndex + i];
						}
					}
					float h = tc.MeasureHeight(grfx, container, w);
					if (h > 0)
					{
						if (tc.RowSpan == 1)
						{
							heightRow = Math.Max(heightRow, h);
						}
						else if (tc.RowSpan > 1)
						{
							heightRowSpanned = Math.Max(heightRowSpanned, h * tc.RowSpan);
						}
					}
				}

			}

			if (heightRow <= 0)
			{
				heightRow = heightRowSpanned;
			}
			// If the height is still not positive, the pass is repeated with implicit measurement,
			// which also overwrites the spanned height through ref for the second fallback.
			heightRow = GetHeightRow(grfx, rowIndex, colWidths, heightRow, ref heightRowSpanned);
			if (heightRow <= 0)
			{
				heightRow = heightRowSpanned;
			}
			return heightRow;
		}

		/// <summary>
		/// Works only when rowHeight is zero or negative, and measures each anchor at its own
		/// column's width rather than the width of its whole span.
		/// </summary>
		private float GetHeightRow(Graphics grfx, int rowIndex, float[] colWidths, float rowHeight, ref float rowSpannedHeight)
		{

			if (rowHeight <= 0)
			{
				//this is a bit inefficient, since it is essentially going over the row again, but forces
				//an implicit measurement before declaring "we don't know the size...".  
				rowSpannedHeight = 0;
				rowHeight = 0;
				for (int colIndex = 0; colIndex <= cellMap.GetUpperBound(1); colIndex++)
				{
					TableCell tc = cellMap[rowIndex, colIndex];
					if (tc != null)
					{
						float h = tc.MeasureImplicitHeight(grfx, colWidths[colIndex]);
						if (h > 0)
						{
							if (tc.RowSpan == 1)
							{
								rowHeight = Math.Max(rowHeight, h);
							}
							else if (tc.RowSpan > 1)
							{
								rowSpannedHeight = Math.Max(rowSpannedHeight, h * tc.RowSpan);
							}
						}

					}

				}
			}
			return rowHeight;
		}


		/// <summary>
		/// An explicit width is split evenly over a cell's span, so a 120-wide cell spanning 3
		/// counts as 40 in its anchor column. A positive single-column value wins, and the spanned
		/// share is only a fallback.
		/// </summary>
		internal float MeasureColumnExplicitWidth(int colIndex, float tableWidth)
		{
			if (cellMap == null)
			{
				BuildCellMap();
			}

			float cWidth = 0;
			float spannedWidthValue = 0;
			for (int rowIndex = 0; rowIndex <= cellMap.GetUpperBound(0); rowIndex++)
			{
				TableCell tc = cellMap[rowIndex, colIndex];
				if (tc != null)
				{
					float w = tc.GetExplicitWidth(tableWidth);
					if (w > 0)
					{
						w = w / tc.ColSpan;
						if (tc.ColSpan == 1)
						{
							cWidth = Math.Max(cWidth, w);
						}
						else
						{
							spannedWidthValue = Math.Max(spannedWidthValue, w);
						}
					}
				}
			}
			if (cWidth <= 0)
			{
				return spannedWidthValue;
			}
			return cWidth;
		}

		/// <summary>
		/// Changes colWidths in place and returns the width used. Positive widths are clipped so
		/// the running total stays within tableWidth. The columns with no width then share what
		/// remains equally: 300 with [100, 0, 50, 0] gives [100, 75, 50, 75] and returns 300. If
		/// nothing remains, those columns stay 0.
		/// </summary>
		internal float FinalizeColWidths(float tableWidth, float[] colWidths)
		{
			float totalWidth = 0;

			int emptyColCount = 0;
			for (int i = 0; i < colWidths.Length; i++)
			{
				if (colWidths[i] > 0)
				{
					if ((totalWidth + colWidths[i]) > tableWidth)
					{
						// For example, [200, 200] in a 300-wide table becomes [200, 100].
						colWidths[i] = tableWidth - totalWidth;
					}
					totalWidth += colWidths[i];
				}
				else
				{
					emptyColCount++;
				}
			}
			if (emptyColCount > 0)
			{
				float remainderSize = tableWidth - totalWidth;
				if (remainderSize > 0)
				{
					remainderSize /= emptyColCount;
					for (int i = 0; i < colWidths.Length; i++)
					{
						if (colWidths[i] <= 0)
						{
							colWidths[i] = remainderSize;
						}
					}
					totalWidth = tableWidth;
				}
			}
			else if (totalWidth > tableWidth)
			{
				totalWidth = 0;
				for (int i = 0; i < colWidths.Length; i++)
				{
					if (totalWidth + colWidths[i] > tableWidth)
					{
						colWidths[i] = tableWidth - totalWidth;
						totalWidth = tableWidth;
					}
				}
			}
			return totalWidth;
		}

		/// <summary>
		/// Adds grid rows from LowerBound, starting at the header height, while they fit in height.
		/// UpperBound ends as the last row placed, or -1 if the first row does not fit. The last
		/// row not marked NoBreak and the height above it are kept, so the split can be moved back.
		/// Returns true when rows are left for another segment.
		/// </summary>
		internal bool Layout(TableSegment segment, float height)
		{
			float hgtSinceLastBreak = 0;
			float hgtToLastBreak = 0;
			float footerHeight = segment.FooterHeight;
			bool hitSegmentBreak = false;
			int lowBound = segment.LowerBound;
			int lastBreakIndex = -1;
			segment.UpperBound = -1;

			segment.DrawSize.Height = segment.HeaderHeight;
			segment.BodyHeight = 0f;
			TableRow row = null;
			int i = lowBound;
			for (; i < heightRows.Length; i++)
			{
				row = GetLogicalRow(i);
				// && binds tighter than ||, so a HardBreak row ends the segment only after a row
				// is placed, while an overflow ends it at any row.
				if (segment.UpperBound >= segment.LowerBound && row != null && row.HardBreak || segment.DrawSize.Height + heightRows[i] > height)
				{
					hitSegmentBreak = true;

					if (i != lowBound)
					{
						break;
					}

					segment.UpperBound = -1;
					break;
				}
				segment.UpperBound = i;
				// hgtToLastBreak becomes the height of the rows before row i, the latest point
				// where the segment may split.
				if (row != null && !row.NoBreak)
				{
					hgtToLastBreak += hgtSinceLastBreak;
					hgtSinceLastBreak = 0f;
					lastBreakIndex = i;
				}
				segment.DrawSize.Height += heightRows[i];
				hgtSinceLastBreak += heightRows[i];
			}

			if (i >= heightRows.Length && segment.DrawSize.Height + footerHeight > height)
			{
				//the rows have measured out to the height of the segment, leaving no room for the 
				//footer
				//need to re-set the break point to continue table in the next segment.
				if (lastBreakIndex <= lowBound && segment.UpperBound > lowBound)
				{
					segment.UpperBound--;
				}
				hitSegmentBreak = true;
			}
			if (hitSegmentBreak)
			{
				ClearHeightFooter(segment, row, lowBound, lastBreakIndex, hgtToLastBreak);
				return hitSegmentBreak;
			}
			
			FitFooter(segment, height, lastBreakIndex, lowBound, hgtToLastBreak);
		 
			return hitSegmentBreak;
		}

		/// <summary>
		/// The footer is dropped in a segment that continues. After a hard break, the accumulated
		/// height is kept. Otherwise, if the row after the last break point is NoBreak, the segment
		/// ends before that break point and its height is reset. HasMoreSegments is set only when a
		/// row was placed.
		/// </summary>
		private void ClearHeightFooter(TableSegment segment, TableRow row, int lowBound, int lastBreakIndex, float hgtToLastBreak)
		{
			segment.FooterHeight = 0f;
			if (row != null)
			{
				if (row.HardBreak)
				{
					segment.BodyHeight = segment.DrawSize.Height - segment.HeaderHeight;
					segment.HasMoreSegments = true;
					return;
				}
			}

			if (segment.UpperBound >= lowBound)
			{
				if (lastBreakIndex > lowBound)
				{
					int nextRowIndex = lastBreakIndex + 1;
					if (nextRowIndex < heightRows.Length)
					{
						TableRow nextRow = GetLogicalRow(nextRowIndex);
						if (nextRow != null)
						{
							if (nextRow.NoBreak)
							{
								segment.UpperBound = lastBreakIndex - 1;
								segment.DrawSize.Height = hgtToLastBreak + segment.HeaderHeight;
							}
						}
					}
				}
				segment.BodyHeight = segment.DrawSize.Height - segment.HeaderHeight;
				segment.HasMoreSegments = true;
			}
		}

		/// <summary>
		/// Runs when every remaining row fit. The footer is added if there is room. If not, rows
		/// from the last break point on are left out of this segment, or, with no such point past
		/// the first row, the footer is dropped.
		/// </summary>
		private void FitFooter(TableSegment segment, float height, int lastBreakIndex, int lowBound, float hgtToLastBreak)
		{
			segment.BodyHeight = segment.DrawSize.Height - segment.HeaderHeight;
			if ((segment.FooterHeight + segment.DrawSize.Height) <= height)
			{
				segment.DrawSize.Height += segment.FooterHeight;
			}
			else 
			{
				if (lastBreakIndex > lowBound)
				{
					segment.UpperBound = lastBreakIndex - 1;
					segment.DrawSize.Height = hgtToLastBreak + segment.HeaderHeight;
					segment.BodyHeight = segment.DrawSize.Height - segment.HeaderHeight;
				}
				else
				{
					segment.FooterHeight = 0f;
				}
			}
		}

		/// <summary>
		/// Sizes heightRows from the cached rowsCount, which BuildCellMap fills through RowsCount.
		/// </summary>
		internal SizeF MeasureRows(Graphics grfx, DocContainerBase container, float finalTableWidth, float[] colWidths)
		{
			SizeF s = new SizeF(finalTableWidth, 0);
			if (cellMap == null)
			{
				BuildCellMap();
			}
			heightRows = new float[rowsCount];
			for (int i = 0; i < heightRows.Length; i++)
			{
				heightRows[i] = MeasureRowHeight(grfx, container, i, colWidths);
				s.Height += heightRows[i];
			}
			return s;
		}

		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			Draw(grfx, drawParent, Parent.Segments[0], Parent.ColWidths);
		}

		/// <summary>
		/// The body rectangle sits under the segment header and is BodyHeight tall. If the floored
		/// column total falls short of the floored right edge, the last column is stretched to that
		/// edge: widths summing to 297.6 in a 300-wide body widen it by 2.4.
		/// </summary>
		internal void Draw(Graphics grfx, DocContainerBase drawParent, TableSegment segment, float[] colWidths)
		{
			RectangleF tableRect = new RectangleF(segment.DrawLocation.X, 
				segment.DrawLocation.Y + segment.HeaderHeight, 
				segment.DrawSize.Width, 
				segment.BodyHeight);
			if (!BackColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(BackColor))
				{
					grfx.FillRectangle(b, tableRect);
				}
			}
			
			float xOffset = tableRect.X;
			RectangleF[] colRects = new RectangleF[colWidths.Length];
			for (int i = 0; i < colRects.Length; i++)
			{
				colRects[i].X = xOffset;
				colRects[i].Width = colWidths[i];
				colRects[i].Y = tableRect.Y;
				xOffset += colRects[i].Width;
			}
			int lastColIndex = colRects.Length - 1;
			float tableRightBoundary = tableRect.X + tableRect.Width;
			if (Math.Floor(xOffset) < Math.Floor(tableRightBoundary))
			{
				colRects[lastColIndex].Width = tableRightBoundary - colRects[lastColIndex].X;
			}

			// Shared over the whole segment so that a logical row or spanning cell met in several
			// grid rows is drawn once.
			List<TableRow> rowsDrawn = new List<TableRow>();
			List<TableCell> cellsDrawn = new List<TableCell>();
			xOffset = tableRect.X;
			float rowY = tableRect.Y;
			DrawSurface(grfx, drawParent, segment, colWidths, tableRect, rowY, rowsDrawn, cellsDrawn, colRects);
			if (borderDefinition != null)
			{
				borderDefinition.Draw(grfx, tableRect, this.Pen);
			}
		}


		/// <summary>
		/// Draw background for table body cells and row
		/// </summary>
		/// <param name="grfx"></param>
		/// <param name="drawParent"></param>
		/// <param name="segment"></param>
		/// <param name="drawRect">Table bound</param>
		/// <param name="rowY"></param>
		/// <param name="rowsDrawn"></param>
		/// <param name="cellsDrawn"></param>
		/// <param name="colsRect">Table header column's rectable</param>
		private void DrawSurface(Graphics grfx, DocContainerBase drawParent, TableSegment segment, float[] colWidths,
			RectangleF drawRect, float rowY, List<TableRow> rowsDrawn, List<TableCell> cellsDrawn, RectangleF[] colsRect)
		{
			// For each grid row, the owning logical row is drawn once, tall enough for its RowSpan
			// but clipped at UpperBound. Each anchor cell is then drawn as wide as its columns and
			// as tall as the rows of its span that fall inside the segment.
			for (int rowIndex = segment.LowerBound; rowIndex <= segment.UpperBound; rowIndex++)
			{
				PointF pLoc = new PointF(drawRect.X, rowY);

				TableRow lRow = GetLogicalRow(rowIndex);
				if (lRow != null && !rowsDrawn.Contains(lRow))
				{
					int rowSpanTargetIndex = lRow.RowSpan - 1;
					if (rowIndex + rowSpanTargetIndex > segment.UpperBound)
					{
						rowSpanTargetIndex = segment.UpperBound - rowIndex;
					}
					float rowHeight = 0;
					for (int i = 0; i <= rowSpanTargetIndex; i++)
					{
						rowHeight += heightRows[rowIndex + i];
					}
					lRow.DrawRect = new RectangleF(pLoc, new SizeF(drawRect.Width, rowHeight));
					lRow.Draw(grfx, drawParent);
					rowsDrawn.Add(lRow);
				}

				if (rowIndex <= cellMap.GetUpperBound(0))
				{
					for (int colIndex = 0; colIndex <= cellMap.GetUpperBound(1); colIndex++)
					{
						TableCell tc = cellMap[rowIndex, colIndex];
						if (tc != null && !cellsDrawn.Contains(tc))
						{
							float cellWidth = 0;
							for (int i = 0; i < tc.ColSpan; i++)
							{
								cellWidth += colWidths[colIndex + i];
							}
							float cellHeight = 0;
							for (int i = 0; i < tc.RowSpan; i++)
							{
								if (rowIndex + i <= segment.UpperBound)
								{
									cellHeight += heightRows[rowIndex + i];
								}
							}
							tc.DrawRect = new RectangleF(colsRect[colIndex].X, 
								rowY, 
								cellWidth, 
								cellHeight);
							tc.Draw(grfx, drawParent);
							// Skips the columns this cell already covers.
							colIndex += (tc.ColSpan - 1);
							cellsDrawn.Add(tc);
						}
					}
					rowY += heightRows[rowIndex];
				}
			}
		}

		/// <summary>
		/// Takes the first occupied slot of the grid row and searches the logical rows downward
		/// from cellmapRowIndex for the one holding that same cell object. A grid row fully covered
		/// by spans from above yields null.
		/// </summary>
		private TableRow GetLogicalRow(int cellmapRowIndex)
		{
			if (cellmapRowIndex >= 0 && cellmapRowIndex <= cellMap.GetUpperBound(0))
			{
				for (int colIndex = 0; colIndex <= cellMap.GetUpperBound(1); colIndex++)
				{
					if (cellMap[cellmapRowIndex, colIndex] != null)
					{
						TableCell tc = cellMap[cellmapRowIndex, colIndex];
						for (int r = cellmapRowIndex; r >= 0; r--)
						{
							TableRow lr = this.logicalRows[r];
							for (int cr = 0; cr < lr.Cells.Count; cr++)
							{
								if (object.ReferenceEquals(tc, lr.Cells[cr]))
								{
									return lr;
								}
							}

						}
					}
				}
			}
			return null;
		}

		public TableRow Add()
		{
			TableRow tr = new TableRow(this);
			rowsCount = colsCount = -1;
			logicalRows.Add(tr);
			return (tr);
		}

		/// <summary>
		/// Provides a two dimensional grid on the body for storage of cells - prevents errors on access of row / col
		/// properties when some rows may intentially not have a cell defined (as with row / col spans - but the 
		/// "dimensional shape" of the table is not what one would expect.
		/// </summary>
		internal void BuildCellMap()
		{
			cellMap = new TableCell[RowsCount, ColumnsCount];

			int rowIndex;
			int colIndex = 0;
			//prepass to eliminate possibility of cell content hanging around from adjusted
			//size.
			for (rowIndex = 0; rowIndex <= cellMap.GetUpperBound(0); rowIndex++)
			{
				for (colIndex = 0; colIndex <= cellMap.GetUpperBound(1); colIndex++)
				{
					cellMap[rowIndex, colIndex] = null;
				}
			}
			rowIndex = 0;
			for (int rowIndexL = 0; rowIndexL < logicalRows.Count; rowIndexL++)
			{
				if (rowIndex > cellMap.GetUpperBound(0))
				{
					break;
				}
				// Large start value so the minimum RowSpan of the row's cells decides how far to
				// advance. An empty logical row sets it to 1, matching RowsCount.
				int minRows = 99999;
				colIndex = 0;
				TableRow logicalRow = logicalRows[rowIndexL];
				if (logicalRow.Count == 0)
				{
					minRows = 1;
				}
				colIndex = PlaceRowCells(logicalRow, rowIndex, colIndex, ref minRows);
				rowIndex += minRows;
			}
			ClearDuplicateAdjacentCell(colIndex);
		}

		/// <summary>
		/// Places cells left to right, skipping slots filled by row spans from earlier rows, and
		/// writes each cell into every slot of its span. If cell A with RowSpan 2 sits at column 0,
		/// the next logical row's first cell lands at column 1.
		/// </summary>
		private int PlaceRowCells(TableRow logicalRow, int rowIndex, int colIndex, ref int minRows)
		{
			for (int j = 0; j < logicalRow.Count; j++)
			{
				TableCell tc = logicalRow[j];
				//there could already be a cell in this spot if this is a rowspan - move the 
				//colindex over until there is not a cell (logical row's cells do not take into account
				//rowspans on the previous lines, but the cell map needs to reflect this...)
				while ((colIndex <= cellMap.GetUpperBound(1)) && (cellMap[rowIndex, colIndex] != null))
				{
					colIndex++;
				}
				if (colIndex <= cellMap.GetUpperBound(1))
				{
					for (int rs = 0; rs < tc.RowSpan; rs++)
					{
						for (int cs = 0; cs < tc.ColSpan; cs++)
						{
							cellMap[rowIndex + rs, colIndex + cs] = tc;
						}
					}
				}
				colIndex += tc.ColSpan;
				minRows = Math.Min(tc.RowSpan, minRows);
			}
			return colIndex;
		}

		/// <summary>
		/// The scan runs top to bottom and left to right, so a cell is first met at its top-left
		/// anchor. The rest of its span is cleared at that point.
		/// </summary>
		private void ClearDuplicateAdjacentCell(int colIndex)
		{

			for (int r = 0; r <= cellMap.GetUpperBound(0); r++)
			{
				colIndex = 0;
				for (; colIndex <= cellMap.GetUpperBound(1); colIndex++)
				{
					TableCell tc = cellMap[r, colIndex];
					if (tc != null)
					{
						if (tc.RowSpan > 1)
						{
							//clear out further rows spanned by this cell from the cell map
							for (int i = 1; i < tc.RowSpan; i++)
							{
								for (int j = 0; j < tc.ColSpan; j++)
								{
									cellMap[r + i, colIndex + j] = null;
								}
							}
						}
						if (tc.ColSpan > 1)
						{
							//clear out further columns on this row from the cell map
							for (int j = 1; j < tc.ColSpan; j++)
							{
								cellMap[r, colIndex + j] = null;
							}
						}
					}
				}
			}
		}
	}
}
