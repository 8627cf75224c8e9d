using System;

/// <summary>
/// "Parameters of Interest" for Sensory
/// 
/// It is not necessary to migrate eStudy's features that can be broken into complementary PVT components.
/// In this case eStudy has support for "New" and "Old" parameters of interest. We don't have that
/// requirement, we can simply treat these as simple bitmasks
/// </summary>
namespace Renrerio.DataContracts
{
    /// <summary>
    /// One bit per parameter; for example 1 | 4 = 5 selects peak latency and peak-to-peak
    /// amplitude.
    /// </summary>
    [Flags]
    [Serializable]
    public enum AdvSensoryParamOptions //Old: SensoryParam
    {
        None = 0,
        PeakLatency  = 1,   //Old: POI_PeakLat
        OnsetLatency = 2,   //Old: POI_OnsetLat
        PkToPkAmp = 4,      //Old: POI_PkToPkAmp
        BasetoPkAmp = 8,    //Old: POI_BasetoPkAmp
        OnsetCV = 16,        //Old: POI_OnsetCV
        PeakCV = 32,         //Old: POI_PeakCV
        SnapDur  = 64,      //Old: POI_SnapDur
        /// <summary>
        /// This bit turns a behaviour off rather than selecting a parameter, yet it shares the same
        /// mask.
        /// </summary>
        TemperatureCompensationOff = 128, //Old: POI_TemperatureCompensationOff

        MudPeak = 256,        //Old: dsvMudPeak
        MudOnset = 512,      //Old: MudOnset
        /// <summary>
        /// Bit 30 stays clear of the parameter bits 0-9.
        /// </summary>
        Null = 1 << 30,      //This will probably be a temporary placeholder
    }
}
