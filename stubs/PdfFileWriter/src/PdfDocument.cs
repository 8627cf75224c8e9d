// Stands in for the PdfFileWriter library (document, pages, fonts, images, contents): only the
// members the report (012 PdfReportGenerator) calls. Writes a real PDF 1.4 file; units are points,
// text uses the standard Type1 fonts in WinAnsi encoding, page contents are not compressed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PdfFileWriter
{
    public enum PaperType { A4 }

    public enum DrawStyle { Normal }

    public class SizeD
    {
        public SizeD(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    /// <summary>A rectangle given by two corners (either order).</summary>
    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = Math.Min(left, right); Right = Math.Max(left, right);
            Bottom = Math.Min(bottom, top); Top = Math.Max(bottom, top);
        }
        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
    }

    public class PdfDocument : IDisposable
    {
        private readonly string fileName;
        private readonly List<Func<byte[]>> objects = new List<Func<byte[]>>();
        internal readonly List<PdfPage> Pages = new List<PdfPage>();
        internal readonly List<PdfFont> Fonts = new List<PdfFont>();
        internal readonly List<PdfImage> Images = new List<PdfImage>();

        public PdfDocument(string fileName)
        {
            this.fileName = fileName;
            Add(() => Latin1("<< /Type /Catalog /Pages 2 0 R >>"));
            Add(() => Latin1("<< /Type /Pages /Kids [" + string.Join(" ", Pages.Select(p => p.Number + " 0 R")) + "] /Count " + Pages.Count + " >>"));
        }

        /// <summary>Reserves the next object number; its body is made when the file is written.</summary>
        internal int Add(Func<byte[]> body)
        {
            objects.Add(body);
            return objects.Count;
        }

        public void CreateFile()
        {
            using (var file = new FileStream(fileName, FileMode.Create))
            {
                var offsets = new List<long>();
                Write(file, "%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(file.Position);
                    Write(file, (i + 1) + " 0 obj\n");
                    byte[] body = objects[i]();
                    file.Write(body, 0, body.Length);
                    Write(file, "\nendobj\n");
                }
                long xref = file.Position;
                var sb = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                {
                    sb.Append(offset.ToString("0000000000") + " 00000 n \n");
                }
                sb.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                Write(file, sb.ToString());
            }
        }

        public void Dispose()
        {
            objects.Clear();
            Pages.Clear();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Latin1(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>One byte per character; characters outside Latin-1 become '?'.</summary>
        internal static byte[] Latin1(string text)
        {
            return text.Select(c => c <= '\u00ff' ? (byte)c : (byte)'?').ToArray();
        }

        internal static byte[] Stream(string dictionary, byte[] data)
        {
            var head = Latin1("<< " + (dictionary.Length > 0 ? dictionary + " " : "") + "/Length " + data.Length + " >>\nstream\n");
            return head.Concat(data).Concat(Latin1("\nendstream")).ToArray();
        }

        internal static string Num(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    public class PdfPage
    {
        private readonly PdfDocument doc;
        private readonly double width;
        private readonly double height;
        internal readonly List<int> Contents = new List<int>();
        internal readonly int Number;

        public PdfPage(PdfDocument doc, PaperType paperType, bool landscape)
        {
            this.doc = doc;
            // A4: 210 x 297 mm in points.
            width = landscape ? 841.89 : 595.28;
            height = landscape ? 595.28 : 841.89;
            doc.Pages.Add(this);
            Number = doc.Add(Body);
        }

        internal PdfDocument Document => doc;

        public SizeD PageSize()
        {
            return new SizeD(width, height);
        }

        private byte[] Body()
        {
            // Every font and image of the document is offered to each page.
            string fonts = string.Concat(doc.Fonts.Select(f => "/" + f.Name + " " + f.Number + " 0 R "));
            string images = string.Concat(doc.Images.Select(i => "/" + i.Name + " " + i.Number + " 0 R "));
            return PdfDocument.Latin1("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PdfDocument.Num(width) + " " + PdfDocument.Num(height) +
                "] /Resources << /Font << " + fonts + ">> /XObject << " + images + ">> >> /Contents [" +
                string.Join(" ", Contents.Select(c => c + " 0 R")) + "] >>");
        }
    }

    /// <summary>One of the standard Type1 fonts; measures text with the GDI font of the same family.</summary>
    public class PdfFont
    {
        private static readonly Graphics Measure = Graphics.FromImage(new Bitmap(1, 1));
        private readonly Font gdiFont;
        private readonly double ascent;
        private readonly double lineSpacing;
        internal readonly int Number;
        internal readonly string Name;

        private PdfFont(PdfDocument doc, string family, FontStyle style)
        {
            bool bold = (style & FontStyle.Bold) != 0, italic = (style & FontStyle.Italic) != 0;
            string baseFont;
            if (family.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                baseFont = "Courier" + (bold ? italic ? "-BoldOblique" : "-Bold" : italic ? "-Oblique" : "");
            }
            else if (family.IndexOf("Times", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                baseFont = "Times-" + (bold ? italic ? "BoldItalic" : "Bold" : italic ? "Italic" : "Roman");
            }
            else
            {
                baseFont = "Helvetica" + (bold ? italic ? "-BoldOblique" : "-Bold" : italic ? "-Oblique" : "");
            }
            gdiFont = new Font(family, 100, style, GraphicsUnit.Point);
            FontFamily ff = gdiFont.FontFamily;
            double em = ff.GetEmHeight(style);
            ascent = ff.GetCellAscent(style) / em;
            lineSpacing = ff.GetLineSpacing(style) / em;
            doc.Fonts.Add(this);
            Name = "F" + doc.Fonts.Count;
            Number = doc.Add(() => PdfDocument.Latin1("<< /Type /Font /Subtype /Type1 /BaseFont /" + baseFont + " /Encoding /WinAnsiEncoding >>"));
        }

        /// <summary>The font is never embedded: the standard fonts are known to every reader.</summary>
        public static PdfFont CreatePdfFont(PdfDocument doc, string family, FontStyle style, bool embed)
        {
            // This stub ignores embed and always writes an unembedded standard Type1 font,
            // measured through GDI, so text is limited to WinAnsi characters. The library instead
            // builds the font from the named TrueType family and embeds the font program when
            // embed is true.
            return new PdfFont(doc, family, style);
        }

        internal double Ascent(double size) => ascent * size;

        internal double LineSpacing(double size) => lineSpacing * size;

        internal double TextWidth(string text, double size)
        {
            var format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            Measure.PageUnit = GraphicsUnit.Point;
            return Measure.MeasureString(text, gdiFont, PointF.Empty, format).Width * size / 100;
        }
    }

    /// <summary>A bitmap kept as a JPEG (DCTDecode) image XObject.</summary>
    public class PdfImage
    {
        private byte[] jpeg;
        internal readonly int Number;
        internal readonly string Name;

        public PdfImage(PdfDocument doc)
        {
            doc.Images.Add(this);
            Name = "I" + doc.Images.Count;
            Number = doc.Add(() => PdfDocument.Stream("/Type /XObject /Subtype /Image /Width " + Width + " /Height " + Height +
                " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode", jpeg));
        }

        internal int Width { get; private set; }
        internal int Height { get; private set; }

        public void LoadImage(Bitmap image)
        {
            Width = image.Width;
            Height = image.Height;
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
            }
        }
    }

    /// <summary>A content stream of a page (uncompressed PDF operators).</summary>
    public class PdfContents
    {
        private readonly StringBuilder ops = new StringBuilder();

        public PdfContents(PdfPage page)
        {
            page.Contents.Add(page.Document.Add(() => PdfDocument.Stream("", PdfDocument.Latin1(ops.ToString()))));
        }

        public void DrawText(PdfFont font, double fontSize, double posX, double posY, DrawStyle drawStyle, string text)
        {
            // This stub ignores drawStyle and always draws plain text. In the library, DrawStyle
            // selects effects such as underline, strikeout, subscript or superscript.
            DrawText(font, fontSize, posX, posY, text);
        }

        public void DrawText(PdfFont font, double fontSize, double posX, double posY, string text)
        {
            var literal = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                literal.Append(c == '(' || c == ')' || c == '\\' ? "\\" + c : c <= '\u00ff' ? c.ToString() : "?");
            }
            ops.Append("BT /" + font.Name + " " + N(fontSize) + " Tf " + N(posX) + " " + N(posY) + " Td (" + literal + ") Tj ET\n");
        }

        public void DrawLine(double x1, double y1, double x2, double y2, PdfTableBorderStyle style)
        {
            ops.Append("q " + N(style.Width) + " w " + Rgb(style.Color) + " RG " + N(x1) + " " + N(y1) + " m " + N(x2) + " " + N(y2) + " l S Q\n");
        }

        public void SetColorStroking(Color color)
        {
            ops.Append(Rgb(color) + " RG\n");
        }

        public void DrawImage(PdfImage image, double posX, double posY, double width)
        {
            DrawImage(image, posX, posY, width, width * image.Height / image.Width);
        }

        public void DrawImage(PdfImage image, double posX, double posY, double width, double height)
        {
            ops.Append("q " + N(width) + " 0 0 " + N(height) + " " + N(posX) + " " + N(posY) + " cm /" + image.Name + " Do Q\n");
        }

        internal void FillRectangle(double x, double y, double width, double height, Color color)
        {
            ops.Append("q " + Rgb(color) + " rg " + N(x) + " " + N(y) + " " + N(width) + " " + N(height) + " re f Q\n");
        }

        private static string N(double value) => PdfDocument.Num(value);

        private static string Rgb(Color c) => N(c.R / 255.0) + " " + N(c.G / 255.0) + " " + N(c.B / 255.0);
    }
}
