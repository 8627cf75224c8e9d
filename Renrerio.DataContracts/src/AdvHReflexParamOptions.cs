using System;

/// <summary>
/// "Parameters of Interest" for H Reflex
/// 
/// It is assumed that we'll be able to migrate eStudy's "HRex Type" which was using the
/// Parameters of Interest bitwise arithmetic, to something new today e.g., ReportType can have
/// members of 'SuzukiOldStyle'. So our representation fidelity is a lossy transformation
/// 
/// It is not necessary to migrate eStudy's  "Trending" features into new Restful API 2.0 because the data
/// is now clearly distinguished can can be obtained much more easily in 2.0 e.g., using a view
/// rather than a 'trending' feature.
/// </summary>
namespace Renrerio.DataContracts
{
    /// <summary>
    /// Values are stored bit positions, so renumbering a member changes the meaning of saved masks.
    /// </summary>
    [Flags]
    [Serializable]
    public enum AdvHReflexParamOptions //Old: HReflexParam
    {
        None = 0,

        MotorLatency  = 1, //Old: dsvLatency
        CmapAmplitude = 2, //Old: dsvCmapAmp
        HwaveLatency  = 4, //Old: dsvLatency2
        HwaveAmplitude = 8, //Old: dsvHrMAmp
        MHAmpRatio = 16, //Old: dsvHrMAmpRatio
        /// <summary>
        /// Value 32 is not assigned here, so HMD is bit 6 and 32 in a stored mask matches no
        /// member.
        /// </summary>
        HMD = 64, //Old: dsvHrMDuration
        /// <summary>
        /// Display bits start at 24, apart from the parameter bits below them.
        /// </summary>
        ShowSelectedWaves = 1 << 24, //Old: dsvShowSelectedSweeps
        ShowRaster = 1 << 25, //Old: dsvShowRaster
        Null = 1 << 30, //This will probably be a temporary placeholder
    }
}
