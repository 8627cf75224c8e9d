/*
 * Lays out and draws a block of text whose string may carry inline tags: b, i, u and s change the
 * font style, and br ends a line. Layout resets per-pass state and then calls Measure, which runs
 * SegmentItem (tag scan), then SegmentString (split on line breaks), then MeasureSegmentString,
 * then StringSegment.MeasureString. Each step moves a shared layout rectangle forward and updates
 * the container's LineHeight. The measured segments are then grouped into lines and blocks, sized
 * and aligned, and Draw walks those blocks in the same order. Negative codes mark text that did
 * not fit; a positive result is the character index at which the remaining text continues.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
	public class TextItem : DrawItem, ICloneable {
		/// <summary>
		/// One run of text in a single font, with its measured start point and size. IsNewLine
		/// marks the segment that ends its line; BuildBlocksArray and DrawTextLine both split lines
		/// at that flag.
		/// </summary>
		private class StringSegment {
			public string Text;
			public Font Font;
			public PointF Begin;
			public SizeF Size;
			public bool IsNewLine;
			public int Recursions;
			public StringFormat StrFormat;

			public StringSegment( string text, Font font ) {
				this.Text = text;
				this.Font = font;
				this.Begin = new PointF( 0, 0 );
				this.Size = new SizeF( 0, 0 );
				this.IsNewLine = false;
				this.Recursions = 0;
				}

			/// <summary>
			/// Returns 0 when the whole segment was placed, -1 or -2 when it is too tall for the
			/// remaining area, or the number of characters that fit when wrapping cut it short.
			/// Example: 100 units remain and the text needs 150, so it is re-measured in a 100-wide
			/// box; if 20 characters fit, Text keeps those 20, the layout moves to the next line,
			/// and 20 is returned so the caller starts the next segment at character 20.
			/// </summary>
			public int MeasureString( Graphics grfx, TextItem item, DocContainerBase container, ref RectangleF layoutArea, StringFormat stringFormat ) {
				PointF layoutPoint = new PointF( 0, 0 );
				string stringToMeasure = Text;

				this.StrFormat = stringFormat;
				this.Begin = layoutArea.Location;

				// An empty segment still takes up one line of height: it uses the height of "G"
				// when no line height is recorded yet, and otherwise the current line height.
				if(string.IsNullOrEmpty( stringToMeasure )) {
					if(container.LineHeight == 0.0f)
						this.Size = grfx.MeasureString( "G", this.Font );
					else
						this.Size.Height = container.LineHeight;

					this.Size.Width = 0;
					}
				else {

					// GDI+ leaves trailing spaces out of its measurement by default, so the flag
					// is set for this segment. The flag is set on the format object passed in,
					// which MeasureSegmentString reuses for every segment in its loop.
					if(this.Text.Substring( stringToMeasure.Length - 1 ) == " ") {
						this.StrFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
						}

					// Remove the Escape at the end of the string
					bool hasEsc = false;
					// When the pad escape is present, only one character after it is kept. The
					// segment is then stretched to the remaining width and ends the line, so
					// DrawTextLine can later fill that width.
					stringToMeasure = RemoveEscape(stringToMeasure, ESCPADCHAR, out hasEsc);

					this.Size = grfx.MeasureString( stringToMeasure, this.Font, layoutPoint, this.StrFormat );
					if(hasEsc) {
						if(this.Size.Width <= layoutArea.Size.Width) {
							this.Size.Width = layoutArea.Size.Width;
							this.IsNewLine = true;
							}
						}
					}

				// Uses the taller of this segment and the line built so far. On overflow the line
				// height is reset, and -1 (empty text) or -2 (text) tells callers that the page is
				// full.
				if(Math.Max( this.Size.Height, container.LineHeight ) > layoutArea.Height) {
					container.LineHeight = 0.0f;
					if(string.IsNullOrEmpty( this.Text ))
						return -1;
					else
						return -2;
					}

				// The segment fits across. The line height grows to the tallest segment. A
				// line-ending segment moves the area to the next line; any other segment moves X
				// past itself and narrows the width.
				if(this.Size.Width <= layoutArea.Size.Width) {
					container.LineHeight = Math.Max( container.LineHeight, this.Size.Height );
					if(this.IsNewLine) {
						item.AdvanceNextLine( container, container.LineHeight, ref layoutArea );
						container.LineHeight = 0.0f;
						}
					else {
						layoutArea.X = this.Begin.X + this.Size.Width;
						layoutArea.Width -= this.Size.Width;

						}

					return 0;
					}

				// The box is one line tall, so charsFit counts only what fits on this line. The
				// height gets 5% slack and is rounded up: 14 becomes 14.7, then 15.
				if(item.wrapText) {
					SizeF newSize = new SizeF( layoutArea.Width, (float)System.Math.Ceiling( this.Size.Height * 1.05 ) );

					int charsFit, linesFit;
					this.Size = grfx.MeasureString( this.Text, this.Font, newSize, item.stringFormat, out charsFit, out linesFit );
					// Nothing fits at the current X, so the text moves to a fresh line and is
					// measured again. Recursions is post-incremented and compared with 1, so a
					// third consecutive zero fit throws.
					if(charsFit == 0) {
						this.Size.Height = newSize.Height;
						item.AdvanceNextLine( container, container.LineHeight, ref layoutArea );
						container.LineHeight = 0.0f;
						if(this.Recursions++ > 1) {
							throw new Exception( Language.s_ItemNotFitLine + this.Text );
							}

						return MeasureString( grfx, item, container, ref layoutArea, this.StrFormat );
						}
					else {
						// The text is cut to the characters that fit; the caller builds a new
						// segment for the rest, starting at charsFit.
						this.Recursions = 0;
						container.LineHeight = Math.Max( container.LineHeight, (float)System.Math.Ceiling( (double)this.Size.Height ) );
						this.Text = this.Text.Substring( 0, charsFit );
						item.AdvanceNextLine( container, container.LineHeight, ref layoutArea );
						container.LineHeight = 0.0f;
						this.IsNewLine = true;
						return charsFit;
						}
					}

				// Without wrapping, under InchesCurrent, a line that does not begin at the
				// container's left edge is moved down whole. It is restarted at the left on the
				// next line, and this segment follows it there.
				if(item.designSizeItem.XType == DesignUnit.InchesCurrent) {
					RectangleF currentLine = GetBeginCurrentLine( item );
					if(currentLine.X > container.Location.X) {
						item.AdvanceNextLine( container, container.LineHeight, ref layoutArea );
						container.LineHeight = 0.0f;
						if(this.Size.Height > layoutArea.Height) {
							return -2;
							}

						item.RelocateStringSegments( currentLine.Location, ref layoutArea );
						this.Begin = layoutArea.Location;
						}
					}

				// Otherwise the segment stays where it began and the area moves past it, even if
				// it runs beyond the available width.
				layoutArea.X = this.Begin.X + this.Size.Width;
				layoutArea.Width -= this.Size.Width;
				layoutArea.Y = this.Begin.Y;
				return 0;
				}

			/// <summary>
			/// Walks the segments backwards until one that ends a line. Along the way it takes the
			/// start of the earliest segment on the current line, adds up the widths and keeps the
			/// largest height.
			/// </summary>
			private RectangleF GetBeginCurrentLine( TextItem item ) {
				RectangleF retVal = new RectangleF( this.Begin, this.Size );
				for(int i = item.stringSegments.Count - 1; i >= 0; --i) {
					StringSegment ss = item.stringSegments[i];
					if(this != ss) {
						if(ss.IsNewLine)
							break;

						retVal.Location = ss.Begin;
						retVal.Width += ss.Size.Width;
						retVal.Height = Math.Max( ss.Size.Height, retVal.Height );
						}
					}

				return retVal;
				}
			/// <summary>
			/// Only the last occurrence counts. Example: "ab" + escape + "-xy" becomes "ab-" with
			/// hasEsc true. An escape at the very end leaves the string unchanged and hasEsc false.
			/// </summary>
			private string RemoveEscape( string inBuffer, string escape, out bool hasEsc ) {
				string stripped = inBuffer;
				hasEsc = false;
				int escPos = inBuffer.LastIndexOf( escape );
				if(escPos >= 0) {
					int endPos = escPos + escape.Length;
					if(endPos < inBuffer.Length) {
						stripped = inBuffer.Substring( 0, escPos ) + inBuffer.Substring( endPos, 1 );
						hasEsc = true;
						}
					}

				return stripped;
				}
			}

		private bool pgBreakBefore = false;
		private bool keepTogether = false;
		private string text = null;
		private bool wrapText = true;
		private List<StringSegment> stringSegments = null;
		private StringFormat stringFormat = null;
		private Font curFont = null;
		/// <summary>
		/// Each block is a list of line rectangles. Measure fills it and positions the lines; Draw
		/// reads it in order.
		/// </summary>
		private List<List<RectangleF>> blocks = new List<List<RectangleF>>();
		internal RectangleF BeforeGridRect;
		/// <summary>
		/// Opening tags OR their style bit in. Closing tags flip it with XOR, which clears the bit
		/// when the matching opening tag set it.
		/// </summary>
		private static readonly Dictionary<string, Func<FontStyle, FontStyle>> TagsStyles = new Dictionary<string, Func<FontStyle, FontStyle>>() {
			["b" ] = ( style ) => style | FontStyle.Bold,
			["u" ] = ( style ) => style | FontStyle.Underline,
			["i" ] = ( style ) => style | FontStyle.Italic,
			["s" ] = ( style ) => style | FontStyle.Strikeout,
			["/b"] = ( style ) => style ^ FontStyle.Bold,
			["/u"] = ( style ) => style ^ FontStyle.Underline,
			["/i" ] = ( style ) => style ^ FontStyle.Italic,
			["/s"] = ( style ) => style ^ FontStyle.Strikeout
		};

		public TextItem() : this( string.Empty ) {
			}


		public TextItem( DesignLocation location, DesignSize size, FontDrawStyle fontDrawStyle, string text )
			: this( text ) {
			this.designLocationItem = location;
			this.designSizeItem = size;
			this.FontDrawStyle = fontDrawStyle;
			}

		public TextItem( string text ) {
			this.text = text;
			this.stringSegments = null;
			this.stringFormat = null;
			this.wrapText = true;
			this.pgBreakBefore = false;
			this.keepTogether = false;
			this.BeforeGridRect = Rectangle.Empty;
			this.blocks = new List<List<RectangleF>>();
			}

		public TextItem( DesignLocation location, DesignSize size, string text )
			: this( text ) {
			this.designLocationItem = location;
			this.designSizeItem = size;
			}

		public string Text {
			get { return this.text; }
			set { this.text = value; }
			}

		public bool PgBreakBefore {
			get { return this.pgBreakBefore; }
			set { this.pgBreakBefore = value; }
			}

		public bool KeepTogether {
			get { return this.keepTogether; }
			set { this.keepTogether = value; }
			}

		public bool WrapText {
			get {
				return this.wrapText;
				}
			set {
				this.wrapText = value;
				}
			}

		/// <summary>
		/// stringSegments and blocks are not copied. The new item starts with the constructor's
		/// null segment list and an empty blocks list until it is laid out.
		/// </summary>
		public object Clone() {

			TextItem ti = new TextItem( this.Text );
			ti.wrapText = this.wrapText;

			if(this.stringFormat != null)
				ti.stringFormat = (StringFormat)this.stringFormat.Clone();

			if(this.curFont != null)
				ti.curFont = (Font)this.curFont.Clone();

			Clone( ti );

			return ti;
			}

		/// <summary>
		/// An unknown tag returns the same Font object. A known tag builds a new Font from the
		/// current one with the changed style.
		/// </summary>
		private static Font CreateFontByTags( string tag, Font curFont ) {
			if (TagsStyles.ContainsKey( tag )) {
				curFont = new Font( curFont, TagsStyles[tag].Invoke( curFont.Style ) );
				}

			return curFont;
			}

		/// <summary>
		/// This item keeps the text before charIndex, and the returned item takes the rest and
		/// shares curFont. Example: "Hello" split at 2 leaves "He" and returns "llo". Returns null
		/// when charIndex is past the end.
		/// </summary>
		internal TextItem Bifurcate( int charIndex ) {
			if(this.Text.Length >= charIndex) {
				TextItem newText = new TextItem( this.Text.Substring( charIndex ) );
				this.Clone( newText );
				newText.curFont = this.curFont;

				this.Text = this.Text.Substring( 0, charIndex );

				return newText;
				}

			return null;
			}

		/// <summary>
		/// segIndex carries over from line to line, because the segments are stored flat and each
		/// line consumes the next run of them.
		/// </summary>
		public override void Draw( Graphics grfx, DocContainerBase drawParent ) {
			int segIndex = 0;
			for(int i = 0; i < blocks.Count; i++) {
				List<RectangleF> lines = blocks[i];
				for(int j = 0; j < lines.Count; j++) {
					RectangleF lineBlock = lines[j];
					segIndex = DrawTextLine( grfx, lineBlock, segIndex, drawParent );
					}
				}

			if(this.borderDefinition != null)
				this.borderDefinition.Draw( grfx, this.drawRectangle, this.Pen );

			}

		/// <summary>
		/// Draws segments from segIndex until one that ends the line, and returns the index after
		/// it.
		/// </summary>
		private int DrawTextLine( Graphics grfx, RectangleF lineBlock, int segIndex, DocContainerBase drawParent ) {
			int result = segIndex;

			PointF layoutPoint = new PointF( lineBlock.X, lineBlock.Y );
			for(; result < this.stringSegments.Count; result++) {
				StringSegment ss = this.stringSegments[result];

				// A segment shorter than its line is aligned to the line's bottom. Example: line Y
				// 100, height 20, segment 14 gives a Y of 106.
				if(Math.Floor( ss.Size.Height ) < Math.Floor( lineBlock.Height )) {
					layoutPoint.Y = lineBlock.Y + lineBlock.Height - ss.Size.Height;
					}
				else {
					layoutPoint.Y = lineBlock.Y;
					}

				// The parent is detected by its type name. Only then are the page-number and
				// page-count escapes replaced, and the pad escape drawn through DrawStringPadded
				// over the line's size.
				if(drawParent.GetType().Name == "Page") {
					string pageText = ss.Text.Replace( ESCPAGENBR, ((Page)drawParent).PageNbr.ToString() );
					pageText = pageText.Replace( ESCPAGESCOUNT, ((Page)drawParent).PagesCount.ToString() );

					int charPos = pageText.LastIndexOf( ESCPADCHAR );
					if(charPos >= 0 && pageText.Length > charPos + ESCPADCHAR.Length) {
						string formatedStr = pageText.Substring( 0, charPos );
						string pad = pageText.Substring( charPos + ESCPADCHAR.Length, 1 );
						SubStringSegment.DrawStringPadded( grfx, ss.Font, FontBrush, ss.StrFormat, layoutPoint, lineBlock.Size, formatedStr, pad );
						}
					else {
						grfx.DrawString( pageText, ss.Font, this.FontBrush, layoutPoint, ss.StrFormat );
						}
					}
				else {
					grfx.DrawString( ss.Text, ss.Font, this.FontBrush, layoutPoint, ss.StrFormat );
					}

				layoutPoint.X += ss.Size.Width;
				if(ss.IsNewLine)

					return ++result;
				}
			return result;
			}

		/// <summary>
		/// Starting at the first segment whose Begin.X exactly equals leftEdge.X, each segment from
		/// there on is placed one after another from layoutArea's location. Each placed segment
		/// moves the area forward.
		/// </summary>
		internal void RelocateStringSegments( PointF leftEdge, ref RectangleF layoutArea ) {
			bool relocated = false;
			for(int i = 0; i < this.stringSegments.Count; i++) {
				StringSegment ss = this.stringSegments[i];
				if(leftEdge.X == ss.Begin.X || relocated) {
					ss.Begin = layoutArea.Location;
					layoutArea.X += ss.Size.Width;
					layoutArea.Width -= ss.Size.Width;
					relocated = true;
					}
				}
			}

		/// <summary>
		/// Each pass starts again from the item's base Font, a new format and an empty segment
		/// list, so earlier tag styles and segments do not carry over. A nonzero result from
		/// base.Layout is returned without measuring.
		/// </summary>
		internal override int Layout( Graphics grfx, DocContainerBase container ) {
			this.BeforeGridRect = container.GridPos;
			this.curFont = this.Font;
			this.stringFormat = CreateStringFormat();
			this.stringSegments = new List<StringSegment>();

			int charPos = base.Layout( grfx, container );
			if(charPos == 0) {
				RectangleF layoutArea = this.drawRectangle;
				charPos = Measure( grfx, container, ref layoutArea );

				if(charPos == 0 && IsGridItem) {
					DrawItem.AdvanceGridPos( container, layoutArea );
					}
				}

			return charPos;
			}

		/// <summary>
		/// Only grid items are segmented. A non-wrapping item that overflows drops its segments and
		/// reports -2. Otherwise drawRectangle is anchored at the first segment. Each block is
		/// sized as its widest line by its summed heights, and the blocks are stacked to get the
		/// total size.
		/// </summary>
		private int Measure( Graphics grfx, DocContainerBase container, ref RectangleF layoutArea ) {
			int nextPageCharIndex = 0;

			if(this.IsGridItem) {
				nextPageCharIndex = SegmentItem( grfx, container, ref layoutArea );
				if(nextPageCharIndex == -2 && !this.wrapText) {
					this.stringSegments.Clear();
					return nextPageCharIndex;
					}

				this.blocks = BuildBlocksArray();
				if(this.stringSegments.Count > 0)
					this.drawRectangle.Location = this.stringSegments[0].Begin;

				List<SizeF> blocksSize = new List<SizeF>();
				SizeF maxSize = new SizeF( 0, 0 );
				for(int i = 0; i < this.blocks.Count; i++) {                
					SizeF size = MeasureBlockSize(this.blocks[i]);
					maxSize.Width = Math.Max( maxSize.Width, size.Width );
					maxSize.Height += size.Height;
					blocksSize.Add( size );
					}

				// Auto width uses the first block's width when there are several blocks, and the
				// widest block when there is one.
				if(this.designSizeItem.Width == 0) {
					if(this.blocks.Count > 1)
						this.drawRectangle.Width = blocksSize[0].Width;
					else
						this.drawRectangle.Width = maxSize.Width; 
					}

				if(this.designSizeItem.Height == 0)
					this.drawRectangle.Height = maxSize.Height;

				// With InchesCurrent vertical placement, text that runs past the container's
				// bottom is reported as -2 even after being measured.
				if(this.designLocationItem.YType == DesignUnit.InchesCurrent) {
					if(this.drawRectangle.Y + this.drawRectangle.Height > container.DrawRect.Y + container.DrawRect.Height)
						nextPageCharIndex = -2;
					}

				LocateBlocks(blocksSize);
				}

			return nextPageCharIndex;
			}

		/// <summary>
		/// Lines end at IsNewLine segments. A new block starts whenever a line's starting X,
		/// rounded down, differs from where the current block started. Example: lines starting at
		/// 10.2, 10.7 and 50 give two blocks.
		/// </summary>
		private List<List<RectangleF>> BuildBlocksArray() {
			List<List<RectangleF>> retVal = new List<List<RectangleF>>();
			List<RectangleF> block = new List<RectangleF>();
			PointF ptLine = new PointF(0, 0);
			SizeF sizeLine = new SizeF(0, 0);
			float currX = 0.0f;
			bool blockStart = true;
			bool strSegBegin = false;
			for(int i = 0; i < this.stringSegments.Count; i++) {
				StringSegment ss = this.stringSegments[i];
				if(!strSegBegin) {
					ptLine = new PointF( ss.Begin.X, ss.Begin.Y );
					sizeLine = new SizeF( 0, 0 );

					strSegBegin = true;

					if(!blockStart && Math.Floor( currX ) != Math.Floor( ss.Begin.X ))
						blockStart = true;
					}

				if(blockStart) {
					sizeLine.Height = ss.Size.Height;
					sizeLine.Width = ss.Size.Width;
					currX = ss.Begin.X;
					if(block.Count > 0) {
						retVal.Add( block );
						block = new List<RectangleF>();
						}

					blockStart = false;
					}
				else {
					sizeLine.Height = Math.Max( sizeLine.Height, ss.Size.Height );
					sizeLine.Width += ss.Size.Width;
					}

				if(ss.IsNewLine) {
					block.Add( new RectangleF( ptLine, sizeLine ) );
					strSegBegin = false;
					}
				}

			// A final line without a line-ending segment is still kept.
			if(strSegBegin) {
				block.Add( new RectangleF( ptLine, sizeLine ) );
				}

			if(block.Count > 0)
				retVal.Add( block );

			return retVal;
			}

		private SizeF MeasureBlockSize( List<RectangleF> lines ) {
			SizeF result = new SizeF( 0, 0 );

			for(int i = 0; i < lines.Count; i++) {
				RectangleF size = lines[i];
				result.Width = Math.Max( result.Width, size.Width );
				result.Height += size.Height;
				}
			return result;
			}

		/// <summary>
		/// The first block uses drawRectangle. Each later block starts at its first line, reaches
		/// drawRectangle's right edge and fills the height left below the blocks placed so far.
		/// Vertical alignment is applied only when there is a single block.
		/// </summary>
		private void LocateBlocks( List<SizeF> blocksSize ) {
			RectangleF currBlock = this.drawRectangle;
			float currBlockRightMargin = this.drawRectangle.X + this.drawRectangle.Width;
			float currBlockBottom = this.drawRectangle.Y;
			for(int i = 0; i < this.blocks.Count; i++) {
				List<RectangleF> lines = this.blocks[i];
				SizeF blockSize = blocksSize[i];
				if(i > 0) {
					currBlock.X = lines[0].Left;
					currBlock.Y = lines[0].Top;
					currBlock.Width = currBlockRightMargin - currBlock.Left;
					currBlock.Height = this.drawRectangle.Y + this.drawRectangle.Height - currBlockBottom;                
					}

				RectangleF blckReal = new RectangleF(currBlock.Location, blockSize);

				if(this.Halign == Halign.Right)
					blckReal.X = (float)Math.Floor( currBlock.X + currBlock.Width - blckReal.Width );
				else if(this.Halign == Halign.Center)
					blckReal.X = currBlock.X + (currBlock.Width - blckReal.Width) / 2;

				if(this.blocks.Count == 1) {
					if(this.verticalAlign == Valign.Bottom) 
						blckReal.Y = currBlock.Y + currBlock.Height - blckReal.Height;
					else if(this.Valign == Valign.Center) 
						blckReal.Y = currBlock.Y + ( currBlock.Height - blckReal.Height ) / 2;
					}

				LocateLines(lines, blckReal);
				currBlockBottom += blockSize.Height;
				}
			}

		/// <summary>
		/// RectangleF is a struct, so each adjusted line is written back into the list.
		/// </summary>
		private void LocateLines( List<RectangleF> lines, RectangleF block ) {
			float currLineY = block.Location.Y;
			for(int j = 0; j < lines.Count; j++) {
				RectangleF line = lines[j];
				if(this.Halign == Halign.Left) {
					line.X = block.Location.X;
					}
				else if(this.Halign == Halign.Right) {
					line.X = (float)Math.Floor( block.X + block.Width - line.Width );
					}
				else if(this.Halign == Halign.Center) {
					line.X = block.X + (block.Width - line.Width) / 2;
					}

				line.Y = currLineY;
				currLineY += line.Height;
				lines[j] = line;
				}
			}

		/// <summary>
		/// Keeps creating segments from the rest of the string: a positive fit count moves segStart
		/// forward, and 0 ends the loop. Example: 50 characters with 20 fitting gives segStart 20,
		/// then the rest fits and 0 is returned. If that second piece returned -2, the result would
		/// be 20, the number of characters already placed. A -2 on the first piece, after earlier
		/// segments exist, gives -5000 instead.
		/// </summary>
		private int MeasureSegmentString( Graphics grfx, string subText, Font font, bool isNewLine, DocContainerBase container, ref RectangleF layoutArea, out int nextPageCharIndex ) {
			StringSegment ss;

			// One typographic format copy serves every segment of this string.
			StringFormat mlStrFormat = new StringFormat( StringFormat.GenericTypographic );
			int segStart = 0;
			int charsFit = 0;
			nextPageCharIndex = -1;
			do {
				ss = new StringSegment( subText.Substring( segStart ), font );
				ss.IsNewLine = isNewLine;
				charsFit = ss.MeasureString( grfx, this, container, ref layoutArea, mlStrFormat );

				if(charsFit < 0) {
					if(!this.wrapText) {
						return -2;
						}

					if(charsFit == -1)
						return charsFit;
					else if(charsFit == -2 && this.stringSegments.Count > 0) {
						if(segStart == 0)
							return -5000;
						else {
							return segStart;
							}
						}

					return charsFit;
					}

				// A grid item whose area height has gone negative stops here and returns how many
				// characters it placed.
				if(layoutArea.Height < 0 && this.IsGridItem) {
					return segStart;
					}

				this.stringSegments.Add( ss );
				segStart += charsFit;
				} while(charsFit > 0);

			return 0;
			}

		/// <summary>
		/// A positive length takes that many characters and a negative one takes the rest of the
		/// text. Zero adds a single empty line-ending segment, which is how a br with no text
		/// before it takes up a line.
		/// </summary>
		private int SegmentString( Graphics grfx, int startIndex, int length, Font font, bool isNewline, DocContainerBase container, ref RectangleF layoutArea, out int nextPageCharIndex ) {
			int charsFit = 0;
			int segStart = 0;
			nextPageCharIndex = -1;
			string subText = string.Empty;
			if(length > 0) {
				subText = text.Substring( startIndex, length );
				}
			else if(length < 0) {
				subText = text.Substring( startIndex );
				length = subText.Length;
				}
			else {
				return MeasureSegmentString(grfx, string.Empty, font, true, container, ref layoutArea, out nextPageCharIndex );
				}

			while(segStart < length) {
				int partStart = segStart;
				// Splits on the platform line break, or else on "\n\r". Each piece before a break
				// becomes a line-ending segment, and 2 characters are skipped past the break.
				int pos = subText.IndexOf( Environment.NewLine, segStart );
				if(pos < 0)
					pos = subText.IndexOf( "\n\r", segStart );

				if(pos > 0) {
					charsFit = MeasureSegmentString( grfx, subText.Substring( segStart, pos - segStart ), font, true, container, ref layoutArea, out nextPageCharIndex );
					segStart = pos + 2;
					}
				else {
					charsFit = MeasureSegmentString( grfx, subText.Substring( segStart ), font, isNewline, container, ref layoutArea, out nextPageCharIndex );
					segStart = subText.Length;
					}

				// Fit codes are turned into absolute resume indexes in nextPageCharIndex. For -1
				// the index is the position after the piece, or -1 at the end of the text. For -2
				// it is the start of the piece. Positive and -5000 results return that index
				// directly.
				if(charsFit == -1) {
					nextPageCharIndex = startIndex + segStart;
					if(nextPageCharIndex >= startIndex + subText.Length)
						nextPageCharIndex = -1;

					break;
					}
				else if(charsFit == -2) {
					nextPageCharIndex = startIndex + partStart;
					break;
					}
				else if(charsFit > 0) {
					nextPageCharIndex = startIndex + partStart + charsFit;
					return nextPageCharIndex;
					}
				else if(charsFit == -5000) {
					nextPageCharIndex = startIndex + partStart;
					return nextPageCharIndex;
					}
				}

			return charsFit;
			}

		/// <summary>
		/// Text between tags is segmented in the current font, and each tag then changes curFont.
		/// segCounter counts pieces already placed, so an overflow after them resumes at
		/// segmentStart. lastAbleTobreakPos records a tag that directly follows the previous one,
		/// so a break can fall before the whole run of tags.
		/// </summary>
		private int SegmentItem( Graphics grfx, DocContainerBase container, ref RectangleF layoutArea ) {
			int charsFit = 0;
			int segmentStart = 0;
			int pageBreak = -1;
			int splitPos = 0;
			int end = -1;
			int segCounter = 0;
			int lastAbleTobreakPos = -1;
			do {
				int start, startInd;
				string tag = GetTag( text, segmentStart, out start, out end );

				if(start < 0) { //no more tags
					charsFit = SegmentString( grfx, segmentStart, -1, this.curFont, false, container, ref layoutArea, out pageBreak );
					if(charsFit != 0) {
						return charsFit;
						}

					// Moves past the end so the loop stops.
					segmentStart = text.Length + 1;
					continue;
					}

				switch(tag) {
					case "br":
						if(start - segmentStart > 0) {
							charsFit = SegmentString( grfx, segmentStart, start - segmentStart, this.curFont, true, container, ref layoutArea, out pageBreak );
							}
						else {
							charsFit = SegmentString( grfx, segmentStart, 0, this.curFont, true, container, ref layoutArea, out pageBreak );
							}

						if(charsFit != 0) {
							return SetPageBreak( charsFit, end, segCounter, segmentStart );
							}

						segCounter++;
						break;
					default: //process inner string or process tag
						if(start - segmentStart > 0) {
							charsFit = SegmentString( grfx, segmentStart, start - segmentStart, this.curFont, false, container, ref layoutArea, out pageBreak );
							if(charsFit != 0) {
								// A result equal to pageBreak is a resume index that came back
								// from SegmentString, not a fit code.
								if(charsFit == pageBreak) {
									if(lastAbleTobreakPos >= 0)
										return lastAbleTobreakPos;
									else
										return segmentStart;
									}
								else if(charsFit == -2 && segCounter > 0) {
									return segmentStart;
									}
								else if(charsFit == -1) {
									return end + 1;
									}
								else if(charsFit == -2)
									return charsFit;

								return segmentStart + charsFit;
								}

							segCounter++;
							lastAbleTobreakPos = -1;
							}
						else if(start == segmentStart) {
							lastAbleTobreakPos = segmentStart;
							}
						this.curFont = CreateFontByTags( tag, this.curFont );
						break;
					}
				segmentStart = end + 1;
				} while(segmentStart < text.Length);

				return charsFit;
			}

		/// <summary>
		/// After a br: -1 resumes after the tag, and -2 resumes at the start of the current text
		/// when something was already placed. Any other code is passed through.
		/// </summary>
		private int SetPageBreak( int pageBreak, int endIndex, int segCounter, int start ) {
			if(pageBreak == -1) {
				return endIndex + 1;
				}
			else if(pageBreak == -2) {
				if(segCounter > 0) {
					return start;
					}

				return pageBreak;
				}

			return pageBreak;
			}

		/// <summary>
		/// Accepts the first '&lt;' whose '&gt;' comes before any other '&lt;', and returns the
		/// text between them trimmed and in lower case. Example: "a&lt;&lt;b&gt;" skips the '&lt;'
		/// at 1 and returns "b" with tagStart 2 and tagEnd 4. With no tag, tagStart is -1 and the
		/// result is empty.
		/// </summary>
		private string GetTag( string text, int start, out int tagStart, out int tagEnd ) {
			int pos = tagStart = -1;
			tagEnd = -1;

			do {
				pos = text.IndexOf( '<', start );

				if(pos >= 0) {
					tagStart = pos++;
					int otherTag = text.IndexOf( '<', pos );
					tagEnd = text.IndexOf( '>', pos );
					if(tagEnd >= pos) {
						if(otherTag == -1 || otherTag > tagEnd) {
							return text.Substring( pos, tagEnd - pos ).Trim().ToLower();
							}
						}
					start = pos;
					}
				else
					tagStart = -1;
				}
			while(pos >= 0);
			return string.Empty;
			}

		/// <summary>
		/// DrawTextLine replaces this with the Page's number when drawing.
		/// </summary>
		public static string ESCPAGENBR {
			get {
				return "#?%";
				}
			}

		/// <summary>
		/// DrawTextLine replaces this with the Page's page count, after replacing the page number.
		/// </summary>
		public static string ESCPAGESCOUNT {
			get {
				return "#??%";
				}
			}

		/// <summary>
		/// Marks a pad: MeasureString stretches the segment, and DrawTextLine draws the kept
		/// character through DrawStringPadded.
		/// </summary>
		public static string ESCPADCHAR {
			get {
				return "#%%";
				}
			}

		public static string ESCFONT {
			get {
				return "#%@";
				}
			}
		}
	}
