namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Describe options to apply to normal limits.
    /// </summary>
    public enum NormalLimitsOption
    {
        /// <summary>
        /// Values are spaced and out of order (UseMonographsAgeOnly is 15), so compare by name,
        /// never by rank.
        /// </summary>
        Null = 0,
        UseStandardized = 5,
        UseMonographs = 10,
        UseCustom = 20,
        UseNone = 30,            //no normal limits used
        UseMonographsAgeOnly = 15,
        // Read by 003 PageStudyInfo; no file value sets them.
        LowerLimitOfNormal = 40,
        FixedThresholdForCompletedStudiesOnly = 50,
        CompletedStudiesNegativeAndPositive = 60
    }
}
