using System;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Indicate status report. Binary mask
    /// Item status can be determined by simple check.
    /// </summary>
    [Flags]
    public enum ItemStates : byte
    {
        Null = 0x00,
        WaitReport = 0x01,
        WaitQcReview = 0x02,
        ReportDownloaded = 0x04,
        ReportFiled = 0x08,
    }
}
