/*
 * Represents a table header cell that starts with a one-column, one-row span and keeps its header
 * text and optional design size. Draw paints into the rectangle the caller passes. It fills the
 * background from its own color or, for a row-spanned cell without one, from its parent row's
 * color. It then draws its text segments and finally its border.
 */
using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	public class ColumnHeader : TableCell
	{
		/// <summary>
		/// Matched against the runtime type's simple name, so only an object whose class is named
		/// exactly TableRow gets the row-color fallback.
		/// </summary>
		private const string CTABLEROWDRAW = nameof(TableRow);

		private string headerText;

		public ColumnHeader(string headerText)
			: base(headerText, 1, 1)
		{
			this.headerText = headerText;
			designSizeItem = default;
		}

		public ColumnHeader(DesignSize designSize, string headerText)
			: base(headerText, 1, 1)
		{
			this.headerText = headerText;
			designSizeItem = designSize;
		}

		public ColumnHeader(DesignSize designSize, string headerText, BorderObject border)
			: base(headerText, 1, 1, border)
		{
			this.headerText = headerText;
			designSizeItem = designSize;
		}

		public ColumnHeader(string headerText, BorderObject border)
			: base(headerText, 1, 1, border)
		{
			this.headerText = headerText;
			designSizeItem = default;
		}

		internal void SetParent(TableHeader parent)
		{
			parentDrawItem = parent;
			this.parentDrawItem = parent;
		}

		internal void Draw(Graphics grfx, RectangleF drawRect)
		{
			// Stored first so the fill and the border below both use the caller's rectangle.
			this.drawRectangle = drawRect;
			StringFormat stringFormat = this.CreateStringFormat();
			if (this.wrapText)
			{
				stringFormat.Trimming = System.Drawing.StringTrimming.Word;
			}
			else
			{
				stringFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			}
			
			if (!BackColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(this.BackColor))
				{
					grfx.FillRectangle(b, drawRectangle);
				}
			}
			//Fill for row spanned cell to provide a continuous background row if not styled
			else if (this.RowSpan > 1 && this.parentDrawItem != null && this.parentDrawItem.GetType().Name == CTABLEROWDRAW)
			{
				if (!((TableRow)parentDrawItem).BackColor.IsEmpty)
				{
					using (Brush b = new SolidBrush(((TableRow)this.parentDrawItem).BackColor))
					{
						grfx.FillRectangle(b, drawRectangle);
					}
				}
			}
			//if there is a header text it gets inserted here.
			if (Segments != null && Segments.Count > 0)
			{
				// Segments stays null after construction and after a Value change until a
				// TableCell measuring method builds it, so an unmeasured header draws no text.
				SubStringSegment.DrawCollection(grfx, this.Segments, this.drawRectangle, this.FontBrush, stringFormat);
			}
			if (borderDefinition != null)
			{
				borderDefinition.Draw(grfx, drawRectangle, this.Pen);
			}
		}
	}
}
