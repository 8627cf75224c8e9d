namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	/// <summary>
	/// One logical row of a table body: its cells in column order, the row background and border,
	/// and the break rules TableBody.Layout follows when the table runs over several segments.
	/// </summary>
	public class TableRow : DrawItem
	{
		internal List<TableCell> Cells;

		internal TableRow(TableBody parentDrawItem)
		{
			this.parentDrawItem = parentDrawItem;
			Cells = new List<TableCell>();
		}

		public int Count { get { return Cells.Count; } }

		public TableCell this[int i] { get { return Cells[i]; } }

		/// <summary>Start a new table segment (page) at this row.</summary>
		public bool HardBreak { get; set; }

		/// <summary>Keep this row in the same segment as the row before it.</summary>
		public bool NoBreak { get; set; }

		/// <summary>Added to the measured content height of each cell in the row.</summary>
		public float Padding { get; set; }

		/// <summary>Grid rows this logical row takes: the smallest RowSpan of its cells, 1 when empty.</summary>
		internal int RowSpan { get { return Cells.Count == 0 ? 1 : Cells.Min(c => c.RowSpan); } }

		public void Add(TableCell cell)
		{
			cell.SetParent(this);
			Cells.Add(cell);
		}

		/// <summary>Fills the row background; TableBody sets DrawRect to the rows the row spans.</summary>
		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			if (!BackColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(BackColor))
				{
					grfx.FillRectangle(b, drawRectangle);
				}
			}
			borderDefinition?.Draw(grfx, drawRectangle, this.Pen);
		}
	}
}
