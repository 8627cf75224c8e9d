using System;

/// <summary>
/// "Parameters of Interest" for Motor
/// 
/// It is not necessary to migrate eStudy's features that can be broken into complementary PVT components.
/// In this case eStudy has support for "New" and "Old" parameters of interest. We don't have that
/// requirement, we can simply treat these as simple bitmasks
/// </summary>
namespace Renrerio.DataContracts
{
    /// <summary>
    /// Bits 0-6 each mark one motor parameter, so a mask such as 3 selects latency and amplitude.
    /// </summary>
    [Flags]
    [Serializable]
    public enum AdvMotorParamOptions //Old: MotorParam
    {
        None = 0,
        MotorLatency  = 1,  //Old: POI_MotorLatency
        CmapAmplitude = 2,  //Old: POI_CmapAmplitude
        CmapDuration  = 4,  //Old: POI_CmapDuration
        CmapArea      = 8,  //Old: POI_CmapArea
        CmapAmpRatio  = 16, //Old: POI_CmapAmpRatio
        OnsetCV       = 32, //Old: POI_OnsetCV
        MUD           = 64, //Old: POI_MUD
        /// <summary>
        /// Bit 30 stays clear of the parameter bits.
        /// </summary>
        Null = 1 << 30, 
    }
}
