using System.Drawing;
using System.Windows.Forms;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
	/// <summary>
	/// The insertion mark of a control: a bar of Size at Position, painted over the control's own
	/// painting while the control has the focus and the caret is not hidden.
	/// </summary>
	public class Caret {
		private readonly Control control;
		private Point position;
		private Size size;
		private bool hidden;

		public Caret( Control control ) {
			this.control = control;
			control.Paint += ( sender, pea ) => {
				if(!this.hidden && control.Focused)
					pea.Graphics.FillRectangle( SystemBrushes.WindowText, new Rectangle( this.position, this.size ) );
				};
			control.GotFocus += ( sender, ea ) => this.Invalidate();
			control.LostFocus += ( sender, ea ) => this.Invalidate();
			}

		public Size Size {
			get { return this.size; }
			set { this.Invalidate(); this.size = value; this.Invalidate(); }
			}

		public Point Position {
			get { return this.position; }
			set { this.Invalidate(); this.position = value; this.Invalidate(); }
			}

		public void Show() {
			this.hidden = false;
			this.Invalidate();
			}

		public void Hide() {
			this.hidden = true;
			this.Invalidate();
			}

		private void Invalidate() {
			this.control.Invalidate( new Rectangle( this.position, this.size ) );
			}
		}
	}
