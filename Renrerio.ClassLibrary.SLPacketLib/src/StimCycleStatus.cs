/*
 * Ushort stim-cycle status codes, with each nonzero value a single bit from 0x4 to 0x400; Ok is
 * zero, and the type carries no Flags attribute.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum StimCycleStatus : ushort
    {
        Ok=0,
        StimArtifact=0x4,
        LowNoise=0x8,
        HighNoise=0x10,
        SNAPLevelOutBounds = 0x20,
        NoiseLevelOutBounds = 0x40,
        StimNotPresent = 0x80,
        Outlier = 0x100,
        Continuity = 0x200,
        Compliance = 0x400
    }
}
