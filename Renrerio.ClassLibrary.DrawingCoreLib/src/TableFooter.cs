/*
 * Draws a text footer under a table. MeasureHeight sizes it to the table width and either the
 * explicit height or the height the text needs. One Draw uses that drawRectangle, and the other
 * uses a rectangle below a segment's header and body. The StringFormat is created on first use and
 * reused.
 */
using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	public class TableFooter : DrawItem
	{
		private string text;
		private SizeF explicitSize;
		private float textHeight;
		private StringFormat stringFormat;

		internal TableFooter(string text, Table parentDrawItem)
		{
			this.parentDrawItem = null;
			this.text = text;
			this.parentDrawItem = parentDrawItem;
			this.explicitSize = new SizeF(0, 0);
			this.stringFormat = null;
			textHeight = 0f;
		}

		/// <summary>
		/// With no explicit height and text measuring 18 high, the size is (tableWidth, 18). With
		/// neither text nor height it is (tableWidth, 0).
		/// </summary>
		internal SizeF MeasureHeight(Graphics grfx, DocContainerBase container, float tableWidth)
		{
			this.explicitSize = new SizeF(tableWidth, GetExplicitHeight(container));
			this.drawRectangle.Size = this.explicitSize;
			this.textHeight = 0.0f;
			if (!string.IsNullOrEmpty(text))
			{
				if (stringFormat == null)
				{
					stringFormat = this.CreateStringFormat();
				}
				// The text wraps at the table width truncated to a whole number.
				SizeF textSize = grfx.MeasureString(this.text, this.Font, (int)tableWidth, stringFormat);
				textHeight = textSize.Height;
			}
			//if a height size wasn't set on the footer by the user - set the footer's _measured size_ (not the design size property!)
			//to be the string requires - should be based on the footer text.
			if (this.explicitSize.Height <= 0)
			{
				this.drawRectangle.Size = new SizeF(tableWidth, textHeight);
			}
			return this.drawRectangle.Size;
		}

		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			if (!backgroundColor.IsEmpty)
			{
                using (Brush bkBrush = new SolidBrush(this.backgroundColor))
				{
                    grfx.FillRectangle(bkBrush, drawRectangle);
				}
			}

			if (!string.IsNullOrEmpty(text))
			{
				if (stringFormat == null)
				{
					stringFormat = this.CreateStringFormat();
				}
				grfx.DrawString(this.text, this.Font, this.FontBrush, this.drawRectangle, stringFormat);
			}
            borderDefinition?.Draw(grfx, this.drawRectangle, this.Pen);
		}

		internal void Draw(Graphics grfx, TableSegment segment)
		{
			// The height is FooterHeight times 1.005, so 20 becomes 20.1.
			RectangleF footerRect = new RectangleF(
				segment.DrawLocation.X,
				segment.DrawLocation.Y + segment.HeaderHeight + segment.BodyHeight,
				segment.DrawSize.Width,
				(float)(segment.FooterHeight*1.005));

			if (!this.backgroundColor.IsEmpty)
			{
				using (Brush bkBrush = new SolidBrush(this.backgroundColor))
				{
					grfx.FillRectangle(bkBrush, footerRect);
				}
			}

			if (!string.IsNullOrEmpty(this.text))
			{
				if (stringFormat == null)
				{
					stringFormat = this.CreateStringFormat();
				}
				grfx.DrawString(this.text, this.Font, this.FontBrush, footerRect, stringFormat);
			}
            this.borderDefinition?.Draw(grfx, footerRect, this.Pen);
		}

		public string Text
		{
			get { return this.text; }
			// Setting the text does not remeasure; the size changes only on the next
			// MeasureHeight.
			set
			{
				this.text = value;
			}
		}
	}
}
