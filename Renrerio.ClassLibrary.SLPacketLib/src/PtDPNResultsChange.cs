/*
 * Change in results since before: Null is zero, then Same, Improved and Worse.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum PtDPNResultsChange
    {
        Null = 0,
        Same = 1,
        Improved = 2,
        Worse = 3
    }
}
