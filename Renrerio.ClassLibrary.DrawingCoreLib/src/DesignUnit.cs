namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    /// <summary>
    /// How a design value is read (see DrawItem.GetXGrid/GetYGrid): Inch is measured from the
    /// container origin, InchesCurrent from the container's grid cursor, InchesOffset is a plain
    /// size in inches, and Percentage is a percentage of the container. Inch is zero, the default.
    /// </summary>
    public enum DesignUnit { Inch = 0, InchesCurrent, InchesOffset, Percentage }

    /// <summary>Horizontal alignment of an item's content.</summary>
    public enum Halign { Left = 0, Center, Right }

    /// <summary>Vertical alignment of an item's content.</summary>
    public enum Valign { Top = 0, Center, Bottom }
}
