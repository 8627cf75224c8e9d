/*
 * Lists cursor marker shapes; None is zero, the default value.
 */
namespace Renrerio.ClassLibrary.DrawingChart;


public enum CursorMarkerStyle :int 
{
	None=0,
	Vbar = 1,
	Hbar,
	CrossHair,
	Xmark,
	Vline,
	Hline,
	CrossLine
}
