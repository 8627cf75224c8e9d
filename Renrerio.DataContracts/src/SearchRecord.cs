namespace Renrerio.DataContracts
{
    /// <summary>
    /// Values of a study search record. The nerve is no longer stored in the study packets; the
    /// device tests the sural nerve.
    /// </summary>
    public static class SearchRecord
    {
        public const byte DEFAULT_NERVE = (byte)Nerve.Sural;
    }
}
