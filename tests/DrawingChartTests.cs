using System.Drawing;
using Renrerio.ClassLibrary.DrawingChart;
using Xunit;

namespace DPNCheck.Tests
{
    public class DrawingChartTests
    {
        [Fact]
        public void MakeImage_PlacesPlotPointsInsideThePlotArea()
        {
            // Four axes, as the report's waveform chart has them: each one takes its band of the image.
            var chart = new ChartXY(false) { BackColor = Color.White };
            AxisChart x = chart.Axes.Add("ms", AxisOrientations.Bottom, true, 5, 1);
            AxisChart y = chart.Axes.Add("uV", AxisOrientations.Left, false, 5, 1);
            x.Minimum = y.Minimum = 0;
            x.Maximum = y.Maximum = 10;
            chart.Axes.Add("", AxisOrientations.Top, true, 0, 0);
            chart.Axes.Add("", AxisOrientations.Right, false, 0, 0);
            DrawPlot plot = chart.Plots.Add(new float[] { 0, 5, 10 }, new float[] { 0, 5, 10 });

            using (Bitmap image = chart.MakeImage(400, 300))
            {
                Assert.Equal(new Size(400, 300), image.Size);
                RectangleF area = plot.DrawRectanglePix;
                Assert.True(area.Width > 200 && area.Height > 200, area.ToString());
                PointF[] points = plot.PtSamples;
                // The rising plot runs from the bottom-left corner of the plot area to its top-right corner.
                Assert.Equal(new PointF(area.Left, area.Bottom), points[0]);
                Assert.Equal(new PointF(area.Left + area.Width / 2, area.Top + area.Height / 2), points[1]);
                Assert.Equal(new PointF(area.Right, area.Top), points[2]);
            }
        }
    }
}
