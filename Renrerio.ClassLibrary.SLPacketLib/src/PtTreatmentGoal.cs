/*
 * Byte treatment goal status: Null is zero, then Achieving and NeedsImprovement.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum PtTreatmentGoal : byte
    {
        Null = 0,
        Achieving = 1,
        NeedsImprovement = 2,
    }
}
