/*
 * Lays out and draws report Documents on 100-dpi bitmaps, one pixel per hundredth of an inch. Each
 * document has a header plus flowing text, a table, a data field and a check box. Layout must run
 * before Draw, and the page count is settled there. Placement is then checked by reading each
 * item's private DrawRect through reflection and looking for dark pixels inside it. Two further
 * tests cover font escapes in a table cell, a negative cell spacing and a header too tall for the
 * page.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using Renrerio.ClassLibrary.DrawingCoreLib;
using Xunit;

namespace DPNCheck.Tests
{
    public class DrawingCoreTests
    {
        // Page 850 x 1100 hundredths of an inch with 1 inch margins; bitmaps at 100 dpi make one
        // unit one pixel.
        static Document NewDocument(float headerHeight)
        {
            var doc = new Document(850, 1100, new Margins(100, 100, 100, 100));
            // With headerHeight 50, the header band is expected at y 100–150 inside the margins,
            // the rectangle the first test looks in for ink.
            doc.HeaderPages = new PageHeader(doc, new DesignSize(DesignUnit.Percentage, 100, DesignUnit.Inch, headerHeight));
            // The caption gives the header visible ink on every page.
            doc.HeaderPages.Add(new CaptionItem(new DesignLocation(DesignUnit.Inch, 0, DesignUnit.Inch, 0),
                new DesignSize(DesignUnit.Percentage, 100, DesignUnit.Inch, 0), "Patient datasheet"));
            return doc;
        }

        // libgdiplus ignores PageScale when it fills or strokes shapes, so pages are drawn on a
        // 100 dpi bitmap in pixels: the same space as the hundredths of an inch the layout uses.
        static Graphics PageGraphics(Bitmap bmp)
        {
            bmp.SetResolution(100, 100);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.White);
            return g;
        }

        /// <summary>
        /// DrawRect is a non-public instance property of DrawItem, where layout records the item's
        /// place on the page.
        /// </summary>
        static RectangleF Rect(DrawItem item) => (RectangleF)typeof(DrawItem)
            .GetProperty("DrawRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);

        /// <summary>
        /// A pixel counts as ink when its brightness is below 0.5. The rectangle is cut down to
        /// whole pixels, and a negative width or height becomes an empty range, which yields false.
        /// </summary>
        static bool Ink(Bitmap bmp, RectangleF r) =>
            (from x in Enumerable.Range((int)r.Left, Math.Max(0, (int)r.Width))
             from y in Enumerable.Range((int)r.Top, Math.Max(0, (int)r.Height))
             where bmp.GetPixel(x, y).GetBrightness() < 0.5f
             select x).Any();

        [Fact]
        public void Document_FlowsTextOverPagesThenTableFieldAndBox_AndDrawsEachItem()
        {
            Document doc = NewDocument(50);
            // 190 copies of the sentence are more than one page holds, so the text must run over
            // onto page 2.
            var text = new TextItem(string.Join(" ", Enumerable.Repeat("The nerve conduction study was normal.", 190)) + "<br>");
            doc.Add(text);
            // The InchesCurrent units place the table relative to where the flow stands, which the
            // test expects to be after the text.
            var table = new Table(new DesignLocation(DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 60, DesignUnit.Inch, 0));
            // The cells are kept in an array so their rectangles can be read after layout.
            TableCell[] cells = { new ColumnHeader("Leg"), new ColumnHeader("Amplitude"), new TableCell("Left", 1, 1), new TableCell("6 uV", 1, 1) };
            table.Header.Add((ColumnHeader)cells[0]);
            table.Header.Add((ColumnHeader)cells[1]);
            TableRow row = table.Body.Add();
            row.Add(cells[2]);
            row.Add(cells[3]);
            doc.Add(table);
            var field = new DataField(new DesignLocation(DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 50, DesignUnit.Inch, 0), "Dr. Smith");
            // Only the field's bottom border is left on.
            field.Border.Top = field.Border.Left = field.Border.Right = false;
            field.WantLF = true;
            doc.Add(field);
            var box = new CheckBoxItem(new DesignLocation(DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 50, DesignUnit.Inch, 0), "Normal results", true);
            doc.Add(box);

            // This first pass only lays out, on a throwaway bitmap, and fixes the page count.
            using (var bmp = new Bitmap(850, 1100))
            using (Graphics g = PageGraphics(bmp))
                doc.Layout(g);
            Assert.Equal(2, doc.PagesCount);

            // Left and top margin 100, width 850 − 2 × 100 = 650, and the header height 50.
            RectangleF header = new RectangleF(100, 100, 650, 50);
            for (int page = 1; page <= 2; page++)
                using (var bmp = new Bitmap(850, 1100))
                {
                    using (Graphics g = PageGraphics(bmp))
                        Assert.Equal(page < 2, doc.Draw(g, page));
                    Assert.True(Ink(bmp, header), $"header, page {page}");
                    if (page == 1)
                    {
                        Assert.True(Rect(text).Top >= header.Bottom && Ink(bmp, Rect(text)), "text, page 1");
                        continue;
                    }
                    // The rest of the text tops page 2, then the table and the field below it.
                    float tableTop = Rect(cells[0]).Top;
                    // Ink between the header and the table's top shows the rest of the text,
                    // across the printable width from 100 to 750.
                    Assert.True(tableTop > header.Bottom && Ink(bmp, RectangleF.FromLTRB(100, header.Bottom, 750, tableTop)), "text, page 2");
                    foreach (TableCell cell in cells)
                        Assert.True(Rect(cell).Top >= tableTop && Ink(bmp, Rect(cell)), $"cell {cell.Value}");
                    Assert.True(Rect(field).Top > Rect(cells[3]).Bottom && Ink(bmp, Rect(field)), "field");
                    // The label rectangle starts 15 units into the item, so ink found there comes
                    // from the label text and not the box.
                    RectangleF label = RectangleF.FromLTRB(Rect(box).Left + 15, Rect(box).Top, Rect(box).Right, Rect(box).Bottom);
                    Assert.True(label.Top > Rect(field).Bottom && Ink(bmp, label), "check box label");
                }
        }

        [Fact]
        public void TableCell_WithTwoFontEscapes_IsDrawn()
        {
            Document doc = NewDocument(50);
            var table = new Table(new DesignLocation(DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 60, DesignUnit.Inch, 0));
            string face = FontFamily.GenericSansSerif.Name;
            // Two "#%@[face]" escapes in one cell, each naming the generic sans-serif face so it
            // can be found on the machine.
            var cell = new TableCell($"ab#%@[{face}]xcd#%@[{face}]yef", 1, 1);
            table.Header.Add(new ColumnHeader("Leg"));
            table.Body.Add().Add(cell);
            doc.Add(table);
            using (var bmp = new Bitmap(850, 1100))
            {
                using (Graphics g = PageGraphics(bmp))
                {
                    // Here the same Graphics is used for both layout and drawing.
                    doc.Layout(g);
                    doc.Draw(g, 1);
                }
                Assert.True(Ink(bmp, Rect(cell)));
            }
        }

        [Fact]
        public void NegativeCellSpacingAndTooTallHeader_AreRefused()
        {
            var table = new Table(new DesignLocation(), new DesignSize());
            // The CellSpacing setter throws a plain Exception whose message names the cell
            // spacing.
            Exception e = Assert.Throws<Exception>(() => table.CellSpacing = -1);
            Assert.Contains("cell spacing", e.Message);

            // A header of 1000 units cannot fit, since the page has 1100 − 200 = 900 units between
            // its margins, so Layout must throw.
            Document doc = NewDocument(1000);
            doc.Add(new TextItem("Text"));
            // The small bitmap only supplies a Graphics for layout.
            using (var bmp = new Bitmap(85, 110))
            using (Graphics g = PageGraphics(bmp))
                e = Assert.Throws<Exception>(() => doc.Layout(g));
            Assert.Contains("header height", e.Message);
        }
    }
}
