/*
 * Byte-valued history spans: the last 10 days, the last 30 days, or all.
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum HistoryPeriod : byte
    {
        Last10Days = 0x01,
        Last30Days = 0x02,
        All = 0x20,
    }
}
