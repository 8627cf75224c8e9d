/*
 * Byte-valued choice of export target: a file or the EHR.
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum ExportDestination : byte
    {
        ToFile = 0x00,
        ToEHR = 0x01,
    }
}
