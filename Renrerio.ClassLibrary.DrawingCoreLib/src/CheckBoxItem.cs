namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// A square box followed by its text. The box size comes from the font's "X", and the text is
	/// drawn after a leading space.
	/// </summary>
	public class CheckBoxItem : DrawItem, ICloneable
	{
		//Internal class state
		private string text;
		private bool isChecked;
		private StringFormat stringFormat;
		private Font curFont;

		//List of block of strings, each "block" element of the list occupies
		//a row of text that may be wrapped, "block's" elements are rectangles
		//that describe how a block of text is drawn on a per-line basis, and
		//the whole of the blocks structure describes how this itme is laid out
		private List<List<RectangleF>> blocks;

		//Property to hold area before draw item's place is determined.
		//This is used by the page break parser.
		internal RectangleF BeforeGridRect;

		//Public Interface
		//Constructor for fixed position text items

		public CheckBoxItem(DesignLocation location, DesignSize size, string text, bool isChecked):this(text, isChecked)
		{
			this.designLocationItem = location;
			this.designSizeItem = size;
		}

		//Constructor for fixed position text items
		public CheckBoxItem(DesignLocation location, DesignSize size, FontDrawStyle fontDrawStyle, 
			string text, bool isChecked):this(text, isChecked)
		{
			this.designLocationItem = location;
			this.designSizeItem = size;
			this.FontDrawStyle = fontDrawStyle;
		}

		public CheckBoxItem(string text, bool isChecked)
		{
			this.text = text;
			this.isChecked = isChecked;
			this.stringFormat = null;
			this.BeforeGridRect = Rectangle.Empty;
			this.blocks = new List<List<RectangleF>>();
		}

		//Property interface
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		//Clone the instance of this item
		public object Clone()
		{
			CheckBoxItem clonedItem;

			// The clone gets the same text and checked state. Its blocks list starts empty.
			clonedItem = new CheckBoxItem(Text, this.isChecked);

			if(this.stringFormat != null)
			{
			   clonedItem.stringFormat = (StringFormat)this.stringFormat.Clone();
			}

			if(this.curFont != null)
			{
			   clonedItem.curFont = (Font)this.curFont.Clone();
			}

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

			//Figure size of box
			SizeF boxSize;
			// The box is 65% of an "X" in each direction and starts 15% of the line height below
			// the top. An "X" of 12 by 20 gives a 7.8 by 13 box, 3 below the item's top.
			boxSize = grfx.MeasureString("X", this.Font);
			float boxY = this.drawRectangle.Y + boxSize.Height * 0.15f;
			boxSize = new SizeF(boxSize.Width * 0.65f, boxSize.Height * 0.65f);

			//Find horizontal placement...
            float xDraw = this.DrawRect.X;
			if(this.Halign == Halign.Center)
			{
			  //Get the space needed for the text
			  SizeF textSize = grfx.MeasureString(this.Text, this.Font);
			  // The box plus text width is capped at the item width, so the centred start never
			  // lies left of the item. With width 200 and 120 needed, the offset is 40.
			  float totalNeeded = boxSize.Width + textSize.Width;
			  if(totalNeeded > this.DrawRect.Width)
			  {
			     totalNeeded = this.DrawRect.Width;
			  }

			  //Center it...
			  float xFreeSpace = this.DrawRect.Width - totalNeeded;
			  xDraw = xDraw + (xFreeSpace / 2.0f);
			}
			else if(this.Halign == Halign.Right)
			{
			  //Get the space needed for the text
			  SizeF textSize = grfx.MeasureString(this.Text, this.Font);
			  // Same cap as for centring, so right alignment never starts left of the item.
			  float totalNeeded = boxSize.Width + textSize.Width;
			  if(totalNeeded > this.DrawRect.Width)
			  {
			     totalNeeded = this.DrawRect.Width;
			  }

			  //Right align it...
              xDraw = xDraw + this.DrawRect.Width - totalNeeded;
			}
			else
			{
			  // Left and any other alignment start at the item's left edge.
			  xDraw = this.DrawRect.X;
			}

 	        //Draw the box
			grfx.DrawRectangle(this.penDrawLine, 
				xDraw, boxY, boxSize.Width, boxSize.Height);

	        //Draw the check box 'X'
			if(this.isChecked)
			{
			   // A checked state is drawn as both diagonals of the box.
			   grfx.DrawLine(this.penDrawLine, 
				   xDraw, boxY, xDraw + boxSize.Width, boxY + boxSize.Height);
               grfx.DrawLine(this.penDrawLine, 
 				   xDraw, boxY + boxSize.Height, xDraw + boxSize.Width, boxY);
			}

			//Draw text
			RectangleF textRect = new RectangleF(xDraw + boxSize.Width, 
				this.drawRectangle.Y, this.drawRectangle.Width - boxSize.Width, this.drawRectangle.Height);
			// The text area starts right after the box and is as tall as the item: the string
			// format draws whole lines only. The space keeps the text off the box edge.
			string text = " " + this.Text;

			grfx.DrawString(text, this.Font, this.FontBrush, textRect, this.stringFormat);
		}


		//CheckBox items format layout
		internal override int Layout(Graphics grfx, DocContainerBase container)
		{
		   // Return codes match CaptionItem: 0 when placed, -2 when a new draw area is needed.
		   int iRet = 0;
		   
		   //Create string format to use for text
		   this.stringFormat = this.CreateStringFormat();

		   //Determine starting area
		   //Initial settings for width and height, we won't go
		   //beyond referenced container limits.
		   float itemWidth = this.GetExplicitWidth(container);
		   float itemHeight = this.GetExplicitHeight(container);

		   // "X" stands in for the box and the space matches the one added in Draw, so the
		   // measured width covers box and text together.
		   string textToUse = "X " + this.Text;

  		   //Get dimensions of text calculation, we must perform it even
		   //if neither dimension is listed so that we accurately calculate
		   //the item's width, and then evenly divide it by the number of lines...
		   SizeF calcSize = grfx.MeasureString(textToUse, this.Font);

		   //Determine width
		   if(itemWidth == 0) 
		   {
			   itemWidth = calcSize.Width;
		   }

		   //Make sure we don't exceed the right margin
		   if(this.GetXGrid(container) + itemWidth > container.Location.X + container.Size.Width)
		   {
              itemWidth = container.Location.X + container.Size.Width - this.GetXGrid(container);
		   }

		   //Determine height
		   if(itemHeight == 0)
		   {
			   // The height comes from the measured text and is clamped to the container height.
			   itemHeight = calcSize.Height;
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
			   // Only the absolute-X branch repeats, one grid line per pass, until IsYOverflow
			   // returns -2. Other paths break or return at once.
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
							//Check item can't possibly fit...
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
							// xDiffAvail is negative here, so this trims the width by exactly the
							// overshoot.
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
							//Check item can't possibly fit...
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
							// yDiffAvail is negative here, so this trims the height by exactly the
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
		   return iRet;
		}
	}
}
