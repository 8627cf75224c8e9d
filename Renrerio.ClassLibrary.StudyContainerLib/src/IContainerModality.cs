/*
 * Declares the contract for one modality entry in a study container: it exposes its parent, stored
 * segment record, dirty state and identifiers together with sampled waveform data, and lets
 * callers look up a voltage or sample index for a given time.
 */
using System.ComponentModel;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    public interface IContainerModality
    {
        event PropertyChangedEventHandler PropertyChanged;

       void OnPropertyChanged(PropertyChangedEventArgs e);
        StudyContainer Parent { get; }

       StudyNctSegmentRecord NctStudySegmentRecord { get; set;}

        bool IsDirty { get; set; }
        ulong Tid { get; }
        byte[] Timestamp { get; set; }
        StimLocale StimLocation { get; }
        DetectLocale DetectLocation { get; }

        WaveResultsStatus WaveResultStatus { get; set; }

        double SamplingPeriod { get; }

        float[] VoltSamples { get; }
        float[] TimeSamples { get; }
        Waveform WaveForm { get; }

        double GetVoltage(double timeValue);
        double GetVoltage(double timeValue, Waveform wvFrm);

        int GetTimeSampleIndex(double timeValue);
    }
}
