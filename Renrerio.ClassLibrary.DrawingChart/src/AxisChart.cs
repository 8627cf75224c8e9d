using System;
using System.Drawing;
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.DrawingChart
{
    public class AxisChart
    {
        #region Enumerations
        public enum TitleStyle : int
        {
            Normal, Rotated,UnitPerDiv
        }
        #endregion
        #region Constants
        /// <summary>
        /// Default format to display the value that will be displayed on each major ticks,
        /// Presumably sets the number of digits after the decimal point.
        /// </summary>
        private const string CTICKMARKLABEL_FORMAT = "##0.0#";
        #endregion
        #region Member Vars
        /// <summary>
        /// Stores the parent object that the AxisChart belongs to. This will be the ChartBase
        /// object in all cases. Protected because we want to allow inherited classes access
        /// to this value but don't want to expose it as a public property
        /// </summary>
        protected ChartBase parentObj;

        /// <summary>
        /// Stores the color used for the axes and title text
        /// </summary>
        protected Color foregroundColor;

        /// <summary>
        /// Indicates if the color for the Axes should be the same as the Parent's forecolor
        /// </summary>
        protected bool useDefaultForeColor;



        internal AxisChart(string axisTitle,AxisOrientations orient,bool isXAxis, int nbrMajorTicks,  int nbrMinorTicks) :
            this(axisTitle,orient,isXAxis,nbrMajorTicks,nbrMinorTicks,(string[])null) { }
        /// <summary>
        /// True if this is the X Axis, false otherwise (false is the Y Axis)
        /// </summary>
        protected bool isX_axis;

        /// <summary>
        /// Stores the number of major ticks
        /// </summary>
        protected int nbrMajorTicks;

        /// <summary>
        /// Stores the number of minor ticks
        /// </summary>
        protected int nbrMinorTicks;

        /// <summary>
        /// Stores the values to print on each of the major ticks on this AxisChart
        /// </summary>
        protected string[] eachMajorTickLabels;

        /// <summary>
        /// Stores the title of the axis
        /// </summary>
        protected string axisTitle;

        /// <summary>
        /// Stores the style of the title.  Determines how the Units/Division will be displayed
        /// </summary>
        protected TitleStyle titlesStyle;

        /// <summary>
        /// Stores the unit prefix (such as 'k' or 'm') used for the values displayed on the Axis
        /// </summary>
        protected string unitsScales;

        /// <summary>
        /// Stores the numeric (unscaled) value to display the units/division on the AxisChart
        /// </summary>
        protected decimal unitsPerDivision;
        /// <summary>
        /// Indicates the alignment of the font used to draw the Title.  StringAlignment.
        /// </summary>
        protected StringAlignment titleAlignementText;

        /// <summary>
        /// Indicates if the title text should be rotated to be drawn.  Needed for left and right axes
        /// </summary>
        protected bool titleRotate;

        /// <summary>
        /// Stores the format that will be used to format eachMajorTickLabel value.  The actual
        /// format used in the ToString call
        /// </summary>
        protected string tickMarkLabelFormat;

        /// <summary>
        /// Font to use if a specific font isn't defined for the options related to the major ticks
        /// </summary>
        protected Font defaultMajorTickFont;

        /// <summary>
        /// Stores the font to use when drawing the label at the axis length.  If not defined, the
        /// Parent's font is used (not any of the MajorTickFont or MinorTickFont values
        /// </summary>
        protected Font defaultTitleFont;

        /// <summary>
        /// Brush to use for the title text.  When null, the <see cref="Brush"/> value is used
        /// </summary>
        protected Brush defaultTitleBrush;

        /// <summary>
        /// Stores the Brush to use when drawing anything on the axis
        /// </summary>
        protected Brush defaultBrush;

        /// <summary>
        /// Stores the pen to draw the axis with
        /// </summary>
        protected Pen defaultPen;

        /// <summary>
        /// Stores and manages access to the value used for the minimum of the axis
        /// </summary>
        protected float minValue;

        /// <summary>
        /// The proposed minimum value to display
        /// </summary>
        protected float minimumProp;

        /// <summary>
        /// Stores and manages access to the value used for the maximum of the axis
        /// </summary>
        protected float maxValue;

        /// <summary>
        /// The proposed maximum value o display
        /// </summary>
        protected float maximumProp;

        /// <summary>
        /// Stores the size of the text for the label for the axis
        /// </summary>
        protected SizeF axisLabelSize;

        /// <summary>
        /// Stores the string format used when drawing the text on the axis
        /// </summary>
        protected StringFormat formatString;

        /// <summary>
        /// Size of the text that is to be used as the Drawn Title text
        /// </summary>
        protected SizeF titleSizeText;

        /// <summary>
        /// Stores the largest string size for the entire array of strings of tick marks
        /// </summary>
        protected SizeF tickLabelSize;

        /// <summary>
        /// Stores the value to use as the length (which would typically be the width or height) of
        /// the major tick lines
        /// </summary>
        protected float majorTickLength;

        /// <summary>
        /// Set to true if the AxisChart should dynamically adjust the minimum and maximum values
        /// for this axis when the plot values exceed the current range or if the range on the
        /// plot becomes much larger than what the minimum/maximum values are
        /// </summary>
        protected bool autoScaleAxis;

        protected List<Marker> axisMarkers;
        protected decimal tickMarkLabelScale = decimal.One;
        protected List<ChartSegment> chartSegments = new List<ChartSegment>();

        /// <summary>
        /// Stores the rectangle drawn by the AxisChart (includes the drawing of the Title and tick marks
        /// along with the tick mark labels and such - e.g. this is the entire section allocated to the
        /// Axis
        /// </summary>
        protected RectangleF drawRectangle;

        private PointF originPoint;


        #endregion
        /// <summary>
        /// Picks a metric prefix and a whole-number step for nbrMajorTicks labels covering
        /// minimum..maximum, and widens minimum and maximum in place to the first and last label
        /// times the prefix scale. Needs nbrMajorTicks of at least 2, because the step divides by
        /// nbrMajorTicks - 1.
        /// </summary>
        public static string[] GetScale(ref float minimum, ref float maximum,int nbrMajorTicks,out decimal unitsPerDiv,out string unitsScale,out decimal tickUnitsScale)
        {
            float  RequestMax = maximum; float  RequestMin = minimum;
            // The prefixes run from largest to smallest, 'M' standing for 1e6 down to 'µ' for
            // 1e-6, and the space marks a scale of 1.
            char[] UOM = { 'M', 'k', ' ', 'm', 'µ' };
            string[] Results = new string[nbrMajorTicks];
            unitsScale = string.Empty;
            // The arithmetic is done in decimal so the floor, ceiling and division steps do not
            // pick up float rounding. A float outside the decimal range throws OverflowException
            // here.
            decimal range = (decimal)RequestMax - (decimal)RequestMin;
            tickUnitsScale = 1000000M;
            // Example: for 0..2500 with 6 ticks, the step is 500. The loop then stops at 'k' with
            // a scale of 1000, since 500 is below 1e6 but at least 1 once scaled down.
            decimal step = Math.Abs(range / (decimal)(nbrMajorTicks - 1));
            // This keeps the first prefix whose scale is no greater than the step. If the step is
            // below 1e-6, or the range is zero, the loop ends on 'µ' with a scale of 0.000001.
            for (int i = 0; i < UOM.Length; i++)
            {
                if (i > 0)
                {
                    tickUnitsScale /= 1000;

                }
                unitsScale = UOM[i].ToString();
                if (step.CompareTo(tickUnitsScale) >= 0)
                {
                    break;
                }
            }
            // The ends are floored and ceilinged in scaled units, so the labels are whole numbers
            // that still cover the requested range. Example: 0..2500 at 'k' gives Min 0 and Max 3.
            decimal Min = Math.Floor((decimal)RequestMin / tickUnitsScale); 
            decimal Max = Math.Ceiling((decimal)RequestMax / tickUnitsScale);
         
            decimal exactUnitsPerDiv =  (Max - Min) / (nbrMajorTicks - 1);
            // The per-division value is rounded up to a whole number, so every label can be
            // printed with the "0" format.
            unitsPerDiv = Math.Ceiling(exactUnitsPerDiv);
            decimal StopPoint = Max;
            decimal Value = Min;
            // When the range crosses zero, the step is grown until whole divisions on each side of
            // zero fit into nbrMajorTicks - 1 intervals. This makes zero fall exactly on a tick.
            if (Min.CompareTo(decimal.Zero) < 0 && Max.CompareTo(decimal.Zero) > 0)
            {
                bool fits;
                do
                {
                    // The post-increment passes the current value to Fit before raising it. As a
                    // result, unitsPerDiv always ends one past the first value that fits, and the
                    // decrement after the loop undoes that extra step.
                    fits = Fit(Min, Max, unitsPerDiv++,nbrMajorTicks);
                } while (!fits);
                unitsPerDiv--;
                // Example: Min -3, Max 7 and 6 ticks give a first step of 2, which fits 4 + 2 = 6
                // divisions into 5 intervals. It is then raised to 3, which fits 3 + 1 = 4. The
                // labels run -3, 0, 3, 6, 9, 12.
                StopPoint = Math.Ceiling(Max / unitsPerDiv) * unitsPerDiv;
                Value = Math.Floor(Min / unitsPerDiv) * unitsPerDiv;
            }
            else if (unitsPerDiv >= 10)
            {
                // Large steps are rounded up to a multiple of 5, and the start is snapped down to
                // a multiple of 10, so the labels read 10, 15, 20 and so on, instead of odd values
                // like 13.
                unitsPerDiv = Math.Ceiling(unitsPerDiv/5)*5;
                Value = Math.Floor(Min / 10) * 10;
                StopPoint = Value + unitsPerDiv * (nbrMajorTicks - 1);

            }
            decimal result = Value;
            // The labels always start at Value and advance by unitsPerDiv. StopPoint ends as the
            // last label written, so the returned maximum is that label and not the earlier
            // estimate.
            for (int i = 0; i < nbrMajorTicks; i++)
            {
                Results[i] =  result.ToString("0");            
                StopPoint = result;
                result += unitsPerDiv;
            }


            // The results are converted back to unscaled floats, so minimum and maximum now match
            // the first and last label times the prefix scale.
            maximum = (float)(StopPoint * tickUnitsScale);
            minimum = (float)(Value * tickUnitsScale);
            return Results;
        }

        /// <summary>
        /// Fits/pads the numbers from min to max so that alignments occur.
        /// </summary>
        /// <param name="min">The minmum</param>
        /// <param name="max">THe maximum</param>
        /// <param name="unitPerDiv">The units per divisions</param>
        /// <returns>True is it fits</returns>
        private static bool Fit(decimal min, decimal max, decimal unitPerDiv,int nbrMajorTicks)
        {
            // The counts are the whole divisions needed above and below zero at this step size.
            // The step must be nonzero, or the division throws.
            decimal divMax = Math.Ceiling(max / unitPerDiv);
            decimal divmin = Math.Ceiling(Math.Abs(min) / unitPerDiv);
            if (divMax + divmin > nbrMajorTicks - 1)
            {
                return false;
            }
            return true;
        }
        #region PROPERTY FUNCTIONS
        /// <summary>
        /// Data member - string array containing value for the each major tick label
        /// </summary>
        public string[] TickLabels { get; protected set; }
        /// <summary>
        /// Generates the string for to display on the axis depending on the <see cref="Style"/> object
        /// value.  If the value is set to <see cref="TitleStyle.UnitPerDiv"/>, this value is the string
        /// to use when drawing the label of the axis along with the UnitPerDiv displayed on the Axis
        /// otherwise it simply contains the String value to display at the Axis center (for the horizontal
        /// axes) and next to the lengthof the axis for left and right oriented Axes
        /// </summary>
        public string DrawTitle { get; protected set; }
        /// <summary>
        /// Gets or sets the size of the Title (including the scale prefix) this axis draws as a label on
        /// the axis
        /// </summary>
        public SizeF TitleSize { get { return titleSizeText; } set { titleSizeText = value; } }
        #endregion
        #region CONSTRUCTORS
        /// <summary>
        /// Base Constructor for creating AxisChart objects.  This constructor creates a default horizontal axis.
        /// It allows for properly initializing the member variable values without declaring them all or
        /// creating fixed parameters
        /// </summary>
        protected internal AxisChart() : this(string.Empty, AxisOrientations.Left, true, 2, 0) { }

        /// <summary>
        /// Constructor for an AxisChart object.  Allows for the definition of all the variables used in
        /// the AxisChart on an initial level.
        /// </summary>
        /// <param name="axisTitle">Value to display as a title of the Axis displayed in the Final Image</param>
        /// <param name="orient">Specifies where the AxisChart is being drawn on the given legends.</param>
        /// <param name="isXAxis">Set to true if this AxisChart is a horizontal (X Axis) axes or false for a vertical/Y</param>
        /// <param name="nbrMajorTicks">Specifies the number of Major tick intervals to draw on the Axis.  If plotting
        /// static tick labels this value indicates the number of labels to draw</param>
        /// <param name="nbrMinorTicks">Determines the number of intervals for minor ticks to draw.  If "0", only the
        /// major ticks are drawn and no minor ticks are drawn</param>
        /// <remarks><para>This constructor is fundamental in all initializing of this class for future use.  It primarily sets default values
        /// and an initial framework for the class's usage.
        /// This constructor actually dictates the Axis orientation</para>
        /// <para>When specifying a value of "0" to the nbrMinorTicks, then no minor ticks are shown.  This is equivalent to turning off
        /// the minor ticks for the given Axis.  </para>
        /// </remarks>

        protected internal AxisChart(string axisTitle, AxisOrientations orient, bool isXAxis, int nbrMajorTicks, int nbrMinorTicks,
            string[] tickLabels)
        {
            // Both the proposed and the current ranges start at zero. SetMinMax later copies the
            // proposed values into the current ones whenever auto-scaling is off.
            this.minimumProp = minValue = 0;
            this.maximumProp = maxValue = 0;
            this.AxisOrientation = orient;
            this.isX_axis = isXAxis;
            this.titleAlignementText = StringAlignment.Center;
            this.titleRotate = true;
            titlesStyle = TitleStyle.Normal;
            if (nbrMajorTicks <= 0)
            {
                this.nbrMajorTicks = 0;
            }
            else
            {this.nbrMajorTicks = nbrMajorTicks; }
            // The caller's labels are copied, so later changes to the caller's array do not reach
            // this axis. In that case the label count can differ from nbrMajorTicks.
            if (tickLabels != null)
            {
                eachMajorTickLabels = new string[tickLabels.Length];
                tickLabels.CopyTo(eachMajorTickLabels, 0);
            }
            else
            {
                eachMajorTickLabels = new string[this.nbrMajorTicks];
                for (int i = 0; i < eachMajorTickLabels.Length; i++)
                {
                    eachMajorTickLabels[i] = string.Empty;
                }
            }
            // TickLabels only gets its size here. Its entries stay null until DrawSize or SetScale
            // fills them.
            this.TickLabels = new string[eachMajorTickLabels.Length];
            if (nbrMinorTicks <= 0)
            {
                this.nbrMinorTicks = 0;
            }
            else { this.nbrMinorTicks = nbrMinorTicks; }


            
            
            parentObj = null;
            this.OriginPoint = new PointF(0, 0);
            this.EndPoint = new PointF(0, 0);
            foregroundColor = Color.Black;
            useDefaultForeColor = true;
            this.axisTitle = DrawTitle = axisTitle;
            unitsScales = string.Empty;
            defaultTitleFont = null;
            defaultTitleBrush = null;
            // This assignment clears defaultTitleFont a second time, which the earlier assignment
            // already did.
            defaultMajorTickFont = defaultTitleFont = null;
            defaultBrush = null;
            defaultPen = null;
            // Ten units is the length of a major tick. Minor ticks are drawn at half of it, and
            // DrawSize adds it to the space the axis claims.
            majorTickLength = 10;
            this.TitleSize = new SizeF(0f, 0f);
            tickLabelSize = new SizeF((float)0.0, (float)0.0);
            autoScaleAxis = false;
            tickMarkLabelFormat = CTICKMARKLABEL_FORMAT;

        }
        #endregion


        #region PROPERTIES

        /// <summary>
        /// Determines if the axis will automatically update the minimum and maximum values for
        /// the Axis when the values exceed the set values.  If the maximum value exceeds the
        /// given maximum set for the Axis, this value will be set to true to automatically extend
        /// the range of the given minimum and maximum.
        /// </summary>
        public bool AutoScale
        {
            get { return autoScaleAxis; }
            // Switching auto-scale recomputes the current range straight away. When auto-scale is
            // on, this reads Parent.Plots, so Parent must already be set.
            set { autoScaleAxis = value; SetMinMax(); }
        }

        public decimal TickLabelScale
        {
            get { return tickMarkLabelScale; }
            set { tickMarkLabelScale = value; }
        }

        public string TickLabelFormat
        {
            get { return tickMarkLabelFormat; }
            set { tickMarkLabelFormat = value; }
        }

        /// <summary>
        /// Determines the color to use when drawing the elements on the Axis.  Should be the
        /// same color as the Parent's ForeColor
        /// </summary>
        public Color ForeColor
        {
            // While no color has been set, the parent's ForeColor is used, so a Parent must be
            // assigned before this is read.
            get { if (useDefaultForeColor) { return parentObj.ForeColor; } else { return foregroundColor; } }
            set { foregroundColor = value; useDefaultForeColor = false; }
        }

        /// <summary>
        /// Specifies the pen used to draw the lines on the Axis
        /// </summary>
        public Pen Pen
        {
            get
            {
                // The pen is created lazily from ForeColor on first use. A color set later does
                // not change a pen that already exists.
                if (defaultPen == null) { defaultPen = new Pen(this.ForeColor, 1.0f); }
                return defaultPen;
            }
            set { defaultPen = value; }
        }

        /// <summary>
        /// Specifies the brush used for drawing the text on the Axis
        /// </summary>
        public Brush Brush
        {
            get
            {
                // This brush is built from foregroundColor and not from ForeColor, so it stays
                // black by default even when the parent uses another color.
                if (defaultBrush == null)
                { defaultBrush = new SolidBrush(foregroundColor); }
                return defaultBrush;
            }
            set
            {
                defaultBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the rectangle that this instance should draw itself in.
        /// </summary>
        public RectangleF DrawRect
        {
            get { return drawRectangle; }
            set { drawRectangle = value; }
        }

        /// <summary>
        /// Gets or sets the value to use for the minimum of the AxisChart. This value
        /// should be set when the Axis should be a fixed/static value and not dynamically
        /// changing the minimum.  If <see cref="AutoScale"/> property is set to 'true',
        /// then this value is automatically changed to display the full data set of the plots
        /// being shown on the Axis
        /// </summary>
        public float Minimum { get { return minValue; } set { minimumProp = value; if (!autoScaleAxis) { minValue = value; } } }

        /// <summary>
        /// Gets or sets the value to use for the maximum of the AxisChart. Detials are the same
        /// as the <see cref="Minimum"/> values
        /// </summary>
        public float Maximum { get { return maximumProp; } set { maximumProp = value; if (!autoScaleAxis) { maxValue = value; } } }

        /// <summary>
        /// Gets or sets the scaled units per Division value (if the value is '10' and the <see cref="UnitsScale"/>
        /// is set to 'm', then this value indicates that each subsequent Division is 10m
        /// </summary>
        public string UnitsScale { get { return unitsScales; } set { unitsScales = value; } }

        /// <summary>
        /// Gets or sets the title of the Axis being shown.  An '&amp;' in the title is replaced by the
        /// units scale (and the units per division when the style is <see cref="TitleStyle.UnitPerDiv"/>)
        /// </summary>
        public string Title { get { return axisTitle; } set { axisTitle = value; DrawTitle = value; } }

        /// <summary>
        /// Gets or sets the style (normal or rotate) to show the Axis Title
        /// </summary>
        public TitleStyle Style { get { return titlesStyle; } set { titlesStyle = value; } }

        /// <summary>
        /// Gets or sets the scaled value to use to draw the UnitsPerDiv/Axis using the <see cref="Style"/>
        /// object property value of <see cref="TitleStyle.UnitPerDiv"/>
        /// </summary>
        public decimal UnitsPerDiv { get { return unitsPerDivision; } set { unitsPerDivision = value; } }

        /// <summary>
        /// Gets or sets the alignment for the text displayed when the Title's style is _not_ set to
        /// <see cref="TitleStyle.UnitPerDiv"/>
        /// </summary>
        public StringAlignment TitleAlignement { get { return titleAlignementText; } set { titleAlignementText = value; } }

        /// <summary>
        /// Gets or sets the value that indicates that his instance of the <see cref="AxisChart"/> object
        /// is drawing the X/Horizontal Axis.
        /// </summary>
        /// <remarks>
        /// This value is set during the constructor based on the values set
        /// there and communicated to the parent object.  This property is mainly used internally
        /// but there are some situations where it would be nice to set it manually.
        /// </remarks>
        public bool IsXaxis { get { return isX_axis; } set { isX_axis = value; } }

        /// <summary>
        /// Gets or sets the number of Major ticks that the AxisChart should draw.  Changing this
        /// value resets the major tick labels to empty strings.</summary>
        public int MajorTicksCount
        {
            get { return nbrMajorTicks; }
            // The label array is rebuilt only when the count changes or the array is missing.
            // Setting the same count keeps the existing labels.
            set { if (value != nbrMajorTicks || eachMajorTickLabels == null) { nbrMajorTicks = value; eachMajorTickLabels = new string[nbrMajorTicks]; for (int i = 0; i < eachMajorTickLabels.Length; i++) { eachMajorTickLabels[i] = string.Empty; } } }
        }

        /// <summary>
        /// Gets or sets a string array that stores the string values to use when plotting the
        /// major ticks on the AxisChart. Setting this value also sets the
        /// value of the <see cref="MajorTicksCount"/> property.
        /// </summary>
        public string[] MajorTickLabels
        {
            // A copy of length nbrMajorTicks is returned. If fewer labels are stored, the tail
            // stays null. If more are stored, CopyTo throws.
            get { string[] returnVal = new string[nbrMajorTicks]; if (eachMajorTickLabels != null) { eachMajorTickLabels.CopyTo(returnVal, 0); } return returnVal; }
            // A non-null array also sets the major tick count to its length. A null value resets
            // the labels to empty strings at the current count.
            set { if (value != null) { eachMajorTickLabels = new string[value.Length]; value.CopyTo(eachMajorTickLabels, 0); nbrMajorTicks = value.Length; } else { eachMajorTickLabels = new string[nbrMajorTicks]; for (int i = 0; i < eachMajorTickLabels.Length; i++) { eachMajorTickLabels[i] = string.Empty; } } }
        }

        /// <summary>
        /// Gets or sets the font that the major tick labels are drawn in.  If the value is <b>NULL</b>, then the
        /// parent object's Font value is used as the default font.
        /// </summary>
        public Font MajorTickFont
        {
            get
            {
                if (defaultMajorTickFont == null) { return Parent.Font; }
                else { return defaultMajorTickFont; }
            }
            set
            {
                defaultMajorTickFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the font that the axis label will be drawn in.  If the value is <b>NULL</b>, then the
        /// parent object's Font value is used as the default font.
        /// </summary>
        public Font TitleFont
        {
            get
            {
                if (defaultTitleFont == null) { return Parent.Font; }
                else { return defaultTitleFont; }
            }
            set
            {
                defaultTitleFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the Brush object to use for drawing the text of the Axis title.  
        /// If this value is <b>NULL</b>, then the Brush value set in <see cref="Brush"/>
        /// is used
        /// </summary>
        public Brush TitleBrush
        {
            // When no title brush is set, the general Brush is stored here on first read. After
            // that, a later change to Brush no longer affects the title.
            get { if (defaultTitleBrush == null) { this.defaultTitleBrush = Brush; } return defaultTitleBrush; }
            set { defaultTitleBrush = value; }
        }
        /// <summary>
        /// Gets the location relative to the Plot that the AxisChart is drawn on
        /// </summary>
        public AxisOrientations AxisOrientation { get; protected set; }
        /// <summary>
        /// Gets the List object that stores the ChartSegment objects that are defined on this AxisChart
        /// </summary>
        public List<ChartSegment> Segments { get { return chartSegments; } }

        /// <summary>
        /// Gets the List object of the Markers that are to be shown along this AxisChart
        /// </summary>
        public List<Marker> Markers
        {
            get
            {
                if (axisMarkers == null) { axisMarkers = new List<Marker>(); }
                
                return axisMarkers;
            }
        }

        /// <summary>
        /// Gets or sets the ChartBase objects that this AxisChart belongs to
        /// </summary>
        public ChartBase Parent
        {
            get { return parentObj; }
            set { parentObj = value; }
        }

        /// <summary>
        /// Gets or sets the OriginPoint.  This object is the starting point with regard to drawing this Axis
        /// </summary>
        public PointF OriginPoint
        {
            get { return originPoint; }
            set { originPoint = value; }
        }


        /// <summary>
        /// The absolute location for the ending point of the axis line draw portion. The starting
        /// point of the axis line draw portion is stored in the <see name="OriginPoint"/> property.
        /// </summary>
        public PointF EndPoint { get; protected set; }

        /// <summary>
        /// Gets the distance between the major ticks as a per each tick basis.  This value is
        /// 0 when there are no major ticks
        /// </summary>
        public SizeF MajorTickGap { get; protected set; }

        /// <summary>
        /// Gets the total length of the Axis (excluding the size of the tick labels).  This value
        /// represents the full axis line length.
        /// </summary>
        public float Length
        {
            get
            {
                // Length is signed. For a left axis, EndPoint lies above OriginPoint, so the value
                // comes out negative.
                if (IsXaxis) { return EndPoint.X - OriginPoint.X; }
                else { return EndPoint.Y - OriginPoint.Y; }
            }
        }
        #endregion
        #region METHODS
        /// <summary>
        /// Sets the minimum and maximum AxisChart values if the auto scale values is set to true for this instance otherwise
        /// resets the default values to the proposed min/max values.  This function scans all plots anssigned to the
        /// parent object of this instance. 
        /// </summary>
        private void SetMinMax()
        {
            if (!autoScaleAxis)
            {
                minValue = minimumProp;
                maxValue = maximumProp;
                return;
            }
            minValue = 0; maxValue = 0;
            if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right)
            {
                for (int i = 0; i < Parent.Plots.Count; i++)
                {
                    DrawPlot DP = Parent.Plots[i];
                    // The first plot seeds the range, so a range that does not include zero is not
                    // widened toward it.
                    if (i == 0)
                    {
                        minValue = DP.Ymin;
                        maxValue = DP.Ymax;
                    }
                    else
                    {
                        minValue = Math.Min(minValue, DP.Ymin);
                        maxValue = Math.Max(maxValue, DP.Ymax);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Parent.Plots.Count; i++)
                {
                    DrawPlot DP = Parent.Plots[i];
                    if (i == 0)
                    {
                        minValue = DP.Xmin;
                        maxValue = DP.Xmax;
                    }
                    else
                    {
                        minValue = Math.Min(minValue, DP.Xmin);
                        maxValue = Math.Max(maxValue, DP.Xmax);
                    }
                }
            }
        }

        /// <summary>
        /// Rounds the given range to tidy labels, stores the widened range as both the current and
        /// the proposed values, and rebuilds DrawTitle. In DrawTitle, '&amp;' becomes the prefix,
        /// preceded by the units per division when the style is UnitPerDiv.
        /// </summary>
        public void SetScale(float minValue, float maxValue)
        {

            this.minValue = minValue; this.maxValue = maxValue;
            // The prefix scale is written straight into tickMarkLabelScale, so TickLabelScale
            // always reflects the last scale that was computed.
            this.TickLabels = GetScale(ref this.minValue, ref this.maxValue, this.nbrMajorTicks, out unitsPerDivision, out unitsScales, out this.tickMarkLabelScale);
            minimumProp = this.minValue;
            maximumProp = this.maxValue;
            if (titlesStyle == TitleStyle.UnitPerDiv)
            {
                DrawTitle = axisTitle.Replace("&", unitsPerDivision.ToString() + " " + unitsScales);
            }
            else
            {
                DrawTitle = axisTitle.Replace("&", unitsScales);
            }
            // The labels are copied into the existing array, so it must hold at least
            // nbrMajorTicks entries, or CopyTo throws.
            TickLabels.CopyTo(eachMajorTickLabels, 0);
          
        }
        /// <summary>
        /// Scales the axis values, measures the space the AxisChart needs and returns the part of
        /// the given rectangle that remains
        /// </summary>
        public virtual RectangleF DrawSize(Graphics grfx, RectangleF drawRect)
        {
            DrawRect = drawRect;

            RectangleF returnVal = drawRect;
            // A top axis copies the bottom axis's units-per-division title and range, so both show
            // the same scale. AutoScale is copied before Minimum and Maximum so that those setters
            // follow the copied mode.
            if (AxisOrientation == AxisOrientations.Top && parentObj.Axes.BottomAxis.Style == TitleStyle.UnitPerDiv)
            {
                Style = TitleStyle.UnitPerDiv;
                Title = parentObj.Axes.BottomAxis.Title;
                UnitsPerDiv = parentObj.Axes.BottomAxis.UnitsPerDiv;
                UnitsScale = parentObj.Axes.BottomAxis.UnitsScale;
                AutoScale = parentObj.Axes.BottomAxis.AutoScale;
                Minimum = parentObj.Axes.BottomAxis.Minimum;
                Maximum = parentObj.Axes.BottomAxis.Maximum;
            }

            // The range is reset from the proposed values or from the plots before scaling, so
            // data added since the last draw is taken into account.
            this.SetMinMax();
            this.TitleSize = this.tickLabelSize = new SizeF(0.0f, 0f);
            if (this.nbrMajorTicks > 0)
            {
                if (this.autoScaleAxis == true)
                {
                    
                    SetScale(this.minValue, this.maxValue);
                    
                }
                else
                {
                    // Without auto-scaling, the stored labels are shown exactly as they were
                    // given.
                    this.TickLabels = new string[this.eachMajorTickLabels.Length]; this.eachMajorTickLabels.CopyTo(TickLabels, 0);

                }

            }
            
            if (this.titlesStyle == TitleStyle.UnitPerDiv)
            {
                // The bottom axis keeps the title set by SetScale, or left as it was. The top axis
                // draws the units-per-division text instead.
                if(this.AxisOrientation  != AxisOrientations.Bottom)
                this.DrawTitle = axisTitle.Replace("&", this.unitsPerDivision + " " + unitsScales);
            }
            else
            {
                
                this.DrawTitle = axisTitle.Replace("&", unitsScales);
            }
            if (!string.IsNullOrEmpty(DrawTitle)) { TitleSize = grfx.MeasureString(DrawTitle,TitleFont); }
            for (int i = 0; i < TickLabels.Length; i++)
            {
                if (!string.IsNullOrEmpty(TickLabels[i]))
                {
                    SizeF dimension = grfx.MeasureString(TickLabels[i], MajorTickFont);
                    this.tickLabelSize.Width = Math.Max(this.tickLabelSize.Width, dimension.Width);
                    this.tickLabelSize.Height = Math.Max(this.tickLabelSize.Height, dimension.Height);
                }
            }
            if (AxisOrientation == AxisOrientations.Top || AxisOrientation == AxisOrientations.Bottom)
            {
                // Top and bottom axes take a band of title height, plus tallest label, plus tick
                // length. That band comes off the top of the rectangle for a top axis and off its
                // bottom for a bottom axis.
                this.drawRectangle.Height = TitleSize.Height + this.tickLabelSize.Height + this.majorTickLength; returnVal.Height -= this.DrawRect.Height;
                if (this.AxisOrientation == AxisOrientations.Top)
                {
                    returnVal.Y = this.DrawRect.Top + this.DrawRect.Height;
                }
                else
                {
                    this.drawRectangle.Y = this.DrawRect.Y + returnVal.Height;
                }
            }
            else if (AxisOrientation == AxisOrientations.Left || AxisOrientation == AxisOrientations.Right)
            {
                float titleWidth = 0;
                // Because titleRotate is set to true in the constructor, this branch is always
                // taken unless it is changed. The reserved width is then the text height of the
                // rotated title.
                if (this.titleRotate || this.titlesStyle == TitleStyle.Rotated)
                {
                    titleWidth = TitleSize.Height;
                }
                else if (this.titlesStyle != TitleStyle.UnitPerDiv)
                { titleWidth = TitleSize.Width; }
                // Side axes take a strip of title allowance, plus widest label, plus tick length,
                // from the left or right edge. DrawRect is reassigned each time, because
                // drawRectangle is a struct field that is changed in place.
                this.drawRectangle.Width = titleWidth + tickLabelSize.Width + majorTickLength; DrawRect = drawRectangle; returnVal.Width -= DrawRect.Width;
                if (AxisOrientation == AxisOrientations.Left)
                {
                    returnVal.X += this.DrawRect.Width;
                }
                else
                {
                    this.drawRectangle.X = this.DrawRect.X + returnVal.Width;
                    DrawRect = drawRectangle;
                }
            }

            return returnVal;
        }
        /// <summary>
        /// Draws the vertical or horizontal axes based on the
        /// <see cref="AxisOrientation"/> property value.  The calling Draw function should call into this
        /// routine when it is ready to draw all the AxisChart objects.
        /// </summary>
        public virtual void Draw(Graphics grfx, RectangleF drawRect)
        {
            DrawRect = drawRect;
            this.formatString = new StringFormat();
            axisLabelSize = (string.IsNullOrEmpty(DrawTitle)) ? new SizeF(0, 0) : grfx.MeasureString(DrawTitle, TitleFont);

            switch (this.AxisOrientation)
            {
                case AxisOrientations.Top:
                    {
                        DrawTopAxis(grfx);
                        break;
                    }
                case AxisOrientations.Left:
                    {
                        DrawLeftAxis(grfx);
                        break;
                    }
                case AxisOrientations.Bottom:
                    {
                        DrawBottomAxis(grfx);
                        break;
                    }
                case AxisOrientations.Right:
                    {
                        DrawRightAxis(grfx);
                        break;
                    }
            }
            return;
        }

        /// <summary>
        /// Draws the left orientation of the Axis routine.
        /// </summary>
        private void DrawLeftAxis(Graphics grfx)
        {
            // A left axis runs from the bottom-right corner up to the top-right corner, so its
            // values rise upward.
            this.OriginPoint = new PointF(this.DrawRect.X + this.DrawRect.Width, this.DrawRect.Y + this.DrawRect.Height);
            this.EndPoint = new PointF(this.OriginPoint.X, this.DrawRect.Y);
            // With exactly one major tick, this division by zero produces an infinite gap.
            if (this.nbrMajorTicks > 0)
            { this.MajorTickGap = new SizeF(majorTickLength,this.DrawRect.Height / (this.nbrMajorTicks - 1)); }
            else { this.MajorTickGap = new SizeF(0, 0); }
            grfx.DrawLine(this.Pen, this.OriginPoint, this.EndPoint);

            // Set the labels/ticks
            if (nbrMajorTicks > 0)
            {
                PointF Curloc = new PointF(this.OriginPoint.X, OriginPoint.Y);
                for (int i = 0; i < this.nbrMajorTicks; i++)
                {
                    grfx.DrawLine(this.Pen, Curloc.X, Curloc.Y, Curloc.X - MajorTickGap.Width, Curloc.Y);
                    // A nbrMinorTicks of 0 makes this step infinite or NaN. The inner loop is then
                    // skipped, so no minor ticks are drawn.
                    PointF offsetPos = new PointF(Curloc.X, Curloc.Y - MajorTickGap.Height / nbrMinorTicks);
                    if (i < nbrMajorTicks - 1)
                    {
                        // Minor ticks are drawn only between majors, never past the last one.
                        // nbrMinorTicks intervals produce nbrMinorTicks - 1 minor ticks.
                        for (int j = 1; j < nbrMinorTicks; j++)
                        {
                            grfx.DrawLine(this.Pen, offsetPos.X, offsetPos.Y, offsetPos.X - (MajorTickGap.Width / 2), offsetPos.Y);
                            offsetPos.Y -= MajorTickGap.Height / nbrMinorTicks;
                        }
                    }
                    Curloc.Y -= MajorTickGap.Height;
                }
                // The label boxes sit just left of the major ticks, one label width wide, and are
                // right-aligned against the ticks.
                Curloc.X -= (MajorTickGap.Width + this.tickLabelSize.Width);
                Curloc.Y = OriginPoint.Y - (this.tickLabelSize.Height / 2);
                formatString.Alignment = StringAlignment.Far;
                formatString.LineAlignment = StringAlignment.Center;
                for (int i = 0; i < this.TickLabels.Length; i++)
                {
                    RectangleF tickRect = new RectangleF(Curloc, this.tickLabelSize);
                    grfx.DrawString(TickLabels[i], this.MajorTickFont, this.Brush, tickRect, formatString);
                    Curloc.Y -= MajorTickGap.Height;
                }
            }

            // Draw axis length
            if (!string.IsNullOrEmpty(DrawTitle))
            {
                if (titlesStyle == TitleStyle.UnitPerDiv)
                {
                    TitleSize = grfx.MeasureString(DrawTitle, TitleFont);
                    // The units-per-division title sits just above the top of the axis and starts
                    // at the axis line.
                    RectangleF Measure = new RectangleF(this.OriginPoint.X, this.DrawRect.Y - TitleSize.Height,
                       TitleSize.Width, TitleSize.Height);
                    formatString.Alignment = StringAlignment.Near;
                    grfx.DrawString(DrawTitle, TitleFont, TitleBrush, Measure, formatString);
                }
                else
                {
                    formatString.Alignment = StringAlignment.Center;
                    float titleWidth;
                    if (titleRotate)
                    {
                        titleWidth = this.axisLabelSize.Height;
                        formatString.LineAlignment = StringAlignment.Far;
                    }
                    else
                    {
                        titleWidth = this.axisLabelSize.Width;
                        formatString.LineAlignment = StringAlignment.Center;
                    }
                    RectangleF rectTitle = new RectangleF(DrawRect.X, this.DrawRect.Y, titleWidth, this.DrawRect.Height);
                    if (titleRotate)
                    {
                        this.DrawLeftRotatedTextLeft(grfx, rectTitle);
                    }
                    else
                    { grfx.DrawString(DrawTitle, this.TitleFont, this.TitleBrush, rectTitle, this.formatString); }

                }
            }
            return;
        }
       
        /// <summary>
        /// Draws the Axis for orientation = <see cref="AxisOrientations.Left"/> with Rotated title text
        /// to the left
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="rectTitle"></param>
        private void DrawLeftRotatedTextLeft(Graphics grfx, RectangleF rectTitle)
        {
            RectangleF rectTxRot = new RectangleF(0, 0, rectTitle.Height, rectTitle.Width);

            // The origin moves to the bottom-left corner and the frame turns -90 degrees, so the
            // title reads from bottom to top. In the turned frame, width and height swap, which is
            // why rectTxRot exchanges them.
            grfx.TranslateTransform(this.DrawRect.X, this.DrawRect.Y + this.DrawRect.Height);
            grfx.RotateTransform(-90.0f);
            grfx.DrawString(DrawTitle, this.TitleFont, this.TitleBrush, rectTxRot, this.formatString);
            // The transform is cleared so that later drawing on grfx is not rotated. Any transform
            // set before this call is cleared too.
            grfx.ResetTransform();
            return;

        }

        /// <summary>
        /// Draws the right orientation of the Axis routine.
        /// </summary>
        private void DrawRightAxis(Graphics grfx)
        {
            // A right axis starts at the top-left corner. Its ticks and labels are still laid out
            // upward from EndPoint at the bottom, so the first label sits at the bottom.
            this.OriginPoint = new PointF(this.DrawRect.X , this.DrawRect.Y);
            this.EndPoint = new PointF(this.OriginPoint.X, this.DrawRect.Y + this.DrawRect.Height);
            if (this.nbrMajorTicks > 0)
            { this.MajorTickGap = new SizeF(this.majorTickLength, this.DrawRect.Height / (this.nbrMajorTicks - 1)); }
            else { this.MajorTickGap = new SizeF(0, 0); }
            grfx.DrawLine(this.Pen, this.OriginPoint, this.EndPoint);

            // Set the labels/ticks
            if (nbrMajorTicks > 0)
            {
                PointF Curloc = new PointF(this.OriginPoint.X, EndPoint.Y);
                for (int i = 0; i < this.nbrMajorTicks; i++)
                {
                    grfx.DrawLine(this.Pen, Curloc.X, Curloc.Y, Curloc.X + MajorTickGap.Width, Curloc.Y);
                    PointF offsetPos = new PointF(Curloc.X, Curloc.Y - MajorTickGap.Height / nbrMinorTicks);
                    if (i < nbrMajorTicks - 1)
                    {
                        for (int j = 1; j < nbrMinorTicks; j++)
                        {
                            grfx.DrawLine(this.Pen, offsetPos.X, offsetPos.Y, offsetPos.X + (MajorTickGap.Width / 2), offsetPos.Y);
                            offsetPos.Y -= MajorTickGap.Height / nbrMinorTicks;
                        }
                    }
                    Curloc.Y -= MajorTickGap.Height;
                }
                // Draw the labels
                Curloc.X += MajorTickGap.Width;
                Curloc.Y = EndPoint.Y - (this.tickLabelSize.Height / 2);
                formatString.Alignment = StringAlignment.Near;
                formatString.LineAlignment = StringAlignment.Center;
                for (int i = 0; i < this.TickLabels.Length; i++)
                {
                    RectangleF tickRect = new RectangleF(Curloc, tickLabelSize);
                    grfx.DrawString(TickLabels[i], this.MajorTickFont, this.Brush, tickRect, formatString);
                    Curloc.Y -= MajorTickGap.Height;
                }
                // OriginPoint is moved past the labels so the title rectangle starts to their
                // right. This changes the OriginPoint that callers see after Draw.
                originPoint.X = Curloc.X + tickLabelSize.Width;
            }
            // Draw axis length
            if (!string.IsNullOrEmpty(DrawTitle))
            {
                if (this.titlesStyle == TitleStyle.UnitPerDiv)
                {
                    TitleSize = grfx.MeasureString(DrawTitle, TitleFont);
                    // This uses the OriginPoint moved past the labels, so the units text ends
                    // there, above the axis top.
                    RectangleF Measure = new RectangleF(this.OriginPoint.X - TitleSize.Width, this.OriginPoint.Y - TitleSize.Height,
                        TitleSize.Width, TitleSize.Height);
                    formatString.Alignment = StringAlignment.Far;
                    grfx.DrawString(DrawTitle, TitleFont, TitleBrush, Measure, formatString);
                }
                else
                {
                    formatString.Alignment = StringAlignment.Center;
                    float titleWidth;
                    if (titleRotate)
                    {
                        titleWidth = this.axisLabelSize.Height;
                        formatString.LineAlignment = StringAlignment.Far;
                    }
                    else
                    {
                        titleWidth = this.axisLabelSize.Width;
                        formatString.LineAlignment = StringAlignment.Center;
                    }
                    RectangleF rectTitle = new RectangleF(OriginPoint.X, this.OriginPoint.Y, titleWidth, this.DrawRect.Height);
                    formatString.Alignment = StringAlignment.Center;
                    if (titleRotate)
                    {
                        DrawRightRotatedTextRight(grfx, rectTitle);
                    }
                    else
                    {
                        grfx.DrawString(DrawTitle, this.TitleFont, this.TitleBrush, rectTitle, this.formatString);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Performs the actual drawing for the vertical axis drawn to the right of teh image.
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="rectTitle"></param>
        private void DrawRightRotatedTextRight(Graphics grfx, RectangleF rectTitle)
        {
            RectangleF rectTxRot = new RectangleF(0, 0, rectTitle.Height, rectTitle.Width);
            // The frame turns +90 degrees around the title rectangle's top-right corner, so the
            // text reads from top to bottom.
            grfx.TranslateTransform(rectTitle.X + rectTitle.Width, rectTitle.Y);
            grfx.RotateTransform(90.0f);
            grfx.DrawString(DrawTitle, this.TitleFont, this.TitleBrush, rectTxRot, this.formatString);
            grfx.ResetTransform();
            return;
        }
        /// <summary>
        /// Draws the horizontal axis orientated at the bottom of the chart/drawn area
        /// </summary>
        /// <param name="grfx"></param>
        private void DrawBottomAxis(Graphics grfx)
        {
            // A bottom axis lies along the top edge of its own band, which DrawSize placed under
            // the plot area.
            this.OriginPoint = new PointF(this.DrawRect.X , this.DrawRect.Y + 0);
            this.EndPoint = new PointF(this.DrawRect.X + this.DrawRect.Width, this.OriginPoint.Y);
            if (this.nbrMajorTicks > 0)
            { this.MajorTickGap = new SizeF(this.DrawRect.Width / (this.nbrMajorTicks - 1), majorTickLength); }
            else { this.MajorTickGap = new SizeF(0, 0); }
            grfx.DrawLine(this.Pen, this.OriginPoint, this.EndPoint);

            // Set the labels/ticks
            if (nbrMajorTicks > 0)
            {
                PointF Curloc = new PointF(OriginPoint.X, OriginPoint.Y);
                for (int i = 0; i < this.nbrMajorTicks; i++)
                {
                    grfx.DrawLine(this.Pen, Curloc.X, Curloc.Y, Curloc.X, Curloc.Y + MajorTickGap.Height);
                    PointF offsetPos = new PointF(Curloc.X + (MajorTickGap.Width / nbrMinorTicks), Curloc.Y);
                    if (i < nbrMajorTicks - 1)
                    {
                        for (int j = 1; j < nbrMinorTicks; j++)
                        {
                            grfx.DrawLine(this.Pen, offsetPos.X, offsetPos.Y, offsetPos.X, offsetPos.Y + (MajorTickGap.Height / 2));
                            offsetPos.X += MajorTickGap.Width / nbrMinorTicks;
                        }
                    }
                    Curloc.X += MajorTickGap.Width;
                }
                // Draw the labels
                Curloc.X = OriginPoint.X - (tickLabelSize.Width / 2);
                Curloc.Y = OriginPoint.Y + MajorTickGap.Height;
                formatString.Alignment = StringAlignment.Center;
                foreach (string value in TickLabels)
                {
                    RectangleF tickRect = new RectangleF(Curloc, tickLabelSize);
                    grfx.DrawString(value, this.MajorTickFont, this.Brush, tickRect, formatString);
                    Curloc.X += MajorTickGap.Width;
                }
                // OriginPoint is moved below the labels so the title is drawn underneath them.
                originPoint.Y = Curloc.Y + tickLabelSize.Height;
            }
            // Draw axis length
            if (titlesStyle != TitleStyle.UnitPerDiv && !string.IsNullOrEmpty(DrawTitle))
            {
                RectangleF rectTitle = new RectangleF(this.DrawRect.X, this.OriginPoint.Y, this.DrawRect.Width, axisLabelSize.Height);
                this.formatString.Alignment = this.formatString.LineAlignment = this.titleAlignementText;
                grfx.DrawString(DrawTitle, this.TitleFont, this.TitleBrush, rectTitle, this.formatString);
            }
            return;
        }
        /// <summary>
        /// Drawns the horizontal axis located at the top of the chart
        /// </summary>
        /// <param name="grfx"></param>
        private void DrawTopAxis(Graphics grfx)
        {
            OriginPoint = new PointF(this.DrawRect.X, this.DrawRect.Y + this.DrawRect.Height);
            // The extra unit makes the line reach the pixel of the last tick at the right edge.
            this.EndPoint = new PointF(this.DrawRect.X + this.DrawRect.Width + 1, OriginPoint.Y);
            if (this.nbrMajorTicks > 0)
            { this.MajorTickGap = new SizeF(this.DrawRect.Width / (this.nbrMajorTicks - 1), majorTickLength); }
            else { this.MajorTickGap = new SizeF(0, 0); }
            grfx.DrawLine(this.Pen, OriginPoint, EndPoint);

            // Set the labels/ticks
            if (nbrMajorTicks > 0)
            {
                PointF Curloc = new PointF(OriginPoint.X, OriginPoint.Y);
                for (int i = 0; i < this.nbrMajorTicks; i++)
                {

                    grfx.DrawLine(this.Pen, Curloc.X, Curloc.Y, Curloc.X, Curloc.Y - MajorTickGap.Height);
                    PointF offsetPos = new PointF(Curloc.X + (MajorTickGap.Width / nbrMinorTicks), Curloc.Y);
                    if (i < nbrMajorTicks - 1)
                    {
                        for (int j = 1; j < nbrMinorTicks; j++)
                        {
                            grfx.DrawLine(this.Pen, offsetPos.X, offsetPos.Y, offsetPos.X, offsetPos.Y - (MajorTickGap.Height / 2));
                            offsetPos.X += MajorTickGap.Width / nbrMinorTicks;
                        }
                    }
                    Curloc.X += MajorTickGap.Width;
                }
                // Draw the labels
                Curloc.X = OriginPoint.X - (this.tickLabelSize.Width / 2);
                Curloc.Y = OriginPoint.Y - (MajorTickGap.Height + this.tickLabelSize.Height);
                formatString.Alignment = StringAlignment.Center;
                for (int i = 0; i < this.TickLabels.Length; i++)
                {
                    RectangleF tickRect = new RectangleF(Curloc, this.tickLabelSize);
                    grfx.DrawString(TickLabels[i], this.MajorTickFont, this.Brush, tickRect, formatString);
                    Curloc.X += MajorTickGap.Width;
                }
                // This moves OriginPoint up by one more label height, above the labels. The title
                // is then placed relative to that point.
                originPoint.Y = Curloc.Y - tickLabelSize.Height;
            }
            if (!string.IsNullOrEmpty(DrawTitle))
            {

                RectangleF rectTitle = new RectangleF(DrawRect.X, DrawRect.Y, DrawRect.Width, axisLabelSize.Height);
                if (this.titlesStyle == TitleStyle.UnitPerDiv)
                {
                    rectTitle.Y = OriginPoint.Y - TitleSize.Height;
                    rectTitle.Height = TitleSize.Height;
                    // This permanently changes the stored title alignment of this axis to Far, not
                    // just for this draw.
                    titleAlignementText = StringAlignment.Far;
                }
                this.formatString.Alignment = this.formatString.LineAlignment = this.titleAlignementText;
                grfx.DrawString(this.DrawTitle, this.TitleFont, this.TitleBrush, rectTitle, this.formatString);
            }
            return;
        }

        #endregion

    }


}
