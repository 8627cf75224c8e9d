/*
 * Integer device model codes for the first and second generation, passed by ref to
 * IMemoryMapHelper.Add.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum ModelDevice : int
    {
        FirstGenerationDevice = 1,
        SecondGenerationDevice = 2,
    }
}
