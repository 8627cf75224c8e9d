/*
 * Draws a small marker at one value along an axis, on the edge of the plot area that faces that
 * axis. Draw measures the letter A in an 8-point Arial font to size the marker, and shrinks that
 * size to three quarters for arrow styles. It then hands the size, font and a fill brush of the
 * marker color to a helper chosen by the axis orientation. The helper clamps the value to the axis
 * range, converts it to a pixel position, shifts it inside or outside the edge, and draws either
 * the letter or a filled triangle outlined in black.
 */
namespace Renrerio.ClassLibrary.DrawingChart;

using System.Drawing;
using System.Drawing.Drawing2D;
using static System.Math;

/// <summary>
/// Default draws the letter A; the other styles draw triangles.
/// </summary>
public enum MarkerStyle :int { Default=0, LeftArrow, RightArrow, UpArrow, DownArrow };

public class Marker
{
    const string CSYMFONTNAME = "Arial";

    protected MarkerStyle markerStyle;
    protected Color frgColorDraw;
    protected DashStyle dashStyle;
    /// <summary>
    /// When true the marker lies within the plot area against its edge. When false it sits beyond
    /// the edge and, on right and top axes, gets a short black tick.
    /// </summary>
    protected bool isDrawInside;

    /// <summary>
    /// Position on the parent axis in axis units; it is clamped to the axis range at draw time, not
    /// here.
    /// </summary>
    private float plotValue;
    private AxisChart parent;
    protected RectangleF drawRect;



    /// <summary>
    /// Starts as the Default style, drawn inside the plot area.
    /// </summary>
    public Marker(Color color, float plotValue, AxisChart axis)
    {
        markerStyle = MarkerStyle.Default;
        frgColorDraw = color;
        dashStyle = DashStyle.Dot;
        isDrawInside = true;
        this.plotValue = plotValue;

        this.parent = axis;
        drawRect = new RectangleF(0, 0, 0, 0);

    }

    /// <summary>
    /// Instructs the graphics to draw itself
    /// </summary>
    /// <param name="grfx">The graphics to do the drawing</param>
    /// <param name="plotsRect">The rectangle in which to draw</param>
    internal void Draw(Graphics grfx, RectangleF plotsRect)
    {
        using (Font symFont = new Font(CSYMFONTNAME, 8))
        {
            // The width and height of A set every marker's size; arrows use 0.75 times that.
            SizeF size = grfx.MeasureString("A", symFont);
            if (markerStyle != MarkerStyle.Default)
                size = new SizeF(size.Width * 0.75F, size.Height * 0.75F);

            using (new Pen(frgColorDraw))
            {
                using SolidBrush brush = new(frgColorDraw);
                // Scratch array the helpers fill with the three triangle vertices.
                PointF[] pts = new PointF[3];
                // Top and Bottom axes run horizontally, so the marker moves along x; any other
                // orientation moves it along y.
                if (parent.AxisOrientation == AxisOrientations.Bottom ||
                    parent.AxisOrientation == AxisOrientations.Top)
                    DrawTopBottomMarker(grfx, plotsRect, size, symFont, brush, pts);
                else
                    DrawLeftRightMarker(grfx, plotsRect, size, symFont, brush, pts);
            }
        }
    }

    private void DrawLeftRightMarker(Graphics grfx, RectangleF plotsRect, SizeF size, Font symFont, SolidBrush brush, PointF[] pts)
    {
        float fMin = parent.Minimum;
        float fMax = parent.Maximum;
        float yBaseReal = plotsRect.Top + plotsRect.Height;
        // With Minimum 0, Maximum 100, Top 10 and Height 200, the base is 210 and the scale 2. A
        // value of 25 lands at y 160, and a value of 150 is clamped to 100, landing at y 10.
        float verticalScale = plotsRect.Height / (fMax - fMin);
        float plotValueTemp = 0;

        plotValueTemp = Min(plotValue, fMax);
        plotValueTemp = Max(plotValueTemp, fMin);

        // X starts at the right edge and is replaced below for any orientation other than Right.
        PointF markerPt =
            new(plotsRect.Left + plotsRect.Width,
            yBaseReal - ((plotValueTemp - fMin) * verticalScale));

        if (parent.AxisOrientation == AxisOrientations.Right)
        {
            // Inside, the marker is moved one width left so it ends at the edge. Outside, it stays
            // on the edge and a tick of half a width is drawn into the plot area up to it.
            if (isDrawInside)
                markerPt.X -= size.Width;
            else
                grfx.DrawLine(
                    Pens.Black,
                    new PointF(markerPt.X - size.Width * 0.5F, markerPt.Y),
                    markerPt);
        }
        else
        {
            // Anchors at the left edge; outside moves the marker one width further left, past the
            // edge.
            markerPt.X = plotsRect.Left;
            if (!this.isDrawInside)
                markerPt.X -= size.Width;
        }

        // Raised by half a height so the letter is centred vertically on the value.
        PointF centerPt = new(markerPt.X, markerPt.Y - (size.Height / 2));

        switch (markerStyle)
        {
            case MarkerStyle.Default:
                grfx.DrawString("A", symFont, brush, centerPt);
                break;
            // Both arrows span one width to the right of markerPt, with the apex below for
            // DownArrow and above for UpArrow.
            case MarkerStyle.DownArrow:
                pts[0] = markerPt;
                pts[1] = new PointF(markerPt.X + size.Width, markerPt.Y);
                pts[2] = new PointF(markerPt.X + size.Width / 2, markerPt.Y + size.Height);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            case MarkerStyle.UpArrow:
                pts[0] = markerPt;
                pts[1] = new PointF(markerPt.X + size.Width, markerPt.Y);
                pts[2] = new PointF(markerPt.X + size.Width / 2, markerPt.Y - size.Height);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            // RightArrow has its base on markerPt's x and its tip one width to the right;
            // LeftArrow mirrors it within the same width.
            case MarkerStyle.RightArrow:
                pts[0] = new PointF(markerPt.X, markerPt.Y - size.Height / 2);
                pts[1] = new PointF(markerPt.X, markerPt.Y + size.Height / 2);
                pts[2] = new PointF(markerPt.X + size.Width, markerPt.Y);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            case MarkerStyle.LeftArrow:
                pts[0] = new PointF(markerPt.X + size.Width, markerPt.Y - size.Height / 2);
                pts[1] = new PointF(markerPt.X + size.Width, markerPt.Y + size.Height / 2);
                pts[2] = markerPt;
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
        }
    }

    private void DrawTopBottomMarker(Graphics grfx, RectangleF plotsRect, SizeF size, Font symFont, SolidBrush brush, PointF[] pts)
    {
        float fMin = parent.Minimum;
        float fMax = parent.Maximum;
        float horzScale = plotsRect.Width / (fMax - fMin);
        float plotValueTemp = 0;

        plotValueTemp = Min(plotValue, fMax);
        plotValueTemp = Max(plotValueTemp, fMin);

        // With Minimum 0, Maximum 10, Left 50 and Width 200 the scale is 20, so a value of 4 lands
        // at x 130.
        PointF markerPt =
            new(plotsRect.Left + ((plotValueTemp - fMin) * horzScale),
            plotsRect.Top);

        // Sets the final y, and on an outside top axis draws a tick, before any shape uses
        // markerPt.
        CheckOutsideAxis(grfx, plotsRect, ref markerPt, size);

        PointF centerPt = new(markerPt.X - size.Width / 2, markerPt.Y);


        switch (markerStyle)
        {
            case MarkerStyle.Default:
                // Adding back half a width makes the label start at markerPt.X, so the letter
                // begins at the value rather than centring on it.
                PointF labelPt = new(centerPt.X + (size.Width / 2), centerPt.Y);
                grfx.DrawString("A", symFont, brush, labelPt);
                break;
            // Up and down arrows are centred on x over one width and fill the height above
            // markerPt. LeftArrow and RightArrow put their base on markerPt and extend one width
            // sideways, below it.
            case MarkerStyle.UpArrow:
                pts[0] = new PointF(markerPt.X, markerPt.Y - size.Height);
                pts[1] = new PointF(markerPt.X + size.Width / 2, markerPt.Y);
                pts[2] = new PointF(markerPt.X - size.Width / 2, markerPt.Y);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            case MarkerStyle.DownArrow:
                pts[0] = markerPt;
                pts[1] = new PointF(markerPt.X + size.Width / 2, markerPt.Y - size.Height);
                pts[2] = new PointF(markerPt.X - size.Width / 2, markerPt.Y - size.Height);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            case MarkerStyle.RightArrow:
                pts[0] = markerPt;
                pts[1] = new PointF(markerPt.X, markerPt.Y + size.Height);
                pts[2] = new PointF(markerPt.X + size.Width, markerPt.Y + size.Height / 2);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
            case MarkerStyle.LeftArrow:
                pts[0] = markerPt;
                pts[1] = new PointF(markerPt.X, markerPt.Y + size.Height);
                pts[2] = new PointF(markerPt.X - size.Width, markerPt.Y + size.Height / 2);
                grfx.FillPolygon(brush, pts);
                grfx.DrawPolygon(Pens.Black, pts);
                break;
        }

    }

    /// <summary>
    /// A Top axis keeps the top edge when inside. Outside, it draws a tick of half a height down
    /// into the plot area and lifts the marker one height above the edge. Every other orientation
    /// moves the marker to the bottom edge, and when inside, up by one height so it sits just
    /// within.
    /// </summary>
    private void CheckOutsideAxis(Graphics grfx, RectangleF plotsRect, ref PointF markerPt, SizeF size)
    {

        if (parent.AxisOrientation == AxisOrientations.Top)
        {
            if (!isDrawInside)
            {

                grfx.DrawLine(Pens.Black,
                   new PointF(markerPt.X, markerPt.Y + size.Height * 0.5F),
                   markerPt);
                markerPt.Y -= size.Height;
            }
        }
        else
        {
            markerPt.Y = plotsRect.Y + plotsRect.Height;

            if (isDrawInside)
                markerPt.Y -= size.Height;
        }
    }
}
