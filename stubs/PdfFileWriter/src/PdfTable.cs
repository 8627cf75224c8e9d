// Stands in for the PdfFileWriter library's table layout (PdfTable, its cells, styles and borders):
// only the members 012 PdfReportGenerator calls. Rows are drawn downward from the top of TableArea;
// column widths are scaled to the area's width. Every cell of a table shares one style (the report
// sets it through Cell[0]); header cells share another, which falls back to the cell style.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PdfFileWriter
{
    public class PdfTableBorderStyle
    {
        public PdfTableBorderStyle(double width, Color color) { Width = width; Color = color; }
        public double Width { get; }
        public Color Color { get; }
    }

    public class PdfTableBorder
    {
        internal PdfTableBorderStyle Top, Bottom, Left, Right, HeaderHorizontal, CellHorizontal, Vertical;

        internal PdfTableBorder()
        {
            Top = Bottom = Left = Right = HeaderHorizontal = CellHorizontal = Vertical = new PdfTableBorderStyle(0.5, Color.Black);
        }

        public void ClearAllBorders()
        {
            Top = Bottom = Left = Right = HeaderHorizontal = CellHorizontal = Vertical = null;
        }

        public void SetFrame(double width, Color color)
        {
            Top = Bottom = Left = Right = new PdfTableBorderStyle(width, color);
        }

        public void ClearHeaderHorBorder()
        {
            HeaderHorizontal = null;
        }

        public void SetTopBorder(double width, Color color)
        {
            Top = new PdfTableBorderStyle(width, color);
        }
    }

    public class PdfTableStyle
    {
        private readonly PdfTableStyle parent;
        private ContentAlignment? alignment;
        private double? fontSize;
        private PdfFont font;
        private bool? multiLineText;
        private double? minHeight;

        internal PdfTableStyle(PdfTableStyle parent, PdfFont font, double fontSize)
        {
            this.parent = parent;
            this.font = font;
            if (parent == null)
            {
                this.fontSize = fontSize;
            }
        }

        public ContentAlignment Alignment { get => alignment ?? parent?.Alignment ?? ContentAlignment.MiddleLeft; set => alignment = value; }
        public double FontSize { get => fontSize ?? parent.FontSize; set => fontSize = value; }
        public PdfFont Font { get => font ?? parent?.Font; set => font = value; }
        public bool MultiLineText { get => multiLineText ?? parent?.MultiLineText ?? false; set => multiLineText = value; }
        public double MinHeight { get => minHeight ?? parent?.MinHeight ?? 0; set => minHeight = value; }
        public Color BackgroundColor { get; set; } = Color.Empty;
    }

    public class PdfTableCell
    {
        internal PdfTableCell(PdfTableStyle style) { Style = style; }
        public string Value { get; set; }
        public PdfTableStyle Style { get; }
        /// <summary>Bottom of the text area of the row this cell was last drawn in.</summary>
        public double ClientBottom { get; internal set; }
    }

    public class PdfTable
    {
        private const double Padding = 1.5;
        private readonly PdfContents contents;
        private readonly PdfTableStyle cellStyle;
        private readonly PdfTableStyle headerStyle;
        private double[] widths;
        private double cursorY = double.NaN;
        private bool headerDrawn;

        public PdfTable(PdfPage page, PdfContents contents, PdfFont font, double fontSize)
        {
            this.contents = contents;
            cellStyle = new PdfTableStyle(null, font, fontSize);
            headerStyle = new PdfTableStyle(cellStyle, null, fontSize);
        }

        public PdfRectangle TableArea { get; set; }
        public PdfTableBorder Borders { get; } = new PdfTableBorder();
        public PdfTableCell[] Cell { get; private set; }
        public PdfTableCell[] Header { get; private set; }

        public void SetColumnWidth(double[] columnWidth)
        {
            widths = columnWidth;
            Cell = columnWidth.Select(w => new PdfTableCell(cellStyle)).ToArray();
            Header = columnWidth.Select(w => new PdfTableCell(headerStyle)).ToArray();
        }

        /// <summary>Draws the header first (once, when any header value is set), then the row, and
        /// clears the row's values. Page breaks are the caller's.</summary>
        public void DrawRow(bool newPage)
        {
            // This stub ignores newPage. In the library, passing true moves the row to a new page
            // before it is drawn.
            if (double.IsNaN(cursorY))
            {
                cursorY = TableArea.Top;
            }
            if (!headerDrawn && Header.Any(h => h.Value != null))
            {
                DrawCells(Header, headerStyle, Borders.HeaderHorizontal);
            }
            headerDrawn = true;
            DrawCells(Cell, cellStyle, Borders.CellHorizontal);
        }

        /// <summary>Draws the frame and the column lines around the rows drawn.</summary>
        public void Close()
        {
            if (double.IsNaN(cursorY))
            {
                return;
            }
            double[] x = ColumnEdges();
            double top = TableArea.Top, left = x[0], right = x[x.Length - 1];
            Line(Borders.Top, left, top, right, top);
            Line(Borders.Bottom, left, cursorY, right, cursorY);
            Line(Borders.Left, left, top, left, cursorY);
            Line(Borders.Right, right, top, right, cursorY);
            for (int i = 1; i < x.Length - 1; i++)
            {
                Line(Borders.Vertical, x[i], top, x[i], cursorY);
            }
        }

        private double[] ColumnEdges()
        {
            double scale = (TableArea.Right - TableArea.Left) / widths.Sum();
            var edges = new List<double> { TableArea.Left };
            foreach (double w in widths)
            {
                edges.Add(edges[edges.Count - 1] + w * scale);
            }
            return edges.ToArray();
        }

        private void DrawCells(PdfTableCell[] cells, PdfTableStyle style, PdfTableBorderStyle lineBelow)
        {
            double[] x = ColumnEdges();
            PdfFont font = style.Font ?? cellStyle.Font;
            double size = style.FontSize, lineSpacing = font.LineSpacing(size);
            var lines = cells.Select((c, i) => Lines(c.Value, font, size, x[i + 1] - x[i] - 2 * Padding, style.MultiLineText)).ToArray();
            double height = Math.Max(style.MinHeight, Math.Max(1, lines.Max(l => l.Count)) * lineSpacing + 2 * Padding);
            double top = cursorY, bottom = cursorY - height;
            if (!style.BackgroundColor.IsEmpty && style.BackgroundColor.A > 0)
            {
                contents.FillRectangle(x[0], bottom, x[x.Length - 1] - x[0], height, style.BackgroundColor);
            }
            ContentAlignment a = style.Alignment;
            for (int i = 0; i < cells.Length; i++)
            {
                double block = lines[i].Count * lineSpacing;
                double blockTop = a <= ContentAlignment.TopRight ? top - Padding
                    : a <= ContentAlignment.MiddleRight ? top - (height - block) / 2 : bottom + Padding + block;
                for (int j = 0; j < lines[i].Count; j++)
                {
                    double width = font.TextWidth(lines[i][j], size);
                    double posX = IsLeft(a) ? x[i] + Padding : IsRight(a) ? x[i + 1] - Padding - width : (x[i] + x[i + 1] - width) / 2;
                    contents.DrawText(font, size, posX, blockTop - font.Ascent(size) - j * lineSpacing, lines[i][j]);
                }
                cells[i].ClientBottom = bottom + Padding;
                cells[i].Value = null;
            }
            Line(lineBelow, x[0], bottom, x[x.Length - 1], bottom);
            cursorY = bottom;
        }

        private static bool IsLeft(ContentAlignment a) =>
            a == ContentAlignment.TopLeft || a == ContentAlignment.MiddleLeft || a == ContentAlignment.BottomLeft;

        private static bool IsRight(ContentAlignment a) =>
            a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight;

        /// <summary>The text as one line, or (multi-line) split at line breaks and wrapped at spaces to the width.</summary>
        private static List<string> Lines(string text, PdfFont font, double size, double width, bool multiLine)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            if (!multiLine)
            {
                result.Add(text);
                return result;
            }
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string longer = line == null ? word : line + " " + word;
                    if (line != null && font.TextWidth(longer, size) > width)
                    {
                        result.Add(line);
                        longer = word;
                    }
                    line = longer;
                }
                result.Add(line ?? string.Empty);
            }
            return result;
        }

        private void Line(PdfTableBorderStyle style, double x1, double y1, double x2, double y2)
        {
            if (style != null)
            {
                contents.DrawLine(x1, y1, x2, y2, style);
            }
        }
    }
}
