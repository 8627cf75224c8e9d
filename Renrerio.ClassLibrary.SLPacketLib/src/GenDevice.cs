/*
 * Device generations One and Two; the default value zero matches no member.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum GenDevice
    {
        One = 1,
        Two = 2
    }
}
