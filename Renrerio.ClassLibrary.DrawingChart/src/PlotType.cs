namespace Renrerio.ClassLibrary.DrawingChart;

/// <summary>
/// The values have gaps, so they are not a contiguous range.
/// </summary>
public enum PlotType :byte {SolidLine, VerticalStick, HorizontalStick, Area=10, VerticalBar=40, HorizontalBar=45};


/// <summary>
/// Types of points defined for this graph control.
/// </summary>
public enum PointStyle :int {Default=0, Xmark, TransparentCircle, OpaqueCircle, TransparentSquare, OpaqueSquare};
