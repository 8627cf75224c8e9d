/*
 * Flag set of waveform errors with a separate bit for each, so several can combine in one value;
 * Ok means no bits are set.
 */
using System;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    [Flags]
    public enum WaveformStatusEnums : ushort
    {
        Ok=0,
        ErrorSnapWidth=0x1,
        ErrorPeak=0x2,
        ErrorPeakRatio=0x4,
        ErrorSweepConsistency=0x8,
        ErrorBaseline=0x10,
        ErrorOnset=0x20,
        ErrorChannelSelect=0x40
    }
}
