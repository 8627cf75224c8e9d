/*
 * Holds one table cell's value and draws an Image as a picture and anything else as text split
 * into SubStringSegment pieces. Its spans are kept at 1 or more. MeasureHeight caches the explicit
 * and content sizes and sets isMeasured, which Height requires, and changing Value or a span
 * clears it. Segments and cellTextValue are built lazily and shared by measuring and drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	public class TableCell : DrawItem
	{
		/// <summary>
		/// A value counts as an image when its type's base type is named Image, which holds for
		/// Bitmap.
		/// </summary>
		private const string CIMAGE = nameof(Image);
		private const string CTABLEROW = nameof(TableRow);

		private int colSpan;
		private int rowSpan;
		protected bool wrapText;
		protected object cellValue;
		protected SizeF explicitSize;
		protected SizeF implicitSize;
		//cached version of the string value for comparison switching.
		protected string cellTextValue;

		/// <summary>
		/// Set by MeasureHeight and cleared by the Value, ColSpan and RowSpan setters.
		/// </summary>
		protected bool isMeasured;


		internal List<SubStringSegment> Segments;

		public TableCell(object cellValue, int colSpan, int rowSpan)
			: this(cellValue, colSpan, rowSpan, null)
		{ }

		public TableCell(object cellValue, int colSpan, int rowSpan, BorderObject borderDefinition)
		{
			parentDrawItem = null;
			if (colSpan > 0)
			{
				this.colSpan = colSpan;
			}
			else
			{
				this.colSpan = 1;
			}
			if (rowSpan > 0)
			{
				this.rowSpan = rowSpan;
			}
			else
			{
				this.rowSpan = 1;
			}
			this.wrapText = true;
			this.cellValue = cellValue;
			cellTextValue = string.Empty;
			verticalAlign = Valign.Center;
			horizontalAlign = Halign.Left;
			explicitSize = new SizeF(0, 0);
			implicitSize = new SizeF(0, 0);
			Segments = null;
			Border = borderDefinition;
		}

		/// <summary>
		/// Throws until MeasureHeight has run. When a design height is set, a wrapping cell uses
		/// the explicit height and a non-wrapping cell uses the larger of explicit and content
		/// height. Otherwise the content height is used.
		/// </summary>
		internal float Height
		{
			get
			{
				if (!isMeasured)
				{
					throw new Exception(Language.s_AttemptGetHeight);
				}
				if (DesignSize.Height != default)
				{
					if (wrapText)
					{
						return (explicitSize.Height);
					}
					else
					{
						return (Math.Max(explicitSize.Height, implicitSize.Height));
					}
				}
				else
				{
					return (implicitSize.Height);
				}
			}
		}

		public TableRow Parent
		{
			get { return ((TableRow)parentDrawItem); }
		}

		internal void SetParent(TableRow parent)
		{
			parentDrawItem = parent;
			this.parentDrawItem = parent;
		}

		public object Value
		{
			get { return (cellValue); }
			set
			{
				cellValue = value;
				cellTextValue = string.Empty;
				Segments = null;
				this.isMeasured = false;
			}
		}

		public int ColSpan
		{
			get { return colSpan; }
			set
			{
				if (value > 0)
				{
					colSpan = value;
				}
				else
				{
					colSpan = 1;
				}
				cellTextValue = string.Empty;
				this.isMeasured = false;
			}
		}

		public int RowSpan
		{
			get { return rowSpan; }
			set
			{
				if (value > 0)
				{
					rowSpan = value;
				}
				else
				{
					RowSpan = 1;
				}
				cellTextValue = string.Empty;
				this.isMeasured = false;
			}
		}

		/// <summary>
		/// The CellSpacing of the table owning the row's header or body, found by the type name of
		/// the row's parent. It is 0 when the chain is incomplete or the parent is neither.
		/// </summary>
		public float Spacing
		{
			get
			{
				float spacing = 0f;
				if (this.Parent != null && this.Parent.Parent != null)
				{
					if (Parent.Parent.GetType().Name == "TableHeader")
					{
						spacing = ((TableHeader)this.Parent.Parent).Parent.CellSpacing;
					}
					else if (this.Parent.Parent.GetType().Name == "TableBody")
					{
						spacing = ((TableBody)this.Parent.Parent).Parent.CellSpacing;
					}
				}
				return spacing;
			}
		}

		/// <summary>
		/// Measures once per invalidation. Content is measured only when GetExplicitHeight gives no
		/// positive height: an image by its natural height, text by its segments at the given
		/// width.
		/// </summary>
		internal float MeasureHeight(Graphics grfx, DocContainerBase container, float width)
		{
			if (!isMeasured)
			{
				implicitSize = new SizeF(0, 0);
				explicitSize = new SizeF(width, GetExplicitHeight(container));
				if ((explicitSize.Height <= 0) && (Value != null))
				{
					if (Value.GetType().BaseType.Name == CIMAGE)
					{
						implicitSize.Width = width;
						implicitSize.Height = MeasureImplicitHeight(grfx, width);
					}
					else
					{
						cellTextValue = Value.ToString();
						StringFormat sf = CreateStringFormat();
						if (!wrapText)
						{
							sf.Trimming = StringTrimming.EllipsisCharacter;
						}
						if (Segments == null)
						{
							Segments = SubStringSegment.Segment(cellTextValue, Font);
						}
						implicitSize = SubStringSegment.MeasureCollection(grfx, Segments, width);
					}
				}
				isMeasured = true;
			}

			return Height;
		}

		internal float MeasureImplicitHeight(Graphics grfx, float cellWidth)
		{
			SizeF designSize = new SizeF(0, 0);
			if (Value != null)
			{
				if (Value.GetType().BaseType.Name == CIMAGE)
				{
					Image img = (Image)Value;
					// Pixels over dots per inch give inches, which are then divided by the page
					// scale, so 300 pixels at 96 dpi and scale 1 give 3.125.
					designSize.Width = (img.Width / (img.HorizontalResolution * grfx.PageScale));
					designSize.Height = (img.Height / (img.VerticalResolution * grfx.PageScale));
				}
				else
				{
					if (Segments == null)
					{
						cellTextValue = Value.ToString();
						Segments = SubStringSegment.Segment(cellTextValue, Font);
					}
					StringFormat sf = CreateStringFormat();
					if (!wrapText)
					{
						sf.Trimming = StringTrimming.EllipsisCharacter;
					}
					designSize = grfx.MeasureString(cellTextValue, Font, (int)cellWidth, sf);
					designSize = SubStringSegment.MeasureCollection(grfx, Segments, cellWidth);
				}
				// Adds the parent row's padding, so a cell with a value needs a parent row here.
				designSize.Height += this.Parent.Padding;
			}

			return designSize.Height;
		}

		/// <summary>
		/// For an image, returns its size converted as above. For text, returns the segments' width
		/// measured with a zero width argument, but only when imageCellsOnly is false. A null value
		/// gives 0.
		/// </summary>
		internal float MeasureImplicitWidth(Graphics grfx, bool imageCellsOnly)
		{
			SizeF s = new SizeF(0f, 0f);

			if (Value != null)
			{
				if (Value.GetType().BaseType.Name == CIMAGE)
				{
					Image img = (Image)Value;
					s.Width = (img.Width / (img.HorizontalResolution * grfx.PageScale));
					s.Height = (img.Height / (img.VerticalResolution * grfx.PageScale));
				}
				else
				{
					if (!imageCellsOnly)
					{
						if (Segments == null)
						{
							cellTextValue = Value.ToString();
							Segments = SubStringSegment.Segment(cellTextValue, Font);
						}
						s = SubStringSegment.MeasureCollection(grfx, Segments, 0f);
					}
				}
			}
			return s.Width;
		}

		/// <summary>
		/// The background comes from the cell or, for a row-spanned cell without one, from its
		/// TableRow parent. An image is drawn at the rectangle's top-left corner at its own size.
		/// Text is drawn only when cellTextValue, filled by measuring, is not blank.
		/// </summary>
		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			if (!BackColor.IsEmpty)
			{
				using (Brush b = new SolidBrush(BackColor))
				{
					grfx.FillRectangle(b, drawRectangle);
				}
			}
			//Fill for row spanned cell to provide a continuous background row if not styled
			else if (rowSpan > 1 && this.parentDrawItem != null && this.parentDrawItem.GetType().Name == CTABLEROW)
			{
				if (!((TableRow)parentDrawItem).BackColor.IsEmpty)
				{
					using (Brush b = new SolidBrush(((TableRow)this.parentDrawItem).BackColor))
					{
						grfx.FillRectangle(b, drawRectangle);
					}
				}
			}
			
			if (cellValue != null)
			{
				if (Value.GetType().BaseType.Name == CIMAGE)
				{
					Image i = (Image)cellValue;
					grfx.DrawImage((Image)cellValue, drawRectangle.Location);
				}
				else if (!string.IsNullOrEmpty(this.cellTextValue.Trim()))
				{
					StringFormat stringFormat = CreateStringFormat();
					if (wrapText)
					{
						stringFormat.Trimming = StringTrimming.Word;
					}
					else
					{
						stringFormat.Trimming = StringTrimming.EllipsisCharacter;
					}
					if (Segments == null)
					{
						Segments = SubStringSegment.Segment(cellTextValue, Font);
					}

					//adjust the drawable rectangle to account for the spacing allocated for this cell -
					//the table classes assume the drawRectangle to match up to the table size, and the
					//table class calculations rely on the full width / height rectangle given for this
					//item.
					float spacing = Spacing;
					RectangleF r = new RectangleF(drawRectangle.X + spacing, drawRectangle.Y,
						drawRectangle.Width - spacing, drawRectangle.Height);
					SubStringSegment.DrawCollection(grfx, Segments, r, FontBrush, stringFormat);
				}
			}
			if (borderDefinition != null)
			{
				borderDefinition.Draw(grfx, drawRectangle, this.Pen);
			}
		}
	}
}
