/*
 * Defines the byte- and short-backed enumerations used across the library: three flag sets whose
 * zero member means no bits set, and plain value sets for side, result source, report section,
 * parameter codes and waveform display choices.
 */
using System;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    /// <summary>
    /// Members are powers of two so several can be combined with bitwise OR; NA, the zero value,
    /// cannot be tested with HasFlag because HasFlag(0) is true for every value.
    /// </summary>
    [Flags]
    public enum Modalities : byte
    {
        NA = 0,
        Motor = 1,
        Sensory = 2,
        HReflex = 4
    }

    [Flags]
    public enum States : byte
    {
        Normal = 0,
        NotUsable = 1
    }

    /// <summary>
    /// Each flag occupies its own bit, so for example OutOfRange | Absent is stored as 9 in the
    /// byte.
    /// </summary>
    [Flags]
    public enum ParamResultFlags : byte
    {
        None = 0,
        OutOfRange = 1,
        PosTailAbn = 2,
        TempBelowThresh = 4,
        Absent = 8,
        FailedNegativity = 16
    }

    public enum Side : byte
    {
        Unknown,
        Left,
        Right
    }

    public enum ResultsSource
    {
        RawData = 0,
        CorrectedData = 1,
        LctData = 2,
        SgcData = 16,
        Null = 255
    }

    public enum ReportSection : byte
    {
        History = 0,
        PhysicalExam,
        Methodology,
        Emg,
        Clinical,
        Findings,
        CustomA = 128,
        CustomB = 129,
        CustomC = 130,
        CustomD = 131
    }

    public enum ParamsCode : short
    {

        /// <summary>
        /// Codes are grouped into numeric blocks 0-4, 16-26, 32-36 and 48-49, with 128-130 set
        /// apart; an unassigned member takes the previous value plus one, so
        /// MUD_SensoryOnsetLatency is 130.
        /// </summary>
        Motor_Latency = 0,
        CMAP_Amplitude,
        CMAP_Duration,
        CMAP_Area,
        CMAP_Amplitude_Ratio, // 4
        MUD_Motor = 128,

        FWave_Median_Latency = 16,
        FWave_Mean_Latency, // 0x11
        FWave_Persistence, // 18
        FWave_Chrono_Dispersion, // 19
        FWave_Maximum_Latency, //20 
        FWave_Minimum_Latency, //21
        FWave_Duration, // 22
        FWave_Amplitude, // 23
        F_M_Ratio, //24
        Ensemble_FWave_Latency, // 25
        AWave_Feature,// 26

        Sensory_Peak_Latency = 32,
        SNAP_P2P_Amplitude, //33
        SNAP_Duration, // 34
        Sensory_OnSet_Latency, //35
        SNAP_B2P_Amplitude, //36

        MUD_SensoryPeakLatency = 129,
        MUD_SensoryOnsetLatency,

        Conduction_Velocity_Onset = 48,
        Conduction_Velocity_Peak, // 49

        Undefined = 255
    }

    public enum WaveBoxViewSelections : byte
    {
        None = 0,
        SameRecordSite = 1,
        CurrentSite = 2,
        BilateralSite = 3,
        SameStimSite = 4,
        Selected = 5,
        All = 6,
        TraceNbr = 7
    }

    public enum WaveBoxStyleSelections
    {
        None,
        Raster,
        Single,
        Superimpose
    }
}
