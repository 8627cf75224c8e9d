/*
 * Int-backed normal-limit correction kinds, where Age_and_Height_Corrected equals Age_Corrected |
 * Height_Corrected (1 | 2 = 3).
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum NormalLimitsType : int
    {
        None = 0x00,
        Age_Corrected = 0x01,
        Height_Corrected = 0x02,
        Age_and_Height_Corrected = 0x03,
        Standard = 0x04,
    }
}
