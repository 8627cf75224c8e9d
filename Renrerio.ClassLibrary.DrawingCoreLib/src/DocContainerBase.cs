/*
 * Base for page regions (body, header, footer, page, document) that hold a list of draw items, lay
 * them out and draw them. Layout sets the drawing rectangle and resets the grid position, which is
 * the cursor where the next item goes. LayoutItem then hands each item to its own Layout, which
 * measures itself against QueryHorizantal and QueryVertical and moves the cursor with
 * AdvanceGridPos. Colors, font face, font size and pen fall back to the parent container when they
 * are not set here. Draw paints the contents in list order and then the border over them.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.Drawing.Drawing2D;
    using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;

	public abstract class DocContainerBase
	{   //Class constants
		private const String CDEFAULTFONT = "Times New Roman";

		internal enum ContainerType
		{
			Body = 0,
			Header = 1,
			Footer = 2,
			Page = 3,
			Doc = 4
		}

		//Instance variables
		protected internal List<DrawItem> Contents_;
		/// <summary>
		/// Parent container used for inherited colors, font and pen; null at the top level.
		/// </summary>
		protected internal DocContainerBase ParentObj;
		protected Color backColor;
		protected Color foregroundColor;
		protected Image backImage;
		protected BorderObject borderDefinition;

		//Contains location/size values in Document units
		protected DesignLocation designLocationUnits;
		protected DesignSize designSizeUnits;
		protected string defaultFontFace;
		protected float defaultFontSize;
		protected int fontStyle;
		protected Color defaultFontColor;   //Default font color
		internal ContainerType ContainerTypeValue;

		//Instance variables for computed values
		protected RectangleF gridPosition;
		protected RectangleF flowPos;
		/// <summary>
		/// Free areas gathered by Layout; each Layout call appends the rectangle it is given.
		/// </summary>
		protected List<RectangleF> freeAreas;
		protected RectangleF drawRectangle;
		protected Font font;
		protected Brush fontBrush;
		protected Pen penDrawLine;
		protected Brush backgroundBrush;


		internal DocContainerBase()
		{
			this.backColor = Color.Empty;
			this.foregroundColor = Color.Empty;
			this.backImage = null;
			this.borderDefinition = null;
			this.designLocationUnits = new DesignLocation(0, 0);
			this.designSizeUnits = new DesignSize(0, 0);
			this.defaultFontFace = string.Empty;
			this.defaultFontSize = 0f;
			this.fontStyle = -1;
			this.defaultFontColor = Color.Empty;
			this.gridPosition = new RectangleF(0, 0, 0, 0);
			this.flowPos = new RectangleF(0, 0, 0, 0);
			this.freeAreas = new List<RectangleF>();
			this.ContainerTypeValue = ContainerType.Body;
			this.drawRectangle = new RectangleF(0, 0, 0, 0);
			this.font = null;
			this.fontBrush = null;
			this.penDrawLine = null;
			this.backgroundBrush = null;
			this.ParentObj = null;
			this.Contents_ = new List<DrawItem>();
		}

		//Internal and protected section

		internal void Clone(DocContainerBase clonedContainer)
		{
			//Clone DocContainerBase parts...

			clonedContainer.backColor = this.backColor;
			// Every field is copied by assignment. Reference fields such as Contents_, freeAreas,
			// the brushes, the pen and the border end up shared by both containers, so adding
			// items to one also changes the other.
			clonedContainer.backgroundBrush = this.backgroundBrush;  
			clonedContainer.backImage = this.backImage;
			clonedContainer.borderDefinition  = this.borderDefinition;
			clonedContainer.ContainerTypeValue = this.ContainerTypeValue;
			clonedContainer.Contents_ = this.Contents_;
			clonedContainer.designLocationUnits = this.designLocationUnits;
			clonedContainer.designSizeUnits = this.designSizeUnits;
			clonedContainer.drawRectangle = this.drawRectangle;
			clonedContainer.flowPos = this.flowPos;
			clonedContainer.font = this.font;
			clonedContainer.fontBrush = this.fontBrush;
			clonedContainer.defaultFontColor = this.defaultFontColor;
			clonedContainer.defaultFontFace = this.defaultFontFace;
			clonedContainer.defaultFontSize = this.defaultFontSize;
			clonedContainer.fontStyle = this.fontStyle;
			clonedContainer.foregroundColor = this.foregroundColor;
			clonedContainer.freeAreas = this.freeAreas;
			clonedContainer.gridPosition = this.gridPosition;
			clonedContainer.ParentObj = this.ParentObj;
			clonedContainer.penDrawLine = this.penDrawLine;
		}

		//Interface section
		//Internal public properties
		internal float LineHeight
		{
			get;
			set;
		}
		
		//Draw container properties
		internal RectangleF DrawRect
		{
			get
			{
				return this.drawRectangle;
			}
		}

		public Color ForeColor
		{
			get
			{
				// Resolution order is this container's own color, then the parent's ForeColor if
				// it is not empty, then SystemColors.ControlText. The parent's getter recurses up
				// the chain in the same way.
				if(this.foregroundColor.IsEmpty == true)
				{
					if(this.ParentObj != null)
					{
						if(this.ParentObj.ForeColor.IsEmpty != true)
						{
							return this.ParentObj.ForeColor;
						}
					}

					return SystemColors.ControlText;
				}
				else
				{
					return this.foregroundColor;
				}
			}

			set
			{
				this.foregroundColor = value;
			}
		}

		public Color FontColor
		{
			get
			{
				// Same fallback chain as ForeColor, applied to the font color.
				if(this.defaultFontColor.IsEmpty == true)
				{
					if(this.ParentObj != null)
					{
						if(this.ParentObj.FontColor.IsEmpty != true)
						{
							return this.ParentObj.FontColor;
						}
					}

					return SystemColors.ControlText;
				}
				else
				{
					return this.defaultFontColor;
				}
			}

			set
			{
				this.defaultFontColor = value;
			}
		}


		public BorderObject Border
		{
			get
			{
				return this.borderDefinition;
			}
			set
			{
				this.borderDefinition = value;
			}
		}

		internal DesignSize DesignSize
		{
			get
			{
				return this.designSizeUnits;
			}
		}

		public DesignLocation DesignLocation
		{
			get
			{
				return this.designLocationUnits;
			}
			set
			{
				this.designLocationUnits = value;
			}
		}

		public string FontFace
		{
			get
			{
                // An unset face is taken from the font and cached. With no font, the parent's face
                // is returned without caching, so later changes to the parent still show through.
                // With neither a font nor a parent, "Times New Roman" (CDEFAULTFONT) is cached.
                if(this.defaultFontFace == string.Empty || this.defaultFontFace == null)
				{
					if(this.font != null)
					{
						this.defaultFontFace = this.font.OriginalFontName;
					}
					else
					{
						if(this.ParentObj != null)
						{
							return this.ParentObj.FontFace;
						}

						this.defaultFontFace = CDEFAULTFONT;
					}
				}

				return this.defaultFontFace;
			}
			
			set
			{
			    this.defaultFontFace = value;
			}
		}

		public float FontSize
		{
			get
			{
				//zero sized fonts are not allowed
				if(this.defaultFontSize == 0)
				{
					// Zero means unset. A font's SizeInPoints is cached. Otherwise a parent size
					// above 0 is returned without caching, and 10 points is cached when there is
					// no parent or the parent reports 0 or less.
					if(this.font != null)
					{
						this.defaultFontSize = this.font.SizeInPoints;
					}
					else
					{
						if(this.ParentObj != null)
						{
							if(this.ParentObj.FontSize > 0)
							{
								return this.ParentObj.FontSize;
							}
							else
							{
								this.defaultFontSize = 10f;
							}
						}
						else
						{
							this.defaultFontSize = 10;
						}
					}
				}

				return this.defaultFontSize;
			}
			set
			{
			    this.defaultFontSize = value;
			}
		}

		internal Pen Pen
		{
			get
			{
				//Establish pen for drawing lines
				if(this.penDrawLine == null)
				{
					// The pen is created once and cached. With no own color, it reuses the
					// parent's Pen object itself, so the two containers share one pen. Without a
					// parent, it makes a 1-unit pen in ForeColor, which here resolves to
					// SystemColors.ControlText.
					if(this.foregroundColor == Color.Empty)
					{
						if(this.ParentObj != null)
						{
							this.penDrawLine = this.ParentObj.Pen;
						}
						else
						{
							this.penDrawLine = new Pen(this.ForeColor, 1.0f);
						}
					}
					else
					{
						this.penDrawLine = new Pen(this.foregroundColor, 1.0f);
					}

				}

				return this.penDrawLine;
			}
		}

		internal RectangleF GridPos
		{
			get
			{
				return this.gridPosition;
			}
			set
			{
				this.gridPosition = value;
			}
		}

		internal PointF Location
		{
			get
			{
				return this.drawRectangle.Location;
			}
		}

		internal SizeF Size
		{
			get
			{
				return this.drawRectangle.Size;
			}
		}

		public DocContainerBase Parent
		{
			get
			{
				return this.ParentObj;
			}
		}

		//Now, for actual container geometry, for margins, headers, footers
		//and page borders.
		public int Add(DrawItem item)
		{
			// Setting the item's parent lets it inherit from this container. The return value is
			// the new item's index, for example 0 for the first item.
			item.Parent = this;
			this.Contents_.Add(item);
			return this.Contents_.Count - 1;
		}
		
		public DrawItem this[int i]
		{
			get
			{
				// The bounds are checked explicitly so that an IndexOutOfRangeException is thrown
				// with a localized message naming the index.
				if(i >= 0 && i < this.Contents_.Count)
				{
					return this.Contents_[i];
				}

				throw new IndexOutOfRangeException(Language.s_AttemptRetrieveContainer + 
					i.ToString() + Language.s_OutRange);
			}
		}

		public int Count
		{
			get
			{
				return this.Contents_.Count;
			}
		}

		//Report document calls this, plus other activities related to
		//the layout process.
		public virtual void Layout(Graphics grfx, RectangleF drawRect)
		{
            //Though the given drawRect and size are assigned, we know only valid
			//calling routines have same drawRect

			//Set draw properties
			this.drawRectangle = this.gridPosition = this.flowPos = drawRect;

			//Set initial height to zero until layout begins
			this.gridPosition.Height = 0;

			//Get initial free area, which is just the drawrectangle at this point
			RectangleF freeArea = drawRect;

			//Build list of free areas in document
			this.freeAreas.Add(freeArea);
		}

		//This simplifies layout...
		internal int LayoutItem(Graphics grfx, DrawItem drawItem, DocContainerBase container)
		{
			Debug.Assert(grfx != null, "Test for null grfx failed.");

			// -1 stays the result for PageBreak and for any item type not listed. Other values
			// come from the item's own Layout: in CaptionItem and CheckBoxItem, 0 means placed and
			// -2 asks for a new draw area.
			int iRet = -1;

		    // The type tests run in order, and the first matching type wins.
		    if(drawItem as TextItem != null)
			{
			   iRet = ((TextItem)drawItem).Layout(grfx, container);
			}
			else if(drawItem as Table != null)
			{
			   iRet = ((Table)drawItem).Layout(grfx, container);
			}
			else if(drawItem as ReportImage != null)
			{
			   iRet = ((ReportImage)drawItem).Layout(grfx, container);
			}
			else if(drawItem as CheckBoxItem != null)
			{
			   iRet = ((CheckBoxItem)drawItem).Layout(grfx, container);
			}
			else if(drawItem as DataField != null)
			{
			   iRet = ((DataField)drawItem).Layout(grfx, container);
			}
			else if(drawItem as CaptionItem != null)
			{
			    iRet = ((CaptionItem)drawItem).Layout(grfx, container);
			}
			else if(drawItem as Line != null)
			{
			    iRet = ((Line)drawItem).Layout(grfx, container);
			}
			else if(drawItem as PageBreak != null)
			{
			    iRet = -1;
			}

			return iRet;
		}

		/// <summary>
		/// Returns the space left between this container's right edge and left + width; a negative
		/// result is the overflow amount. With X 100, width 500, left 550 and width 80, the result
		/// is 600 - 630 = -30, which CaptionItem adds to its width to cut it to 50.
		/// </summary>
		internal virtual float QueryHorizantal(float left, float width)
		{
			//Determine how much horizantal space is left...
			return this.Location.X + this.Size.Width - (left + width);
		}

		/// <summary>
		/// Same calculation against the bottom edge. Items add a negative result to their height to
		/// shrink it.
		/// </summary>
		internal virtual float QueryVertical(float top, float height)
		{
			//Determine how much vertical space is left...
			return this.Location.Y + this.Size.Height - (top + height);
		}

		internal virtual bool IsYOverflow
		{
			get
			{
				// True once the cursor Y lies below the bottom of the drawing rectangle.
				return (this.gridPosition.Y > this.drawRectangle.Y + this.drawRectangle.Height);
			}
		}

		/// <summary>
		/// Moves the cursor to the left edge of the next line by adding the current line height to
		/// Y. The new size is zero, so a second call without a new GridPos moves by zero.
		/// </summary>
		internal virtual void AdvanceGridPos() //Step by line
		{
			//Move to next line, but keep X the same...
			this.GridPos = new RectangleF(this.DrawRect.X, this.gridPosition.Y + this.gridPosition.Height, 0, 0);
		}

		/// <summary>
		/// Places the cursor after an item: to its right on the same row, or at the left edge of
		/// the next row when WantLF or WantCR is set or the right edge is reached. With container X
		/// 0 and width 500, an item at X 420 with width 80 gives X 500, so Y grows by the item's
		/// height, X returns to 0, and the width is 500.
		/// </summary>
		internal virtual void AdvanceGridPos(DrawItem drawItem)
		{
			//Set place a drawItem we just finished drawing
			RectangleF newPos = new RectangleF(drawItem.DrawRect.X + drawItem.Size.Width, drawItem.DrawRect.Y, 0, 0);

			//Manage LF/CR if necessary
			if(drawItem.WantLF == true || newPos.X >= this.Location.X + this.Size.Width)
			{
				//Advance to next line
				newPos.Y = newPos.Y + drawItem.DrawRect.Height;
			}
			// Both edge tests use X before it is reset, so reaching the edge always moves down and
			// back to the left together.
			if(drawItem.WantCR == true || newPos.X >= this.Location.X + this.Size.Width)
			{
				//Set at line start
				newPos.X = this.Location.X;
			}

			//Set width if we have a CR to the right edge of available area
			newPos.Size = new SizeF(this.Location.X + this.Size.Width - newPos.X,
				drawItem.DrawRect.Height);

			// The new cursor's height is the item's height, which AdvanceGridPos() later uses as
			// the line height.
			this.GridPos = newPos;
		}

		public virtual void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			//Container Containers whatever is in it
			for(int i = 0; i < this.Contents_.Count; i++)
			{
			   // Items are drawn first and the border is drawn on top of them; drawParent is
			   // passed on unchanged.
			   this.Contents_[i].Draw(grfx, drawParent);
			}

			//Draw border
			if(this.borderDefinition != null)
			{
			   this.borderDefinition.Draw(grfx, this.drawRectangle, this.Pen);
			}
		}
	}
}
