/*
 * Names the four sides of the plot area where an axis can sit.
 */
namespace Renrerio.ClassLibrary.DrawingChart;

using System.Drawing.Drawing2D;

	/// <summary>
	/// Values start at 1, so a default zero matches no named side.
	/// </summary>
	public enum AxisOrientations :int {Left = 1, Right, Top, Bottom};
