/*
 * Holds one legend entry: a symbol, its color, a point size, a text and a flag for starting a new
 * line, plus two sizes, DrawSize and SymSize, that only code in this assembly can set. Both sizes
 * start at zero. Changing the symbol, point size, text or new-line flag resets DrawSize to zero,
 * while changing the color leaves it as it is.
 */
using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// Summary description for ChartLegend.
    /// </summary>
    public class ChartLegend
    {
        private ChartSymbol symbol;
        private Color symbolColor;

        private float ptSize = 0;
        
        private string text;

        private bool newLine = false;

        public ChartLegend(ChartSymbol symbol, Color color, float ptSize, string text, bool newLine)
        {
            this.symbol = symbol;
            this.symbolColor = color;

            // Goes through the Points setter so the constructor's size is clamped too, so a size
            // of 0 is stored as 6.
            this.Points = ptSize;

            this.text = text;
            this.newLine = newLine;

            this.DrawSize = new SizeF(0, 0);
            this.SymSize = new SizeF(0, 0);
        }  // ChartLegend

        public SizeF DrawSize { get; internal set; }

        public SizeF SymSize { get; internal set; }

        public ChartSymbol Symbol
        {
            get { return this.symbol; }
            set
            {
                this.symbol = value;
                this.DrawSize = new SizeF(0, 0);
            }
        }

        public Color Color
        {
            get { return this.symbolColor; }
            set { this.symbolColor = value; }
        }

        public float Points
        {
            get { return this.ptSize; }
            set
            {
                this.ptSize = value;

                // no 0 size allowed and no gigantic sizes
                if (this.ptSize < 6)
                {
                    // Values below 6 are raised to 6 and values above 24 are lowered to 24, so 3
                    // becomes 6 and 30 becomes 24.
                    this.ptSize = 6;
                }

                if (this.ptSize > 24)
                {
                    this.ptSize = 24;
                }

                this.DrawSize = new SizeF(0, 0);
            }
        }

        public string Text
        {
            get { return this.text; }
            set 
            { 
                this.text = value;
                this.DrawSize = new SizeF(0, 0);                
            }
        }

        public bool NewLine
        {
            get { return this.newLine; }
            set 
            { 
                this.newLine = value;
                this.DrawSize = new SizeF(0, 0);
            }
        }
    }
}
