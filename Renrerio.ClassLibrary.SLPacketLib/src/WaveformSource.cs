/*
 * Ushort codes for where a waveform came from, from sweep through limb check.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum WaveformSource : ushort
    {
        Sweep = 0,
        MeasurementPreOutlier = 1,
        MeasurementPostOutlier = 2,
        CheckLimb = 3
    }
}
