/*
 * Byte-valued choice of export format, either XML or HL7.
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum ExportFormat : byte
    {
        XML = 0x00,
        HL7 = 0x01,
    }
}
