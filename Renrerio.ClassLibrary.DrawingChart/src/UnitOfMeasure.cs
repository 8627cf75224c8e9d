/*
 * Two units for sizes: inches, which is zero and the default, or percentage.
 */
namespace Renrerio.ClassLibrary.DrawingChart;

public enum UnitOfMeasure :int {Inches = 0, Percentage};
