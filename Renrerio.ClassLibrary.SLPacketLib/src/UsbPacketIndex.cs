/*
 * Zero-based integer positions for the packet kinds, from Product through Odometers.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum UsbPacketIndex : int
    {
        Product = 0,
        Device = 1,
        Test = 2,
        Noise = 3,
        Swave = 4,
        StimCycle = 5,
        Odometers = 6,
    }
}
