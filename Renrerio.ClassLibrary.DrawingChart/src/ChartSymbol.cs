namespace Renrerio.ClassLibrary.DrawingChart;


/// <summary>
/// Enumeration for the differents type of symbols that are able to be
/// drawn by the control.
/// </summary>
public enum ChartSymbol
{
	SunWithRays=1,
	Star,
	GreekCross,
	CheckMark,
	Diamond,
	LeftPoint,
	RightPoint,
	VerticalBar,
	FourPointStar,
	/// <summary>
	/// Triangles and circle start at 100, apart from the first group.
	/// </summary>
	UpTraiangle = 100,
	DownTriangle,
	LeftTriangle,
	RightTriangle,
	Circle
}
