/*
 * Holds which sides of a rectangle get a border line, with the line color, width, dash style and
 * an optional fill, and draws them on a Graphics surface. Containers and items call Draw with
 * their own drawing rectangle and pen. The border either borrows that pen or makes its own. When
 * all four sides are on, it fills the background and draws one rectangle; otherwise it draws each
 * enabled side as a separate line.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	public class BorderObject
	{
		private const string CLIBRARYNAME = "drawingcorelib.dll";
		private object parent;
		private RectangleF drawRect;
		private bool top;
		private bool bottom;
		private bool left;
		private bool right;
		private float thickness;
		/// <summary>
		/// Stored as object so that null can mean no color is set. In that case Draw falls back to
		/// the parent's pen color or SystemColors.Control, and the Color property reports
		/// Color.Empty.
		/// </summary>
		private object color;
		private  DashStyle style;
		private Color background;

		public BorderObject(bool left, bool top, bool right, bool bottom)
		{
			this.drawRect = new RectangleF(0,0,0,0);
            this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.color = null;
			this.thickness = 1f;
			this.style = DashStyle.Solid;
			this.parent = null;
			this.background=Color.Transparent;
		}

		public BorderObject(float thickness, Color color, DashStyle style)
		{
            this.top = this.left = this.bottom = this.right = true;
			this.thickness = thickness;
			this.color = color;
			this.style = style;
			this.parent = null;
			this.background=Color.Transparent;
		}
		public BorderObject():this(true, true, true, true)
		{
		}

		//Code for storing border information below here

		public bool Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top = value;
			}
		}

		public bool Bottom
		{
			get
			{
				return this.bottom;
			}
			set
			{
				this.bottom = value;
			}
		}

		public bool Left
		{
			get
			{
				return this.left;
			}
			set
			{
				this.left = value;
			}
		}
		public bool Right
		{
			get
			{
				return this.right;
			}
			set
			{
				this.right = value;
			}
		}

		public Color Color
		{
			get
			{
				if(this.color == null)
				{
					return Color.Empty;
				}
				return (Color)this.color;
			}
			set
			{
				this.color = value;
			}
		}

		public Color Background
		{
		    get 
			{
			  return this.background;
			}
            set 
			{
			  this.background = value;
			}
		}

		internal object Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}

		internal void Draw(Graphics grfx, RectangleF rect, Pen pen)
		{
			// A thickness under 1, or no enabled side, draws nothing.
			if(this.thickness >= 1)
			{
				if(this.left || this.top || this.right || this.bottom)
				{
					bool fPenDispose = false;

					// Shrinks the rectangle by thickness minus one in width and height: with
					// thickness 3, a 100 by 40 rect becomes 98 by 38. rect is a struct copy, so
					// the caller's rectangle is unchanged.
					rect.Width = rect.Width - (this.thickness - 1);
					rect.Height = rect.Height - (this.thickness - 1);

					Pen penDraw = pen;

					// A new pen is needed when no pen is given, a color is set, or the line is
					// wider than 1. Otherwise the caller's pen is borrowed as it is.
					if(pen == null || this.color != null || this.thickness > 1 )
					{
						fPenDispose = true;
						if(this.color == null)
						{
							// Only a parent whose type lives in the module named by CLIBRARYNAME
							// is cast to DrawItem so its pen color can be reused.
							if(this.parent != null && this.parent.GetType().Module.Name == BorderObject.CLIBRARYNAME)
							{
								penDraw = new Pen(((DrawItem)this.parent).Pen.Color, this.thickness);
							}
							else
							{
								penDraw = new Pen(SystemColors.Control, this.thickness);
							}
						}
						else
						{
							penDraw = new Pen((Color)this.color, this.thickness);
						}
					}

					//Save old pen dash style and set it to the defined border style.
					DashStyle oldStyle = penDraw.DashStyle;
					penDraw.DashStyle = this.style;

					// The background is filled only when all four sides are on, and it is skipped
					// while it stays Color.Transparent.
					if(this.top && this.right && this.bottom && this.left)
					{
                        if (this.background != Color.Transparent) 
						{
                          using (Brush backgroundBrush = new SolidBrush(this.background))
						  {
							grfx.FillRectangle(backgroundBrush, rect);
						  }
						}

						grfx.DrawRectangle(penDraw, rect.X, rect.Top, rect.Width, rect.Height);
					}
					else
					{
						if(this.left)
						{
							grfx.DrawLine(penDraw, rect.Location, new PointF(rect.X, rect.Y + rect.Height));
						}
						if(this.top)
						{
							grfx.DrawLine(penDraw, rect.Location, new PointF(rect.X + rect.Width, rect.Y));
						}
						if(this.right)
						{
							grfx.DrawLine(penDraw, new PointF(rect.X + rect.Width, rect.Y),
								new PointF(rect.X + rect.Width, rect.Y + rect.Height));
						}
						if(this.bottom)
						{
							grfx.DrawLine(penDraw, new PointF(rect.X, rect.Y + rect.Height),
								new PointF(rect.X + rect.Width, rect.Y + rect.Height));
						}
					}
                    // A pen created here is disposed. A borrowed pen is kept and gets its dash
                    // style back, so the caller sees it unchanged.
                    if(fPenDispose)
					{
						penDraw.Dispose();
					}
					else
					{
						penDraw.DashStyle = oldStyle;
					}
				}
			}
		}
	}
}
