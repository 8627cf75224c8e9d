using System;

/// <summary>
/// "Parameters of Interest" for Late Responses
/// 
/// It is not necessary to migrate eStudy's features that can be broken into complementary PVT components.
/// In this case eStudy has support for "New" and "Old" parameters of interest. We don't have that
/// requirement, we can simply treat these as simple bitmasks
/// </summary>
namespace Renrerio.DataContracts
{
    /// <summary>
    /// Each member is one bit, so a selection is an OR of members. Bits 0-8 pick parameters and
    /// bits 24-27 pick display options; the gap leaves room without moving existing values.
    /// </summary>
    [Flags]
    [Serializable]
    public enum AdvFwaveParamOptions //Old: FWaveParam
    {
        None = 0,
        FwLatency = 1, //Old: dsvLatency
        Persistence = 2, //Old: dsvPersist
        Chronodisp = 4, //Old: dsvChrono
        MaxLatency = 8, //Old: dsvMaxLatency
        MinLatency = 16, //Old: dsvMinLatency
        Duration = 32, //Old: dsvDuration
        Amplitude = 64, //Old: dsvAmp
        FwMwRatio = 128, //Old: dsvFwMw
        AwFeature = 256, //Old: dsvAwFeature
        ShowFwMean = 1 << 24, //Old: dsvShowFwaveMeanLatency
        ShowFwMin = 1 << 25, //Old: dsvShowFwaveMinLatency
        ShowFwMax = 1 << 26, //Old: dsvShowFwaveMaxLatency
        ShowTraceLatency = 1 << 27, //Old: dsvShowRasterLatency
        /// <summary>
        /// Bit 30 sits apart from every other member, so it never overlaps a real selection.
        /// </summary>
        Null = 1 << 30, //This will probably be a temporary placeholder
    }
}
