namespace Renrerio.DataContracts
{
    /// <summary>
    /// Remember, there is a helpful reason these are stored as bytes in eStudy, because it had a rather
    /// mutually-exclusive semantics at use-sites, so we don't need to re-interpret this as a bitmask
    /// </summary>
    public enum DPNInterpretation : byte  
    {
        // Mutually exclusive
        Null = 0x00,
        /// <summary>
        /// Exactly one grade applies at a time. Values are compared for equality, never combined as
        /// bits.
        /// </summary>
        Normal = 0x01,
        MildDPN = 0x02,
        ModerateDPN = 0x03,
        SevereDPN = 0x04,
        Other = 0x05,
    }
}
