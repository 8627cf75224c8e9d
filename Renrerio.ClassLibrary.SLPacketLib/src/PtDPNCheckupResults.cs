/*
 * Byte checkup outcome: Null is zero, then Normal, then Abnormal.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum PtDPNCheckupResults : byte
    {
        Null = 0,
        Normal = 1,
        Abnormal = 2
    }
}
