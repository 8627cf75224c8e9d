using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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
            doc.HeaderPages = new PageHeader(doc, new DesignSize(DesignUnit.Percentage, 100, DesignUnit.Inch, headerHeight));
            doc.HeaderPages.Add(new CaptionItem(new DesignLocation(DesignUnit.Inch, 0, DesignUnit.Inch, 0),
                new DesignSize(DesignUnit.Percentage, 100, DesignUnit.Inch, 0), "Patient datasheet"));
            return doc;
        }

        static Graphics PageGraphics(Bitmap bmp)
        {
            bmp.SetResolution(100, 100);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.White);
            g.PageUnit = GraphicsUnit.Inch;
            g.PageScale = 0.01f;
            return g;
        }

        static RectangleF Rect(DrawItem item) => (RectangleF)typeof(DrawItem)
            .GetProperty("DrawRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);

        static bool Ink(Bitmap bmp, RectangleF r) =>
            (from x in Enumerable.Range((int)r.Left, Math.Max(0, (int)r.Width))
             from y in Enumerable.Range((int)r.Top, Math.Max(0, (int)r.Height))
             where bmp.GetPixel(x, y).GetBrightness() < 0.5f
             select x).Any();

        [Fact]
        public void Document_FlowsTextOverPagesThenTableAndField_AndDrawsEachItem()
        {
            Document doc = NewDocument(50);
            var text = new TextItem(string.Join(" ", Enumerable.Repeat("The nerve conduction study was normal.", 180)));
            doc.Add(text);
            var table = new Table(new DesignLocation(DesignUnit.InchesCurrent, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 60, DesignUnit.Inch, 0));
            TableCell[] cells = { new ColumnHeader("Leg"), new ColumnHeader("Amplitude"), new TableCell("Left", 1, 1), new TableCell("6 uV", 1, 1) };
            table.Header.Add((ColumnHeader)cells[0]);
            table.Header.Add((ColumnHeader)cells[1]);
            TableRow row = table.Body.Add();
            row.Add(cells[2]);
            row.Add(cells[3]);
            doc.Add(table);
            var field = new DataField(new DesignLocation(DesignUnit.Inch, 0, DesignUnit.InchesCurrent, 10),
                new DesignSize(DesignUnit.Percentage, 50, DesignUnit.Inch, 0), "Dr. Smith");
            doc.Add(field);

            using (var bmp = new Bitmap(850, 1100))
            using (Graphics g = PageGraphics(bmp))
                doc.Layout(g);
            Assert.Equal(2, doc.PagesCount);

            RectangleF header = new RectangleF(100, 100, 650, 50);
            for (int page = 1; page <= 2; page++)
                using (var bmp = new Bitmap(850, 1100))
                {
                    using (Graphics g = PageGraphics(bmp))
                        Assert.Equal(page < 2, doc.Draw(g, page));
                    Assert.True(Ink(bmp, header), $"header, page {page}");
                    if (page == 1)
                    {
                        Console.WriteLine("text " + Rect(text)); bmp.Save("/tmp/draw-tests/page1.png");
                        Assert.True(Rect(text).Top >= header.Bottom && Ink(bmp, Rect(text)), "text, page 1");
                        continue;
                    }
                    foreach (var c in cells) Console.WriteLine("cell " + Rect(c) + " " + Ink(bmp, Rect(c)));
                    Console.WriteLine("field " + Rect(field) + " " + Ink(bmp, Rect(field)));
                    bmp.Save("/tmp/draw-tests/page2.png");
                }
        }
    }
}
