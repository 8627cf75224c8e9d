using System;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// Bit flags that can be combined. Each comment below describes the bit that follows it. The
    /// left and right absent bits take the low nibble, and the other flags use the high bits.
    /// </summary>
    [Flags]
    public enum ResultsFlags : byte
    {
        None = 0,
        /*
         nbrFor Null, Absent, Reduced, significant difference to AccreditedNormal data
         0 = not-significant, 1 - significant
        */
        IsBilateral = 0x10,
        /*
         oddEvenAmpSig
         flag for Odd, Even responses have Significant Amplitude difference
         0 = not-significant, 1 - significant
         Not-big deal used for correcting conduction-velocity mainly
        */
        IsSymmetricalAmp = 0x20, 
        /*
         oddEvenCrdVelSig
         flag for Odd, Even responses have Significant Conduction-velocity difference
         0 = not-significant, 1 - significant
         Significant is the is odd-even response is greater than than purple curve data
        */
        IsSymmetricalCV = 0x40,
        /*
         notlFlg
         flag for Significant left side right side amplutude difference
         0 = not-significant, 1 - significant 
         Significant is left-right the difference is greater than than purple curve data
        */
        IsAbsentLeft = 0x01,
        /*
         notRFlg
         flag for Significant left side right side amplutude difference
         0 = not-significant, 1 - significant 
         Significant is right-left the difference is greater than than purple curve data
        */
        IsAbsentRight = 0x02
    }
}
