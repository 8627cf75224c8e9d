namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// A single piece of text placed by Layout and drawn with the item's font, brush and string
	/// format. Its border starts with no sides.
	/// </summary>
	public class CaptionItem : DrawItem, ICloneable
	{
		//Internal class state
		private string text;
		private StringFormat stringFormat;
		private Font curFont;

		//Property to hold area before draw item's place is determined.
		//This is used by the page break parser.
		internal RectangleF BeforeGridRect;

		//Public Interface
		//Constructor for fixed position caption items
		public CaptionItem(DesignLocation location, DesignSize size, string dataContent):this(dataContent)
		{
			this.designLocationItem = location;
			this.designSizeItem = size;
			this.Border = new BorderObject(false, false, false, false);
		}

		public CaptionItem(string dataContent)
		{
			this.text = dataContent;
			this.stringFormat = null;
			this.BeforeGridRect = Rectangle.Empty;
			this.Border = new BorderObject(false, false, false, false);
		}

		//Clone the instance of this item
		public object Clone()
		{
			CaptionItem clonedItem;

			clonedItem = new CaptionItem(this.text);

			if(this.stringFormat != null)
			{
			   clonedItem.stringFormat = (StringFormat)this.stringFormat.Clone();
			}

			if(this.curFont != null)
			{
			   clonedItem.curFont = (Font)this.curFont.Clone();
			}

			// The remaining item state is copied by the inherited Clone(target) overload.
			this.Clone(clonedItem);

			return clonedItem;
		}

		//The draw interface
		public override void Draw(Graphics grfx, DocContainerBase drawParent)
		{
			float penWidth = 1.0f;

			if(this.penDrawLine == null)
			{
			    this.penDrawLine = new Pen(this.ForeColor, penWidth);
			}

			//Set drawing properties
			this.penDrawLine.DashStyle = DashStyle.Solid;

			//Draw optional border
			if(this.Border != null)
			{
			   // The border goes first so the text is drawn over any background fill.
			   this.Border.Draw(grfx, this.DrawRect, this.Pen);
			}

			//Draw the item
			if(this.text != null && this.text != string.Empty)
			{
				//Draw caption
				grfx.DrawString(this.text, this.Font, this.FontBrush, this.drawRectangle, this.stringFormat);
			}

		}


		//Caption item format layout
		internal override int Layout(Graphics grfx, DocContainerBase container)
		{
		   // Returns 0 when the item is placed. Returns -2 when it does not fit and the caller
		   // must start a new draw area; the draw rectangle then has zero size.
		   int iRet = 0;
		   
		   //Create string format to use for caption
		   this.stringFormat = this.CreateStringFormat();

		   //Determine starting area
		   //Initial settings for width and height, we won't go
		   //beyond referenced container limits.
		   float itemWidth = this.GetExplicitWidth(container);
		   float itemHeight = this.GetExplicitHeight(container);

		   //Determine width
		   if(itemWidth == 0)
		   {
			 // With no explicit width and no text there is nothing to measure, so this is an
			 // error.
			 if(this.text == null || this.text == string.Empty)
			 {
			     throw new Exception(ClassLibrary.DrawingCoreLib.Resources.Localization.Language.s_CaptionItemRequiresExplicit);
			 }

			 SizeF measureSize = grfx.MeasureString(this.text, this.Font);
			 itemWidth = measureSize.Width;
		   }

		   //Make sure we don't exceed the right margin
		   if(this.GetXGrid(container) + itemWidth > container.Location.X + container.Size.Width)
		   {
              // Clamps the width so the right edge meets the container's right edge.
              itemWidth = container.Location.X + container.Size.Width - this.GetXGrid(container);
		   }

		   //Determine height
		   if(itemHeight == 0)
		   {
			   // One line's height comes from a single "X", so it follows the font and not the
			   // text. It is clamped to the container height.
			   itemHeight = grfx.MeasureString("X", this.Font).Height;
			   if(itemHeight > container.DrawRect.Height)
			   {
			       itemHeight = container.DrawRect.Height;
			   }
		   }

		   //Make sure we don't exceed the bottom margin
		   if(this.GetYGrid(container) + itemHeight > container.Location.Y + container.Size.Height)
		   {
              itemHeight = container.Location.Y + container.Size.Height - -this.GetYGrid(container);
		   }


		   //Now, based upon whether there are explicit location values given,
		   //loop until we find a fit, or don't find a fit...
		   if(this.isGridPosItem)
		   {
			   // Only the absolute-X branch repeats, stepping the grid down a line each pass.
			   // IsYOverflow ends it; every other path leaves by break or return.
			   while(true)
			   {
				   //Create current ghost rectangle
				   this.drawRectangle = new RectangleF(this.GetXGrid(container),
					   this.GetYGrid(container), itemWidth, itemHeight);

				   //Check what we have
				   float xDiffAvail = container.QueryHorizantal(this.drawRectangle.X, this.drawRectangle.Width);
				   float yDiffAvail = container.QueryVertical(this.drawRectangle.Y, this.drawRectangle.Height);

				   //Normal check for if we fit in the given area, if so, get out of here
				   if(xDiffAvail >= 0 && yDiffAvail >= 0)
				   {
					  break;
				   }
				   
				   //Do we have enough room for the width, but not for the height?
				   if(xDiffAvail < 0)
				   {
					  //If the user has said this item position is absolute, it
					  //can't possibly fit, so don't draw it on this page and exit
					  if(this.designLocationItem.XType == DesignUnit.InchesCurrent)//Absolute
					  {
							//Caption item can't possibly fit...
							//Now advance grid position to next free area, and advance the
							//ghost rectangle, and set our return code.
							container.AdvanceGridPos();

							//Check if we exceeded container bounds, and if so, out of here
							if(container.IsYOverflow)
							{
								//Initiates a new draw area
								iRet = -2;
								this.drawRectangle.Size = new SizeF(0, 0);
								return iRet;
							}
							//We have not overflowed the container, keep trying to fit
							else
							{
 							    continue;
							}
					  }
					  //However, if the draw item's position is flexible, we'll
					  //myst merely be able to make it fit, since we do have room
					  //for it...
					  //Cut item down to fit...
					  else
					  {
							// xDiffAvail is negative here, so adding it trims the overshoot. A
							// width of 200 with -30 available becomes 170.
							this.drawRectangle.Size = new SizeF(this.drawRectangle.Width + xDiffAvail,
								this.drawRectangle.Height);
							break;
					  }
				   }
				   //We have enough room for the width, but not for the given height
				   //so do the alternative for this scenario
				   else
				   {
					   //This is breaching both X and Y upper limits, but we know at least the
					   //X limit is inside bounds, so we can calc y offset accurately.
 					  //If the user has said this item's position is any way absolute, it
					  //can't possibly fit, so don't draw it on this page and exit
					  if(this.designLocationItem.XType == DesignUnit.InchesCurrent || this.designLocationItem.YType == DesignUnit.InchesCurrent)//Absolute
					  {
							//Caption item can't possibly fit...
							//Now advance grid position to next free area, and advance the
							//ghost rectangle, and set our return code.
							//Not checking Y overflow since we know we have a Y overflow
							//and X will be handled in Draw method...
							//Initiates a new draw area
							iRet = -2;
							this.drawRectangle.Size = new SizeF(0, 0);
							return iRet;
					  }
					  //However, if the draw item's position is flexible, we'll
					  //merely be able to make it fit, since we do Vertical room
					  //for it...
					  //Cut item down to fit...
					  else
					  {
							// yDiffAvail is negative here, so adding it trims the height by the
							// overshoot.
							this.drawRectangle.Size = new SizeF(this.drawRectangle.Width,
								this.drawRectangle.Height + yDiffAvail);
	  					    break;
					  }
				   }
			   }
		   }

		   //Handle as given grid()==(0,0) case, where place in front of
		   //cursor position somewhere in current free area...
		   container.AdvanceGridPos(this);
		   // The grid position was moved past this item just above, on every path that reaches
		   // here.
		   return iRet;
		}

	}
}
