using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingChart
{
    /// <summary>
    /// Summary description for ChartBase.
    /// </summary>
    public abstract class ChartBase
    {
        private const string CNOPLOTSTEXT = "No data to plot";  // default noPlots text

        private const string CFONTFAMILY = "Times New Roman";  // default font family

        protected RectangleF drawRectangle = new RectangleF(0, 0, 0, 0);

        protected RectangleF drawInterior = new RectangleF(0, 0, 0, 0);

        protected object parent = null;

        protected float aspectRatioMaintain = 1.0f;  // specifies a width-x-height aspect ratio to maintain - used by all draw methods - 0 means don't attempt to maintain an aspect ratio

        protected bool enforceWhetherAspectRatio = true;  // Enforce aspect ratio should be there

        protected Axes axisCollection;  // axes collection associated with this object

        protected Plots plotsCollection;  // Plot colllection associated with this object

        protected string noPlotsText = CNOPLOTSTEXT;                    // contains text that is rendered if there are no plots

        protected Color noPlotsTextColor = Color.LightGray;  // contains text foreground color (set by ForeColor)

        protected Font defaultFont = null;  // set if font is directly set, used if useDefault is false

        protected string fontFamily = CFONTFAMILY;  // Default family font

        protected float fontSize = 10;  // default size

        protected FontStyle fontStyle = FontStyle.Regular;  // default style

        protected Color fontColor = SystemColors.ControlText;   // default color

        protected Brush fontBrush = null;  // font brush color - can be null

        protected Pen defaultPen = null;  // set if defaultPen is directly set, used if useDefaultPen is false - so don't have to re-create it if it changes

        private bool useDefaultPen = true;  // tells whether to use default or defaultPen

        protected Brush defaultBrush = SystemBrushes.Info;  // set if defaultBrush is directly set, used if useDefaultBrush is false - so don't have to re-create it if it changes

        private bool useDefaultBrush = true;  // tells whether to use default or defaultBrush

        protected Color backgroundColor = SystemColors.Control;  // background color of the drawing

        protected Color foregroundColor = SystemColors.ControlText;  // default foreground - set when BackColor is set to not match ForeColor

        protected Image backgroundImage = null;  // background image - not used if this is null

        protected float pageScale = 0.01f;  // SNAP linear scales are these in 100ths of inch - so default for new rendering is to use this

        protected bool hasGridLines = false;  // measn don't draw grid lines by default

        /// <summary>
        /// Both collections are handed this chart so they can reach it back; they are created
        /// before any drawing and are never null afterwards through the constructors shown.
        /// </summary>
        protected ChartBase()
        {
            this.axisCollection = new Axes(this);
            this.plotsCollection = new Plots(this);
        }

        // Public properties
        public bool EnforceAspectRatio
        {
            get { return this.enforceWhetherAspectRatio; }
            set { this.enforceWhetherAspectRatio = value; }
        }

        /// <summary>
        /// Collection of the Plots
        /// </summary>
        public Plots Plots
        {
            get { return this.plotsCollection; }
        }

        /// <summary>
        /// Collection of the Axes.
        /// </summary>
        public Axes Axes
        {
            get { return this.axisCollection; }
        }

        /// <summary>
        /// Sets and returns the the default pen to use
        /// </summary>
        public Pen Pen
        {
            // Returns the system pen while no pen has been set; a pen is only built lazily once
            // ForeColor has changed and cleared the stored one.
            get
            {
                if (this.useDefaultPen)
                {
                    return SystemPens.InfoText;
                }
                else if (this.defaultPen != null)
                {
                    return this.defaultPen;
                }

                // create a new one with the default color
                this.defaultPen = new Pen(this.foregroundColor, 1);

                return this.defaultPen;
            }
            
            // Setting null returns to the system pen; any other value is used as given, without a
            // copy.
            set
            {
                this.defaultPen = value;

                if (this.defaultPen == null)
                {
                    this.useDefaultPen = true;
                }
                else
                {
                    this.useDefaultPen = false;
                }
            }
        }

        /// <summary>
        /// Sets and returns the default brush
        /// </summary>
        public Brush Brush
        {
            // Same rule as Pen: the system brush until a brush is set or ForeColor changes, then a
            // lazily built solid brush in the foreground color.
            get
            {
                if (this.useDefaultBrush)
                {
                    return SystemBrushes.Info;
                }
                else if (this.defaultBrush != null)
                {
                    return this.defaultBrush;
                }

                // create a new one with the default color
                this.defaultBrush = new SolidBrush(this.foregroundColor);
                
                return this.defaultBrush;
            }
            
            // Setting null returns to the system brush; any other value is used as given.
            set
            {
                this.defaultBrush = value;

                if (this.defaultBrush == null)
                {
                    this.useDefaultBrush = true;
                }
                else
                {
                    this.useDefaultBrush = false;
                }
            }
        }  // Brush

        /// <summary>
        /// Sets and returns the default font
        /// </summary>
        public Font Font
        {
            // Built on first use from family, size and style; setting Font to null makes the next
            // read rebuild it from those fields.
            get
            {
                if (this.defaultFont == null)
                {
                    this.defaultFont = new Font(this.fontFamily, this.fontSize, this.fontStyle);
                }

                return this.defaultFont;
            }

            set { this.defaultFont = value; }
        }

        /// <summary>
        /// Sets and returns the default font family (Name)
        /// </summary>
        public string FontFace
        {
            get { return this.Font.Name; }
        
            // Clearing defaultFont forces the next Font read to pick up the new family, while the
            // size and style fields stay as they are.
            set
            {
                this.fontFamily = value;
                this.defaultFont = null;  // so will be recreated after this set

                // No blanks allowed
                if(string.IsNullOrEmpty(this.fontFamily))
                {
                    this.fontFamily = CFONTFAMILY;
                }
            }
        }

        /// <summary>
        /// Sets and returns the background color
        /// </summary>
        public Color BackColor
        {
            get { return this.backgroundColor; }
            set { this.backgroundColor = value; }
        }

        /// <summary>
        /// Sets and returns the background Image
        /// </summary>
        public Image BackImage
        {
            get { return this.backgroundImage; }
            set { this.backgroundImage = value; }
        }

        /// <summary>
        /// Sets and returns the foreground color - Defaults to back color
        /// </summary>
        public Color ForeColor
        {
            get { return this.foregroundColor; }
            // Comparing ARGB values skips work when the same color is set again, so an explicitly
            // set pen or brush is only dropped on a real change.
            set
            {
                if (this.foregroundColor.ToArgb() != value.ToArgb())
                {
                    this.foregroundColor = value;

                    // force pen or brushes to get recreated
                    this.defaultBrush = null;
                    this.useDefaultBrush = false;

                    this.defaultPen = null;
                    this.useDefaultPen = false;
                }
            }
        }  // ForeColor

        /// <summary>
        /// Retrieves the Drawing boundaries
        /// </summary>
        internal RectangleF DrawRect
        {
            get { return this.drawRectangle; }
        }

        /// <summary>
        /// Sets and returns the gridline property
        /// </summary>
        public bool GridLines
        {
            get { return this.hasGridLines; }
            set { this.hasGridLines = value; }
        }
        #region Public methods

        /// <summary>
        /// Returns a Bitmap with the chart in it.
        /// </summary>
        public virtual Bitmap MakeImage(int width, int height)
        {
            try
            {
                this.bmpGraph = new Bitmap(width, height);

                //automatically manages releasing the resources held in the g object when done!!!
                using (Graphics grfx = Graphics.FromImage(this.bmpGraph))
                {
                    // The page scale is reset on every call, so with inch units one page unit is a
                    // hundredth of an inch; any change to it made while drawing never carries into
                    // the next image.
                    this.pageScale = 0.01F;  // set to default

                    grfx.PageUnit = GraphicsUnit.Inch;  // Set the image unit

                    grfx.PageScale = this.pageScale;

                    DrawChart(grfx);
                }
            }
            catch
            {
                this.bmpGraph = null;
                throw;
            }

            return this.bmpGraph;  // just return the bitmap
        }

        #endregion

        #region Protected member variables

        protected Bitmap bmpGraph = null;  // Graph bitmap

        private int marginHeight = 10;  // top and bottom

        private int marginWidth = 100;  // right-hand spacing

        protected MarginsDraw marginsChart = null;

        protected bool isSNAPChart = true;

        protected float dpiHorizontal;
        protected float dpiVertical;

        #endregion

        #region Protected methods
        /// <summary>
        /// Draws into the whole visible area of the surface.
        /// </summary>
        protected virtual void DrawChart(Graphics grfx)
        {
            // by default the draw rectangle is the visible clip bounds
            this.DrawChart(grfx, grfx.VisibleClipBounds);
        }

        /// <summary>
        /// Layout steps run in order: record the DPI, take the full rectangle, shrink the interior
        /// by the margins, paint the background, fit the interior to the aspect ratio, then hand it
        /// to DrawAxes.
        /// </summary>
        protected virtual void DrawChart(Graphics grfx, RectangleF drawRect)
        {
            this.dpiHorizontal = grfx.DpiX;
            this.dpiVertical = grfx.DpiY;

            this.drawRectangle = drawRect;

            this.drawInterior = this.drawRectangle;

            // Only the top margin moves the interior down and only the right margin is taken off
            // the width; for example a 500 x 300 area becomes an interior at Y 10 of 400 x 290.
            if (this.isSNAPChart)
            {
                this.drawInterior.Y = this.marginHeight;
                this.drawInterior.Height -= this.marginHeight;
                this.drawInterior.Width -= this.marginWidth;
            }

            // First draw the background color
            using (SolidBrush brushDraw = (this.backgroundColor != Color.Empty) ?
                                             new SolidBrush(this.backgroundColor) :
                                             new SolidBrush(SystemColors.Control))
            {
                // Always filled this way with the background color - defaults to the SystemColors.Control
                grfx.FillRectangle(brushDraw, this.drawRectangle);
            }

            // The image is stretched to the full rectangle over the background fill, and ignores
            // the margins.
            if (this.BackImage != null)
            {
                // Will always stretch it out to fill this rectangle
                grfx.DrawImage(this.backgroundImage, this.drawRectangle);
            }

            // If have an aspect ratio to maintain, then measure out a new drawing rectangle
            if (this.enforceWhetherAspectRatio && this.aspectRatioMaintain > 0)
            {
                // see if it's height is now too tall by the aspect ration - so reset the height and keep the width
                if (this.drawInterior.Height > (this.aspectRatioMaintain * this.drawInterior.Width))
                {
                    this.drawInterior.Height = (this.drawInterior.Width * this.aspectRatioMaintain);
                }
                else  // just reset it's width to this height and it's aspect ratio - uses the split-the-difference technique
                {
                    this.drawInterior.Width = (this.drawInterior.Height / this.aspectRatioMaintain);
                }                
            }

            // then call the axes draw which will guarantee we'll be spaced somewhat nicely regardless of number and length of each axis label
            this.DrawAxes(grfx, this.drawInterior);

        }  // DrawChart

        #endregion
       
        /// <summary>
        /// Each call replaces the stored margins with a new object in inches and returns it so the
        /// caller can adjust it.
        /// </summary>
        public MarginsDraw Margins(float left, float top, float right, float bottom)
        {
            this.marginsChart = new MarginsDraw(this, left, top, right, bottom);
            return this.marginsChart;
        }
        #region ABSTRACT METHODS

        protected abstract void DrawAxes(Graphics grfx, RectangleF drawRect);

        #endregion
    }    
}
