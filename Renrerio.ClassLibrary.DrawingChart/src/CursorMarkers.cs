/*
 * Keeps the cursor markers of one DrawPlot and draws them in the order they were added.
 */
using System.Drawing;
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// Summary description for CursorMarkers.
    /// </summary>
    public class CursorMarkers
    {
        List<CursorMarker> items;
        private DrawPlot parent = null;

        private float cursorLineThickness = 2;

        /// <summary>
        /// Creates an empty marker collection for the given plot
        /// </summary>
        internal CursorMarkers(DrawPlot parent)
        {
            items = new List<CursorMarker>();
            this.parent = parent;
        }//CursorMarkers
        
        /// <summary>
        /// Each marker gets its own pen of the given color, 2 units wide, so the pen later passed
        /// to Draw is used only for markers whose Pen has been set to null.
        /// </summary>
        public CursorMarker AddX(float plotValue, CursorMarkerStyle style, Color color)
        {
            CursorMarker mk = new CursorMarker(style, parent);
            mk.Pen = new Pen(color, cursorLineThickness);
            mk.Xplot = plotValue;

            items.Add(mk);
            return mk;
        }//AddX

        public void Draw(Graphics grfx, Pen pen)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Markers styled None are skipped.
                if (items[i].Style != CursorMarkerStyle.None)
                {
                    items[i].Draw(grfx, pen);
                }
            }
        }//Draw
    }

}
