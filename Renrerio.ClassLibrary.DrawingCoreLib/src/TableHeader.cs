namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// The header row of a table: one ColumnHeader per column, drawn above the body in every
	/// segment of the table.
	/// </summary>
	public class TableHeader : DrawItem
	{
		private List<ColumnHeader> columns;

		internal TableHeader(IEnumerable<ColumnHeader> columns, Table parentDrawItem)
		{
			this.parentDrawItem = parentDrawItem;
			this.columns = new List<ColumnHeader>();
		}

		public Table Parent
		{
			get { return (Table)parentDrawItem; }
		}

		public int ColumnsCount
		{
			get { return columns.Count; }
		}

		public void Add(ColumnHeader column)
		{
			column.SetParent(this);
			columns.Add(column);
		}

		internal float MeasureColumnExplicitWidth(int colIndex, float tableWidth)
		{
			return colIndex < columns.Count ? columns[colIndex].GetExplicitWidth(tableWidth) : 0f;
		}

		internal float MeasureColumnImplicitWidth(Graphics grfx, int colIndex, bool imageCellsOnly)
		{
			return colIndex < columns.Count ? columns[colIndex].MeasureImplicitWidth(grfx, imageCellsOnly) : 0f;
		}

		/// <summary>
		/// An explicit height wins; otherwise the tallest column header at its column width.
		/// </summary>
		internal SizeF MeasureHeight(Graphics grfx, DocContainerBase container, float tableWidth, float[] colWidths)
		{
			float height = GetExplicitHeight(container);
			if (height <= 0)
			{
				for (int i = 0; i < columns.Count && i < colWidths.Length; i++)
				{
					height = Math.Max(height, columns[i].MeasureHeight(grfx, container, colWidths[i]));
				}
			}
			return new SizeF(tableWidth, height);
		}

		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			Draw(grfx, Parent.Segments[0], Parent.ColWidths);
		}

		/// <summary>Draws the column headers side by side at the top of the segment.</summary>
		internal void Draw(Graphics grfx, TableSegment segment, float[] colWidths)
		{
			drawRectangle = new RectangleF(segment.DrawLocation, new SizeF(segment.DrawSize.Width, segment.HeaderHeight));
			if (!BackColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(BackColor))
				{
					grfx.FillRectangle(b, drawRectangle);
				}
			}
			float x = drawRectangle.X;
			for (int i = 0; i < columns.Count && i < colWidths.Length; i++)
			{
				columns[i].Draw(grfx, new RectangleF(x, drawRectangle.Y, colWidths[i], drawRectangle.Height));
				x += colWidths[i];
			}
			borderDefinition?.Draw(grfx, drawRectangle, this.Pen);
		}
	}
}
