/*
 * Names four sides, Top, Left, Bottom and Right, with values zero to three.
 */
using Renrerio.ClassLibrary.SLReportLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLReportLib
{
    internal enum AxisIndex { Top, Left, Bottom, Right}
}
