using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Linq;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    #region FontDrawStyle
    /// <summary>
    /// Use to define forground color, font type information (Arial, Courier, Times New Roman)
    /// Fonts style (bold, italic, underline) and size. You may define styles here, then fetch style
    /// references in OnRender Paint event.  Note that these styled objects are shared, and
    /// you should not Dispose it after usage.
    /// </summary>
    public class FontDrawStyle : System.ICloneable
    {
        #region Variables
        private const string CARIALFONT = "arial";
        private const string CTIMESNEWROMANFONT = "times new roman";
        private string styleName;               // Name - identify group of font
        private Font font;                      // Construction window Font handle
        private Brush fontBrush;                // Color information (must work as back, fore ground if want italics
        private Color fontColor;                // Font color and italics aid.
        private string fontFace;                // font family, e.g. Arial, Courier, Times
        private float fontSize;                 // Font Size - Font typeface size, e.g. 12.
        private FontStyle fontStyle;            // Regular, Italic, Bold, Bold+Italic, Underline
        private int styleNbr = 0;               // internal unique nbr of style name if no user style names, e.g. for (i = 1..)
        #endregion Variables
        #region FontDrawStyle Constructor

        /// <summary>
        /// Initializes a default font style: installed Arial (or Times New Roman) face,
        /// size 8, regular, window text color.
        /// </summary>
        public FontDrawStyle()
        {
            // styleNbr is an instance field starting at 0, so every default-built style is named
            // fontStyle1.
            styleName = "fontStyle" + (++styleNbr).ToString();

            InstalledFontCollection fonts = new InstalledFontCollection();
            FontFamily[] fontFamilies = fonts.Families;
            // The first match, Arial or Times New Roman, in enumeration order wins. If neither is
            // installed, fontFace stays null.
            for (int i = 0; i < fontFamilies.Length; i++)
            {
                FontFamily fontFamily = fontFamilies[i];
                if (fontFamily.Name.ToLower() == CARIALFONT)
                {
                    this.fontFace = fontFamily.Name;
                    break;
                }
                if (fontFamily.Name.ToLower() == CTIMESNEWROMANFONT)
                {
                    this.fontFace = fontFamily.Name;
                    break;
                }
            }
            fontSize = 8.0f;
            fontStyle = FontStyle.Regular;
            fontColor = SystemColors.WindowText;
            fontBrush = null;
            font = null;
        }

        /// <summary>
        /// Construct based on private, public property members.  "Create a new FontDrawStyle(...) for each defined new style
        /// so there are not any old pointers to be cleaned up.  The New object will create all the font objects when needed.
        /// </summary>
        /// <param name="styleName">storage key, description, type of drawing font, e.g. "Copy Balloon", "Dashed"</param>
        /// <param name="fontFace">Name of font family, e.g. Arial, Courier, Times, etc.</param>
        /// <param name="fontSize">Font size texel width/ height, 10</param>
        /// <param name="fontStyle">Regular, Italic, Bold, Bold Italic, Underline.</param>
        /// <param name="fontColor">Normally set one (only) Black for all text. Others for emphasis.</param>
        public FontDrawStyle(String styleName,
            string fontFace, float fontSize, FontStyle fontStyle, Color fontColor)
        {
            this.styleName = styleName;
            this.fontFace = fontFace;
            this.fontSize = fontSize;
            this.fontStyle = fontStyle;
            this.fontColor = fontColor;
            this.fontBrush = null;
            this.font = null;
        }

        #endregion FontDrawStyle Constructor
        #region FontDrawStyle Properties
        //////////////////////////////////////////////
        // Public methods - Get Construction resources
        //////////////////////////////////////////////

        /// <summary>
        /// Font handle.
        /// Use to draw item with given font information.
        /// You do not need to dispose of this object after use.
        /// Handles are allocated "lazy" when you get them, not in the constructor.
        /// </summary>
        public Font Font
        {
            get
            {
                if (font == null)
                {
                    // The font is built once and kept. Changing the fields afterwards doesn't
                    // affect an existing handle.
                    font = new Font(this.fontFace, this.fontSize, this.fontStyle);
                }
                return font;
            }
        }

        /// <summary>
        /// SolidBrush Font handle which contains Color information.
        /// Use to draw item with given color.
        /// You do not need to dispose of this object after use.
        /// Handles are allocated "lazy" when you get them, not in the constructor.
        /// </summary>
        public Brush FontBrush
        {
            get
            {
                if (this.fontBrush == null)
                {
                    this.fontBrush = new SolidBrush(this.fontColor);
                }
                return fontBrush;
            }
        }

        #endregion FontDrawStyle Properties
        #region ICloneable Members

        /// <summary>
        /// Copies (deep copy) this object to a new instance (inherited from ICloneable interface)
        /// The new instance created should contain the same data as the original instance.  All other
        /// set/Get properties should be performed to make changes to the object.
        /// </summary>
        /// <returns>New object instance created from the orignal.</returns>
        public object Clone()
        {
            // The default constructor scans the installed fonts again here, but every field it
            // sets is overwritten below.
            FontDrawStyle cloned = new FontDrawStyle();
            if (this.font != null)
                cloned.font = (Font)this.font.Clone();
            if (this.fontBrush != null)
                cloned.fontBrush = (Brush)this.fontBrush.Clone();
            cloned.fontColor = this.fontColor;
            // A null fontFace or styleName is copied as null, for example a default style built
            // on a machine without Arial or Times New Roman.
            cloned.fontFace = this.fontFace == null ? null : (string)this.fontFace.Clone();
            cloned.fontSize = this.fontSize;
            cloned.fontStyle = this.fontStyle;
            cloned.styleName = this.styleName == null ? null : (string)this.styleName.Clone();
            return cloned;
        }

        #endregion
    }
    #endregion FontDrawStyle
}
