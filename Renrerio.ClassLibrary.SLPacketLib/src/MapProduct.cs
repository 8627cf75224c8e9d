/*
 * Byte product codes stored in a map: ADVANCE is zero and SL is 32.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum MapProduct : byte
    {
        ADVANCE = 0,
        SL = 32
    }
}
