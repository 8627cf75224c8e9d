/*
 * Byte codes for test outcomes. The Ok-prefixed codes are 0, 11, 15 and 17, mixed in among the
 * error codes, so success cannot be judged by a numeric range.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum TestStatus : byte
    {
        Ok = 0,
        ErrorNbrStims = 1,
        ErrorNbrInvalidWaveforms = 2,
        ErrorContinuity = 3,
        ErrorCompliance = 4,
        ErrorTemperatureLow = 5,
        ErrorTemperatureDeviation = 6,
        ErrorOutliers = 7,
        ErrorWaveform = 8,
        ErrorBiosensorDisconnect = 9,
        ErrorUsbConnect = 10,
        OkLowStimCount = 11,
        ErrorResultsOutofBounds = 12,
        ErrorNoise = 13,
        ErrorStimPrep = 14,
        OkAmplitudeOnly = 15,
        ErrorLimb = 16,
        OkNR = 17,
        ErrorGelShort = 18
    }

}
