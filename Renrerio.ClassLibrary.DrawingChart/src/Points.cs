/*
 * Names reference points of a plot, its four sides, minimum and maximum, numbered from 1.
 */
namespace Renrerio.ClassLibrary.DrawingChart;

public enum Points :int {PtLeft = 1, PtRight, PtTop, PtBottom, PtMin, PtMax};
