/*
 * Single-line text editor control that keeps a string and an insertion index and draws the text
 * from the origin with the typographic format. A mouse click moves the index to the nearest
 * character boundary, and arrow, Home, End and Delete keys move or delete around it. Typed
 * characters edit the string and redraw it at once. PositionCaret places the caret by measuring
 * the text before the index.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
	public class TextPad : UserControl {
		protected Caret caret;
		protected int insertAt;
		protected string strText = string.Empty;

		public TextPad() {

			this.caret = new Caret( this );
			this.caret.Size = new Size( 2, this.Font.Height );
			this.caret.Position = new Point( 0, 0 );

			this.Cursor = Cursors.IBeam;

			}

		protected override void OnGotFocus( EventArgs ea ) {
			base.OnGotFocus( ea );
			}

		protected override void OnLostFocus( EventArgs ea ) {
			base.OnLostFocus( ea );
			}

		protected override void OnMouseDown( MouseEventArgs mea ) {
			base.OnMouseDown( mea );

			if(this.strText.Length == 0)
				return;

			// DETERMINE INSERTAT FROM MOUSE CLICK.

			using(Graphics grfx = this.CreateGraphics()) {
				float fSumWidth = 0;

				int i;

				// Each prefix is measured until the click is closer to the previous boundary than
				// to the next. Example: prefix widths 8 and 16 and a click at X 10 stop at i=1,
				// since 2 < 6. A click past the end gives the full length.
				for(i = 0; i < this.strText.Length; i++) {
					SizeF size =
						grfx.MeasureString( this.strText.Substring( 0, i + 1 ),
							this.Font, Point.Empty,
							StringFormat.GenericTypographic );

					if(System.Math.Abs( mea.X - fSumWidth ) <
						System.Math.Abs( mea.X - size.Width ))

						break;

					fSumWidth = size.Width;
					}

				// SET INSERT POINT AND POSITION THE CARET.

				this.insertAt = i;
				}

			this.PositionCaret();
			}

		protected override void OnKeyPress( KeyPressEventArgs kpea ) {
			base.OnKeyPress( kpea );

			// The caret is hidden while the text is erased and redrawn.
			this.caret.Hide();

			// UPDATE THE STRING.

			using(Graphics grfx = this.CreateGraphics()) {
				// ERASE PREVIOUS TEXT.

				grfx.FillRectangle( new SolidBrush( this.BackColor ),
					new RectangleF( Point.Empty,
						grfx.MeasureString( this.strText, this.Font,
							Point.Empty,
							StringFormat.GenericTypographic ) ) );

				// The old text's measured area was erased above. The string is now edited at
				// insertAt and then drawn again in full.
				switch(kpea.KeyChar) {
					case '\b': // BACKSPACE.
						if(this.insertAt > 0) {
							this.strText = this.strText.Substring( 0, this.insertAt - 1 ) +
								this.strText.Substring( this.insertAt );

							this.insertAt--;
							}
						break;

					// Line breaks are ignored, which keeps the text on one line.
					case '\n': // LINE-FEED.
						break;

					case '\r': // CARRIAGE RETURN.
						break;

					default: // CHARACTER ENTERED.
						if(this.insertAt == this.strText.Length) {
							this.strText += ( kpea.KeyChar.ToString() );
							}
						else {
							this.strText = this.strText.Substring( 0, this.insertAt ) +
								kpea.KeyChar + this.strText.Substring( this.insertAt );
							}

						this.insertAt++;
						break;
					}

				grfx.TextRenderingHint = TextRenderingHint.AntiAlias;

				grfx.DrawString( this.strText, this.Font,
					new SolidBrush( this.ForeColor ),
					0, 0, StringFormat.GenericTypographic );
				}

			// MOVE CARET AND RESET IT.

			this.PositionCaret();
			this.caret.Show();
			}

		protected override void OnKeyDown( KeyEventArgs kea ) {
			base.OnKeyDown( kea );

			switch(kea.KeyData) {
				case Keys.Left:
					if(this.insertAt > 0)
						this.insertAt--;

					break;

				case Keys.Right:
					if(this.insertAt < this.strText.Length)
						this.insertAt++;
					break;

				case Keys.Home:
					this.insertAt = 0;
					break;

				case Keys.End:
					this.insertAt = this.strText.Length;
					break;

				// Moves past the next character and reuses the backspace path, which removes the
				// character that was after the caret.
				case Keys.Delete:
					if(this.insertAt < this.strText.Length) {
						this.insertAt++;
						this.OnKeyPress( new KeyPressEventArgs( '\b' ) );
						}
					break;

				// Up and all unhandled keys return without moving the caret.
				case Keys.Up:
					return;

				default:
					return;
				}

			this.PositionCaret();
			}

		/// <summary>
		/// Trailing spaces are measured, so the caret moves past spaces typed at the end.
		/// </summary>
		protected void PositionCaret() {
			using(Graphics grfx = this.CreateGraphics()) {
				string str = this.strText.Substring( 0, this.insertAt );
				StringFormat strFormat = StringFormat.GenericTypographic;
				strFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				SizeF size = grfx.MeasureString( str, this.Font,
					Point.Empty,
					strFormat );

				this.caret.Position = new Point( (int)size.Width, 0 );
				}
			}

		protected override void OnPaint( PaintEventArgs pea ) {
			base.OnPaint( pea );

			Graphics grfx = pea.Graphics;

			grfx.TextRenderingHint = TextRenderingHint.AntiAlias;

			grfx.DrawString( this.strText, this.Font,
				new SolidBrush( this.ForeColor ),
				0, 0, StringFormat.GenericTypographic );
			}
		}
	}
