/*
 * Splits marked-up text into runs that share one font and superscript state, then measures and
 * draws those runs one after another inside a rectangle. Segment turns recognised angle-bracket
 * tags into a list of segments whose fonts build up bold, italic, underline and strikeout styles.
 * Each segment's Text may still hold a TextItem font-signal escape and a trailing pad-character
 * escape. MeasureCollection sizes the whole list as one string through GetMeasureString, and
 * DrawCollection uses that size to place the block by the StringFormat alignments before calling
 * Draw on every segment in list order. Each Draw receives the cursor returned by the previous one,
 * so segments must be drawn in sequence to flow and wrap correctly.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Text;

  internal class SubStringSegment
  {
    public SubStringSegment(string text, Font font)
    {
      this.Text = text;
      this.Font = font;
      this.Begin = new PointF(0F, 0F);
      this.Size = new SizeF(0F, 0F);
      this.IsNewLine = false;
      this.IsSuperScript = false;
      this.Recursions = 0;
    }

    /// <summary>
    /// Maps a lower-case tag to a style change. Opening tags OR in their flag, while closing tags
    /// XOR it. XOR clears a flag that is set but sets one that is not, so a lone "&lt;/b&gt;" turns
    /// bold on. Tags absent from the map, such as "br" and "^", leave the font unchanged in
    /// CreateFontByTags.
    /// </summary>
    private static readonly Dictionary<string, Func<FontStyle, FontStyle>> TagsStyles =
    new Dictionary<string, Func<FontStyle, FontStyle>>
    {
      { "b", style => style | FontStyle.Bold },
      { "u", style => style | FontStyle.Underline },
      { "i", style => style | FontStyle.Italic },
      { "s", style => style | FontStyle.Strikeout },
      { "/b", style => style ^ FontStyle.Bold },
      { "/u", style => style ^ FontStyle.Underline },
      { "/i", style => style ^ FontStyle.Italic },
      { "/s", style => style ^ FontStyle.Strikeout },
    };

    /// <summary>
    /// Set by Segment to the font in force when the run was cut. Draw and MeasureCollection build
    /// copies of it rather than drawing with it directly.
    /// </summary>
    public Font Font { get; internal set; }

    /// <summary>
    /// Returns the text from startIndex up to the first font-signal escape that is followed by a
    /// "[face]" pair, or the whole remainder when there is none. For a valid signal it also outputs
    /// the face name, the single character after ']' and, in indexNext, the index just past that
    /// character. Example: "ab" + escape + "[Symbol]Wcd" from 0 gives "ab", face "Symbol", escChar
    /// 'W' and indexNext at 'c'.
    /// </summary>
    private static string GetEscFontChar(string text, int startIndex,
      out string fontFace, out char escChar, out int indexNext)
    {
      fontFace = string.Empty;
      escChar = '\0'; // same as Chr(0)
      string findText;
      int actLength = TextItem.ESCFONT.Length;

      bool notFound = false;
      int source = indexNext = startIndex;
      do
      {
        // Searches the text from source, so actLoc is counted from the start of text.
        int actLoc = text.IndexOf(TextItem.ESCFONT, source);
        if (actLoc >= 0)
        {
          if (actLoc == 0)
          {
            findText = string.Empty;  // no text to print in that case
          }
          else
          {
            // startIndex rather than source is the start, so the returned text also includes any
            // earlier escapes that were skipped for lacking brackets.
            findText = text.Substring(startIndex, actLoc - startIndex);
          }

          char beginFont = Convert.ToChar(@"[");
          char endFont = Convert.ToChar(@"]");

          // The bracket search is made on the whole string from just past the escape at actLoc.
          int beginLoc = text.IndexOf(beginFont, actLoc + actLength);
          int endLoc = text.IndexOf(endFont, actLoc + actLength);

          if (beginLoc >= 0)
          {
            if (endLoc >= 0)
            {
              // The first '[' must come before the first ']' after the escape. The '[' need not
              // follow the escape directly, and any text between them is dropped from both the
              // returned text and the face.
              if (beginLoc < endLoc)
              {
                beginLoc++;

                fontFace = text.Substring(beginLoc, endLoc - beginLoc);

                // endLoc moves past ']'. When ']' is the last character, escChar stays '\0' and
                // indexNext ends one beyond the text length.
                if (text.Length > ++endLoc)
                {
                  escChar = Convert.ToChar(text.Substring(endLoc, 1));
                }

                indexNext = ++endLoc;
                break;
              }
            }
          }

          // No usable bracket pair after this escape, so the search restarts at the next character
          // and a later escape can still match.
          source = ++actLoc;
          continue;
        }

        // No escape remains, so everything from startIndex is plain text.
        findText = text.Substring(startIndex);
        break;
      }
      while (!notFound);

      return findText;
    }

    /// <summary>
    /// Removes each font-signal escape and its "[face]" part but keeps the signalled character,
    /// giving the text as it would read in a single font: "ab" + escape + "[Symbol]Wcd" becomes
    /// "abWcd". At the first escape without a '[' before a ']', the rest of the text is copied
    /// unchanged and the scan stops.
    /// </summary>
    internal static string StripFontSignal(string text)
    {
      char beginFont = Convert.ToChar(@"[");
      char endFont = Convert.ToChar(@"]");

      string retString = string.Empty;

      int actLoc = 0;
      int findLoc;
      do
      {
        findLoc = text.IndexOf(TextItem.ESCFONT, actLoc);
        if (findLoc >= 0)
        {
          int oldActLoc = actLoc;

          actLoc = findLoc + TextItem.ESCFONT.Length;

          // Unlike GetEscFontChar, the bracket search here starts at the escape itself.
          int beginLoc = text.IndexOf(beginFont, findLoc);
          int endLoc = text.IndexOf(endFont, findLoc);

          if (beginLoc >= 0)
          {
            if (endLoc >= 0)
            {
              if (beginLoc < endLoc)
              {
                retString += text.Substring(oldActLoc, findLoc - oldActLoc);
                ++beginLoc;
                if (text.Length > ++endLoc)
                {
                  // Copies the signalled character and leaves endLoc after it, where the next scan
                  // resumes.
                  retString += text.Substring(endLoc++, 1);
                }

                actLoc = findLoc = endLoc;
                continue;
              }
            }
          }

          retString += text.Substring(oldActLoc);
          findLoc = -1;
          continue;
        }

        // No escape is left. The tail from the last resume point is appended, and because findLoc
        // is negative the loop ends.
        retString += text.Substring(actLoc);
      }
      while ((findLoc >= 0) && (findLoc < text.Length));

      return retString;
    }

    /// <summary>
    /// Draws drawString followed by enough copies of padChar to fill the layout width. Example: a
    /// width of 100, measured text of 40 and a pad character 6 wide give padCount 10.
    /// BuildPadString still adds one pad character when the text already fills the width.
    /// </summary>
    internal static void DrawStringPadded(Graphics grfx, Font font,
      Brush brush, StringFormat stringFormat, PointF cursor, SizeF layoutArea,
      string drawString, string padChar)
    {
      SizeF padSize = grfx.MeasureString(padChar, font,
        (int)layoutArea.Width, stringFormat);

      SizeF lastSize = new SizeF(0, padSize.Height);

      if (drawString.Length > 0)
      {
        lastSize = grfx.MeasureString(drawString, font, layoutArea,
          stringFormat);
      }

      int padCount = (int)((layoutArea.Width - lastSize.Width) / padSize.Width);

      drawString += BuildPadString(padChar, padCount);

      lastSize = grfx.MeasureString(drawString, font, layoutArea, stringFormat);

      grfx.DrawString(drawString, font, brush, cursor, stringFormat);
    }

    /// <summary>
    /// Fills the space from cursor to the right edge of rect with repeated padChar on one line. It
    /// draws nothing when padChar is empty or less than one pad character's width remains.
    /// </summary>
    internal static void DrawPadding(Graphics grfx, Font font, Brush brush,
      StringFormat stringFormat, PointF cursor, RectangleF rect,
      string padChar)
    {
      if (padChar.Length > 0)
      {
        SizeF padSize = grfx.MeasureString(padChar, font,
          (int)rect.Size.Width, stringFormat);

        SizeF layoutArea = new SizeF((rect.Left + rect.Width) - cursor.X,
          (rect.Top + rect.Height) - cursor.Y);

        if (layoutArea.Width >= padSize.Width)
        {
          if (layoutArea.Height > padSize.Height)
          {
            // Caps the box at one line of the pad character's height so the padding cannot spill
            // onto a second line.
            layoutArea.Height = padSize.Height;
          }

          int padCount = (int)(layoutArea.Width / padSize.Width);

          string padString = BuildPadString(padChar, padCount);

          grfx.DrawString(padString, font, brush,
            new RectangleF(cursor, layoutArea), stringFormat);
        }
      }
    }

    internal static void DrawCollection(Graphics grfx,
      List<SubStringSegment> segments, RectangleF rect, Brush fontBrush,
      StringFormat stringFormat)
    {
      SizeF drawSize = SubStringSegment.MeasureCollection(grfx, segments,
        rect.Width);

      // Clamped so the alignment offsets are never negative. MeasureCollection returns rect.Width
      // as the width whenever it is positive, so in that case the horizontal offsets are zero and
      // only vertical alignment moves the block. Example: height 100, a measured 30 and
      // LineAlignment Center start the block at Y + 35.
      drawSize.Height = Math.Min(rect.Height, drawSize.Height);
      drawSize.Width = Math.Min(rect.Width, drawSize.Width);

      PointF strLoc = new PointF(rect.X, rect.Y);
      if (stringFormat.Alignment == StringAlignment.Center)
      {
        strLoc.X += (rect.Width - drawSize.Width) / 2f;
      }
      else if (stringFormat.Alignment == StringAlignment.Far)
      {
        strLoc.X += rect.Width - drawSize.Width;
      }

      if (stringFormat.LineAlignment == StringAlignment.Center)
      {
        strLoc.Y += (rect.Height - drawSize.Height) / 2f;
      }
      else if (stringFormat.LineAlignment == StringAlignment.Far)
      {
        strLoc.Y += rect.Height - drawSize.Height;
      }

      // Every segment wraps within this aligned box rather than within the full rect.
      RectangleF layOutRect = new RectangleF(strLoc, drawSize);

      PointF cursor = strLoc;
      for (int index = 0; index < segments.Count; ++index)
      {
        SubStringSegment seg = segments[index];
        cursor = seg.Draw(grfx, layOutRect, fontBrush, stringFormat, cursor);
      }
    }

    /// <summary>
    /// Joins the segments into one string for measuring. Font signals are reduced to their
    /// characters, and text after the last pad escape is replaced by the single pad character that
    /// follows it. Each new-line segment adds \n\r.
    /// </summary>
    internal static string GetMeasureString(List<SubStringSegment> segments)
    {
      var retString = new StringBuilder();
      foreach (var segment in segments)
      {
        var text = StripFontSignal(segment.Text);
        int padLoc = text.LastIndexOf(TextItem.ESCPADCHAR);
        // At least one character must follow the pad escape. Otherwise the escape is measured as
        // ordinary text.
        if ((padLoc >= 0f) &&
            (padLoc + TextItem.ESCPADCHAR.Length + 1 <= text.Length))
        {
          var padChar = text.Substring(padLoc + TextItem.ESCPADCHAR.Length, 1);
          if (padLoc > 0)
          {
            retString.Append(segment.Text.Substring(0, padLoc) + padChar);
          }
          else
          {
            retString.Append(padChar);
          }

          if (segment.IsNewLine)
          {
            retString.Append("\n\r");
          }
        }
        else if (segment.IsNewLine)
        {
          retString.Append(text + "\n\r");
        }
        else
        {
          retString.Append(text);
        }
      }

      return retString.ToString();
    }

    /// <summary>
    /// Cuts text at each recognised tag (see GetTag) into segments, creating a new Font from the
    /// current one whenever a style tag changes the style. A "br" tag always yields a segment, even
    /// an empty one, marked IsNewLine, and it ends superscript. Other tags yield a segment only if
    /// text precedes them. Example: "a&lt;b&gt;c&lt;/b&gt;" gives "a" in the base style and "c" in
    /// bold. Empty text yields one empty segment.
    /// </summary>
    internal static List<SubStringSegment> Segment(string text, Font baseFont)
    {
      bool isSuperScript = false;
      List<SubStringSegment> retSegments = new List<SubStringSegment>();

      int tagLT = 0;
      int tagGT = -1;

      int start = 0;
      // Starts from a copy, so the caller's baseFont is never stored in a segment or disposed
      // here.
      Font newFont = new Font(baseFont.OriginalFontName, baseFont.Size,
        baseFont.Style);
      do
      {
        string tag = SubStringSegment.GetTag(text, start, out tagLT, out tagGT);

        // No more tags: the rest of the text, possibly empty, becomes the last segment, and that
        // segment keeps using the current font.
        if (tagLT < 0)
        {
          SubStringSegment newSegment = new SubStringSegment(
            SubStringSegment.GetSubString(text, start, -1),
            newFont);

          retSegments.Add(newSegment);

          return retSegments;
        }

        int segmentLength = tagLT - start;
        switch (tag)
        {
          case "br":
            {
              SubStringSegment newSegment = new SubStringSegment(
                SubStringSegment.GetSubString(text, start, segmentLength),
                newFont);

              newSegment.IsNewLine = true;
              newSegment.IsSuperScript = isSuperScript;

              retSegments.Add(newSegment);

              isSuperScript = false;

              break;
            }

          default:
            {
              if (segmentLength > 0)
              {
                SubStringSegment newSegment = new SubStringSegment(
                  SubStringSegment.GetSubString(text, start, segmentLength),
                  newFont);

                newSegment.IsSuperScript = isSuperScript;

                retSegments.Add(newSegment);
              }

              break;
            }
        }

        // Resumes after '>'. The font and superscript state set here apply to the text that
        // follows the tag.
        start = tagGT + 1;
        newFont = CreateFontByTags(tag, newFont);

        if (tag == "^")
        {
          isSuperScript = true;
        }
        else if (tag == "/^")
        {
          isSuperScript = false;
        }
      }
      while (start < text.Length);

      // Reached only when text ends exactly after a tag; the last font is disposed unless the last
      // segment still uses it.
      if (retSegments.Count == 0 || !ReferenceEquals(retSegments[retSegments.Count - 1].Font, newFont))
      {
        newFont.Dispose();
      }

      return retSegments;
    }

    /// <summary>
    /// Returns a new Font with the tag's style change applied, or curFont itself for tags without a
    /// style entry.
    /// </summary>
    private static Font CreateFontByTags(string tag, Font curFont)
    {
      if (TagsStyles.ContainsKey(tag))
      {
        curFont = new Font(curFont, TagsStyles[tag](curFont.Style));
      }

      return curFont;
    }

    /// <summary>
    /// Measures the segments as one string in a copy of the first segment's font, wrapping at width
    /// when it is positive. The returned width is forced to width when positive, so only the height
    /// then depends on the text. An empty list gives zero height.
    /// </summary>
    internal static SizeF MeasureCollection(Graphics grfx,
      List<SubStringSegment> segments, float width)
    {
      SizeF ssSize = new SizeF(0F, 0F);

      if (segments.Count > 0)
      {
        using (Font font = new Font(segments[0].Font,
          segments[0].Font.Style))
        {
          var text = GetMeasureString(segments);

          if (text.Length > 0)
          {
            if (width > 0f)
            {
              ssSize = grfx.MeasureString(text, font, (int)width);
            }
            else
            {
              ssSize = grfx.MeasureString(text, font);
            }
          }
        }
      }

      if (width > 0f)
      {
        ssSize.Width = width;
      }

      return ssSize;
    }

    /// <summary>
    /// Draws this segment from cursor and returns where the next segment should start. Text after
    /// the last pad escape is removed, and its first character becomes the padding. The rest is
    /// drawn in runs: plain text in this segment's font, and each signalled character in its named
    /// face at the same size and style. A new-line segment then moves to the left of rect, with Y
    /// at the start plus the last drawn block's height unless the cursor is already lower.
    /// </summary>
    internal PointF Draw(Graphics grfx, RectangleF rect, Brush fontBrush,
      StringFormat stringFormat, PointF cursor)
    {
      string signalFontFace;
      int fontIndex = 0;
      char fontSignal;
      int afterIndex;

      Font drawFont = new Font(this.Font.OriginalFontName, this.Font.Size,
        this.Font.Style);

      try
      {
        // See if it is a padded string then strip padding from drawString
        int padLoc = this.Text.LastIndexOf(TextItem.ESCPADCHAR);

        string drawString;
        if (padLoc == 0)
        {
          drawString = string.Empty;
        }
        else if (padLoc > 0)
        {
          drawString = this.Text.Substring(0, padLoc);
        }
        else
        {
          drawString = this.Text;
        }

        string padString;
        if ((padLoc >= 0)
        && ((padLoc + TextItem.ESCPADCHAR.Length + 1) <= this.Text.Length))
        {
          padString = this.Text.Substring(
            padLoc + TextItem.ESCPADCHAR.Length, 1);
        }
        else
        {
          padString = string.Empty;
        }

        PointF drawCursor = cursor;
        float lineDrawHeight = 0f;
        // fontIndex advances either past the plain text returned or, after a signal, to the index
        // GetEscFontChar reports just past the signalled character.
        while (fontIndex < drawString.Length)
        {
          string beforeString = GetEscFontChar(drawString, fontIndex,
            out signalFontFace, out fontSignal, out afterIndex);

          if (beforeString.Length > 0)
          {
            // draw the before string and the fontSignal portion if there is one
            cursor = DrawStringBlock(grfx, rect, drawFont, fontBrush,
              stringFormat, cursor, beforeString, this.IsSuperScript,
              out lineDrawHeight);
          }

          if (signalFontFace.Length > 0)
          {
            using (Font signalFont = new Font(signalFontFace, drawFont.Size,
            drawFont.Style))
            {
              // draw the fontSignal portion if there is one
              cursor = DrawStringBlock(grfx, rect, signalFont, fontBrush,
                stringFormat, cursor, fontSignal.ToString(), this.IsSuperScript,
                out lineDrawHeight);
            }

            fontIndex = afterIndex;
          }
          else
          {
            fontIndex = fontIndex + beforeString.Length;
          }
        }

        if (padString.Length > 0)
        {
          DrawPadding(grfx, drawFont, fontBrush, stringFormat, cursor, rect,
            padString);
        }

        if (this.IsNewLine)
        {
          cursor.X = rect.X;

          if (drawCursor.Y + lineDrawHeight > cursor.Y)
          {
            cursor.Y = drawCursor.Y + lineDrawHeight;
          }
        }
      }
      finally
      {
        if (drawFont != null)
        {
          drawFont.Dispose();
        }
      }

      return cursor;
    }

    /// <summary>
    /// Draws text from cursor, wrapping inside rect at word boundaries, and returns the cursor
    /// after the last character. drawHeight gives the distance from the starting line to the bottom
    /// of the last line. The measured size of "G" in the font serves as the unit of one character
    /// width and one line height.
    /// </summary>
    private static PointF DrawStringBlock(Graphics grfx, RectangleF rect,
      Font font, Brush brush, StringFormat stringFormat, PointF cursor,
      string text, bool isSuperscript, out float drawHeight)
    {
      int linefilled, charFitted;
      int ssPad = 0;
      drawHeight = 0;
      PointF startCursor = cursor;

      // A 'º' followed by an integer reserves space on the right. Example: "12.50º3" draws "12.50"
      // with ssPad 3, and under Far alignment three character widths are kept free on the right.
      // If the tail is not an integer, the text is drawn unchanged.
      int indexPad = text.IndexOf('º');
      if (indexPad >= 0 && indexPad + 1 < text.Length
        && int.TryParse(text.Substring(indexPad + 1), out ssPad))
      {
        text = text.Substring(0, indexPad).Trim();
      }

      // initialization
      float yDrawBottom = rect.Top + rect.Height;
      SizeF stringSize = grfx.MeasureString("G", font, rect.Size, stringFormat);
      stringSize.Height = (float)Math.Ceiling(stringSize.Height);

      int s = 0;
      int totalLength = text.Length;
      while (s >= 0 && s < totalLength)
      {
        string drawText = text.Substring(s);
        SizeF layoutArea = new SizeF(
                  (rect.Left + rect.Width) - cursor.X,
                  (rect.Top + rect.Height) - cursor.Y);

        if (!string.IsNullOrEmpty(drawText.Trim()) && ssPad > 0 && stringFormat.Alignment == StringAlignment.Far)
        {
          layoutArea.Width -= stringSize.Width * ssPad;
        }

        // Superscript text always gets a box six character widths wide, even past the right edge,
        // so it never wraps early here.
        if (isSuperscript)
        {
          layoutArea.Width = stringSize.Width * 6;
        }
        else if (layoutArea.Width < stringSize.Width)
        {
          // jump to next line because this will be too small
          cursor.X = rect.Left;

          // The cursor moves down only while another line fits above the bottom of rect. Otherwise
          // it stays on the last line.
          if (cursor.Y + stringSize.Height <= yDrawBottom)
          {
            cursor.Y += stringSize.Height;
          }

          layoutArea = new SizeF(rect.Left + rect.Width - cursor.X, rect.Top + rect.Height - cursor.Y);
          if (layoutArea.Height > stringSize.Height)
          {
            layoutArea.Height = stringSize.Height;
          }
        }

        int textLength = drawText.Length;
        // Graphics.MeasureString outputs the number of characters that fit first and the number of
        // lines second, so linefilled receives the character count and charFitted the line count.
        SizeF drawSize = grfx.MeasureString(drawText, font, layoutArea, stringFormat, out linefilled, out charFitted);
        if (linefilled > 0)
        {
          if (textLength > linefilled)
          {
            // Not all the text fits, so it is shortened to end at a space, and linefilled is set
            // to where the next pass resumes.
            drawText = SubStringSegment.CutToLastSpace(text, drawText, s, ref linefilled);
            drawSize = grfx.MeasureString(drawText, font, layoutArea, stringFormat);
          }

          if (!isSuperscript)
          {
            StringFormat newStringFormat = new StringFormat(stringFormat);

            // DrawCollection has already applied vertical alignment, so each line is drawn at the
            // top of its box.
            newStringFormat.LineAlignment = StringAlignment.Near;

            grfx.DrawString(drawText, font, brush,
            new RectangleF(cursor, layoutArea), newStringFormat);
          }
          else
          {
            // Superscript is drawn at 0.8 of the font size and raised by a quarter of a line
            // height.
            PointF superScriptCursor = new PointF(cursor.X,
              cursor.Y - (stringSize.Height * 0.25f));

            SizeF superScriptLayoutArea = new SizeF(stringSize.Width * 6f,
              layoutArea.Height);

            using (Font superScriptFont = new Font(font.FontFamily,
              font.Size * 0.8f))
            {
              StringFormat newStringFormat = new StringFormat(stringFormat);

              newStringFormat.Alignment = StringAlignment.Near;
              grfx.DrawString(drawText, superScriptFont, brush,
                new RectangleF(superScriptCursor, superScriptLayoutArea),
                newStringFormat);
            }
          }

          // move text buffer to consume charFitted
          s += linefilled;
          // more text to be drawn
          if (s < totalLength)
          {
            cursor.X = rect.Left;

            if (cursor.Y + drawSize.Height <= yDrawBottom)
            {
              cursor.Y += drawSize.Height;
            }
          }
          else
          {
            // Last piece of the text: record the height from the starting line to this line's
            // bottom, then move the cursor past the drawn text.
            drawHeight = cursor.Y - startCursor.Y + drawSize.Height;

            AdvanceCursor(rect, stringFormat, ref cursor, ssPad, layoutArea, drawSize);

            // Wraps to the next line when less than one character width remains, except for padded
            // or superscript text.
            if (ssPad == 0 && !isSuperscript && cursor.X + stringSize.Width > rect.X + rect.Width)
            {
              cursor.X = rect.Left;
              cursor.Y += drawSize.Height;
            }

            break;
          }
        }
        else if (layoutArea.Width < stringSize.Width)
        {
          // Nothing fit and less than one character width is available, so drawing stops and the
          // rest of the text is left undrawn.
          break;
        }
        else
        {
          // jump to next line because nothing fits here
          cursor.X = rect.Left;

          if (cursor.Y + stringSize.Height <= yDrawBottom)
          {
            cursor.Y += stringSize.Height;
          }
        }
      }

      return cursor;
    }

    /// <summary>
    /// Shortens drawText, which starts at index in text, so that it ends before a space at or
    /// before position charFitted, and sets charFitted to the index after that space. Example:
    /// "hello world foo" with charFitted 8 gives "hello" and 6. charFitted must be less than
    /// drawText.Length. If no space lies past position 0, the fitted characters are kept and
    /// charFitted becomes their count.
    /// </summary>
    private static string CutToLastSpace(string text, string drawText,
      int index, ref int charFitted)
    {
      // Search up line for last space, so everything fits
      if (drawText[charFitted] == ' ')
      {
        drawText = text.Substring(index, charFitted++);
      }
      else
      {
        // -1 because a space would have evaluated to True above 
        drawText = text.Substring(index, charFitted);

        while (--charFitted > 0)
        {
          if (drawText[charFitted] == ' ')
          {
            drawText = text.Substring(index, charFitted++);
            break;
          }
        }
      }

      if (charFitted <= 0)
      {
        charFitted = drawText.Length;
      }

      return drawText;
    }

    /// <summary>
    /// Padded, Far-aligned text moves the cursor by the whole reduced layout width, capped at the
    /// right edge of rect, which skips the reserved space. Other text moves by its measured width.
    /// </summary>
    private static void AdvanceCursor(RectangleF rect,
      StringFormat stringFormat, ref PointF cursor, int ssPad, SizeF layoutArea,
      SizeF drawSize)
    {
      if (ssPad > 0 && stringFormat.Alignment == StringAlignment.Far)
      {
        cursor.X += layoutArea.Width;
        if (cursor.X > rect.X + rect.Width)
        {
          cursor.X = rect.X + rect.Width;
        }
      }
      else
      {
        cursor.X += drawSize.Width;
      }
    }

    /// <summary>
    /// Always returns at least one padChar, even when padCount is zero or negative. A count of 3
    /// gives three copies.
    /// </summary>
    private static string BuildPadString(string padChar, int padCount)
    {
      string retString = padChar;
      for (int index = 1; index < padCount; ++index)
      {
        retString += padChar;
      }

      return retString;
    }

    /// <summary>
    /// A length of zero gives an empty string, and a negative length takes the rest of the text.
    /// </summary>
    private static string GetSubString(string text, int startIndex, int length)
    {
      string retString = string.Empty;
      if (length > 0)
      {
        retString = text.Substring(startIndex, length);
      }
      else if (length < 0)
      {
        retString = text.Substring(startIndex);
      }

      return retString;
    }

    /// <summary>
    /// Finds the next recognised tag at or after start and returns it trimmed and in lower case,
    /// with tagLT and tagGT at its '&lt;' and '&gt;'. A '&lt;' is skipped when no '&gt;' follows,
    /// when another '&lt;' comes before the '&gt;', or when the name is not one of the listed tags;
    /// such text stays in the segment. With no tag left it returns an empty string and both indexes
    /// set to -1. Example: "a&lt;x&lt;B&gt;" from 0 skips the '&lt;' at 1 and returns "b" with
    /// tagLT 3 and tagGT 5.
    /// </summary>
    private static string GetTag(string text, int start, out int tagLT,
      out int tagGT)
    {
      int findLoc = tagLT = tagGT = -1;
      do
      {
        // Guards the search when the resume point has moved past the last character.
        if (start > text.Length - 1)
        {
          tagLT = tagGT = -1;
          return string.Empty;
        }

        findLoc = text.IndexOf('<', start);
        if (findLoc >= 0)
        {
          tagLT = findLoc++;
          int nextLT = text.IndexOf('<', findLoc);
          tagGT = text.IndexOf('>', findLoc);

          if (tagGT >= findLoc)
          {
            if ((nextLT == -1) || (nextLT > tagGT))
            {
              string tag = text.Substring(findLoc, tagGT - findLoc).Trim().ToLower();
              if (tag == "br" || tag == "u" || tag == "/u" || tag == "b" ||
                tag == "/b" || tag == "i" || tag == "/i" || tag == "s" ||
                tag == "/s" || tag == "^" || tag == "/^")
              {
                return tag;
              }
            }
          }

          start = findLoc;
        }
      }
      while (findLoc >= 0);

      tagLT = tagGT = -1;
      return string.Empty;
    }

    #region Public and Internal Members

    /// <summary>
    /// Raw segment text, still holding any font-signal and pad escapes that Draw interprets.
    /// </summary>
    public string Text;
    public PointF Begin;
    public SizeF Size;
    /// <summary>
    /// Set only for segments cut at a "br" tag.
    /// </summary>
    public bool IsNewLine;
    /// <summary>
    /// True for text between "^" and "/^" or a "br" tag.
    /// </summary>
    public bool IsSuperScript;
    public int Recursions;

    #endregion
  }
}
