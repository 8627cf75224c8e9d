namespace Renrerio.ClassLibrary.DrawingChart.Interfaces;

using System.Drawing;
	
/// <summary>
/// Interface used by all objects that are meant to be drawn on a Graphics object
/// </summary>
public interface IDrawable
{
	/// <summary>
	/// Implementers draw onto the Graphics supplied by the caller.
	/// </summary>
	void Draw(Graphics grfx);
}
