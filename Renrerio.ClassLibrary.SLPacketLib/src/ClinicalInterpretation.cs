/*
 * Byte codes for a clinical reading: Null is zero, then Normal through SevereDPN, then Other.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum ClinicalInterpretation : byte
    {
        Null = 0,
        Normal = 1,
        MildDPN = 2,
        ModerateDPN = 3,
        SevereDPN = 4,
        Other = 5,
    }
}
