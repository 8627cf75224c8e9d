/*
 * Byte sweep status: zero means submaximal and one means maximal.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum SweepStatus : byte
    {
        SubMaximal = 0,
        Maximal = 1
    }
}
