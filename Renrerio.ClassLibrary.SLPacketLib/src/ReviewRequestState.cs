namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// Values are separate bits, but the states are used one at a time.
    /// </summary>
    public enum ReviewRequestState : byte
    {
        NA = 0,
        Submitting = 1, // No longer used
        Pending = 2,
        Complete = 4, // Review is complete
        Cancelled = 8 // Request cancelled
    }
}
