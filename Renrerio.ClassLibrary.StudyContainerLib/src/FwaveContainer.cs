/*
 * Builds an editable F-wave study record from a stored record and its waveform records, and
 * recomputes the F-wave statistics whenever a property change is reported. The constructor copies
 * the base fields and turns each F-wave synopsis into a Waveform with its latency and flags. It
 * then loads the sample trace from the matching waveform record and wraps each A-wave synopsis.
 * OnPropertyChanged marks the container dirty, runs UpdateParams and then forwards the event.
 * UpdateParams feeds the latencies of valid waveforms into mean, min, max, chronodispersion and
 * persistence. IsDirty combines the container's own flag with those of its waveforms and A-waves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    public class FwaveContainer : StudyFwaveRecord, IContainerModality, INotifyPropertyChanged
    {
        private bool isDirty;
        private Nerve nerve;
        private DateTime testDate;
        private double samplingPeriod;

        /// <summary>
        /// Holds one entry per F-wave synopsis, in synopsis order. It is null when the record has
        /// none, and every statistic then falls back to NaN.
        /// </summary>
        private List<Waveform> waveforms;
        /// <summary>
        /// This list is non-null only when the source has A-wave synopses. It is filled only if
        /// F-wave synopses exist as well.
        /// </summary>
        private List<AwaveContainer> awaves;

        /// <summary>
        /// Holds the sample trace of the last waveform record that matched this record's Tid,
        /// stimulation site and detection site. It stays null when no record matched or there were
        /// no F-wave synopses.
        /// </summary>
        protected Waveform wvSamples;

        /// <summary>
        /// Assigns the all properties of a source FwaveRecord to a destination FwaveRecord.
        /// </summary>
        /// <param name="source">The original FwaveRecord to copy from.</param>
        /// <param name="dest">The destinationed FwaveRecord to copy to.</param>
        public static void Copy(StudyFwaveRecord source, StudyFwaveRecord dest)
        {

            // dest.Parent is the base segment record, not the StudyContainer property declared in
            // FwaveContainer, because dest is typed as the base record. The synopsis arrays and
            // Timestamp are assigned by reference, so source and dest share them.
            dest.StudyId = source.StudyId;
            dest.Parent = source.Parent;
            dest.Tid = source.Tid;
            dest.StimLocation = source.StimLocation;
            dest.DetectLocation = source.DetectLocation;

            dest.Flags = source.Flags;
            dest.WaveResultStatus = source.WaveResultStatus;

            dest.MeanFwl = source.MeanFwl;
            dest.MinFwl = source.MinFwl;
            dest.MaxFwl = source.MaxFwl;
            dest.FwMwRatio = source.FwMwRatio;
            dest.Persistence = source.Persistence;
            dest.ChronoDispersion = source.ChronoDispersion;

            dest.FwaveSynopses = source.FwaveSynopses;
            dest.AwaveSynopses = source.AwaveSynopses;
            dest.Timestamp = source.Timestamp;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <param name="source"> Fwave record to assign new object too.</param>
        /// <param name="waveRecords"> collection of waveform records matching the study Id and Parent of the study fwave record while the study is started </param>
        public FwaveContainer(StudyFwaveRecord source, List<StudyWaveformRecord> waveRecords, StudyContainer parentObj)
        {
            // Copy runs while isUpdatingParams still holds its initial true. So any
            // OnPropertyChanged raised by these assignments skips UpdateParams.
            Copy(source, this);

            // source.Parent and its own Parent must be non-null. The test date comes from the
            // grandparent record and the nerve from the segment record.
            testDate = source.Parent.Parent.TestDate;
            nerve = source.Parent.Nerve;

            // The list is only created here. SetWaveForms fills it.
            if ((source.AwaveSynopses != null) && (source.AwaveSynopses.Length > 0))
                awaves = new List<AwaveContainer>();
            else
                awaves = null;

            SetWaveForms(source, waveRecords);

            // This sets the StudyContainer property declared in this class, not the base segment
            // record that Copy assigned.
            Parent = parentObj;
            // Any dirty state left by construction is cleared first. Recomputation is enabled only
            // after that. The statistics copied from source are kept as stored until the first
            // OnPropertyChanged after this point.
            isDirty = false;
            isUpdatingParams = false;

        }
        public double SamplingPeriod
        {
            get { return samplingPeriod; }
        }

        /// <summary>
        /// These getters read through wvSamples, which is null when no waveform record matched
        /// during construction.
        /// </summary>
        public float[] VoltSamples
        {
            get { return wvSamples.Volts; }
        }

        public float[] TimeSamples
        {
            get { return wvSamples.Msec; }
        }

        public Waveform WaveForm
        {
            get { return wvSamples; }
        }

        /// <summary>
        /// This property hides the base record's Parent, which holds the segment record. Inside
        /// this class, Parent means the StudyContainer.
        /// </summary>
        public StudyContainer Parent { get; set; }

        /// <summary>
        /// Returns true if the container, any F-wave Waveform or any A-wave is dirty. The setter
        /// changes only the container's own flag, so assigning false does not clear dirty children.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (isDirty == true)
                    return true;
                if (awaves != null)
                {
                    foreach (AwaveContainer aw in awaves)
                    {
                        if (aw.IsDirty == true)
                            return (true);
                    }
                }
                if (waveforms != null)
                {
                    foreach (Waveform wv in waveforms)
                    {
                        if (wv.IsDirty == true)
                            return (true);
                    }
                }
                return (false);
            }
            set { isDirty = value; }
        }

        /// <summary>
        /// Gives access to the base Parent segment record, which the StudyContainer Parent property
        /// hides.
        /// </summary>
        public StudyNctSegmentRecord NctStudySegmentRecord
        {
            get { return base.Parent; }
            set { base.Parent = value; }
        }


        /// <summary>
        /// The dirty flag is set before recomputing, so it holds even when the guard in
        /// UpdateParams skips the work. Listeners are notified last, after the statistics reflect
        /// the change.
        /// </summary>
        public override void OnPropertyChanged(PropertyChangedEventArgs e)
        {

            isDirty = true;
            UpdateParams();

            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// Starts true so nothing is recomputed during construction; the constructor sets it false
        /// at its end. While UpdateParams runs it is true again, which stops a nested recomputation
        /// if the statistic setters report changes.
        /// </summary>
        private bool isUpdatingParams = true;

        /// <summary>
        /// Each step reads only the waveforms list and none reads another's result, so the order of
        /// the five updates does not change the outcome.
        /// </summary>
        protected virtual void UpdateParams()
        {
            if (isUpdatingParams == false)
            {
                isUpdatingParams = true;
                UpdateMeanFwl();
                UpdateMinFwl();
                UpdateMaxFwl();
                UpdateChronodispersion();
                UpdatePersistence();
                isUpdatingParams = false;
            }
        }
        /// <summary>
        /// For each F-wave synopsis, builds a Waveform from the synopsis fields and then scans
        /// every waveform record. Each record matching this record's Tid, stimulation site and
        /// detection site replaces wvSamples with a fresh copy of its samples. Because the scan
        /// repeats for every synopsis, wvSamples ends up built from the last matching record.
        /// A-waves are built after all F-waves, and only in this branch.
        /// </summary>
        private void SetWaveForms(StudyFwaveRecord source, List<StudyWaveformRecord> waveRecords)
        {
            if ((source.FwaveSynopses != null) && (source.FwaveSynopses.Length > 0))
            {
                waveforms = new List<Waveform>();
                for (int idx = 0; (idx < source.FwaveSynopses.Length); idx++)
                {
                    // In a synopsis, DataValue carries the latency and Flags carries the
                    // FwaveFlags bits.
                    PropertyRecord wFrm = source.FwaveSynopses[idx];
                    Waveform fWaveform = new Waveform();
                    fWaveform.ItemIndex = wFrm.ItemIndex;
                    fWaveform.GroupIndex = wFrm.GroupIndex;
                    fWaveform.Timestamp = wFrm.Timestamp;
                    fWaveform.Latency = wFrm.DataValue;
                    fWaveform.Flags = (FwaveFlags)wFrm.Flags;
                    // The Latency and Flags setters above mark the Waveform dirty. The flag is
                    // reset so a freshly loaded waveform counts as unchanged.
                    fWaveform.IsDirty = false;
                    if (waveRecords != null)
                    {
                        for (int wvi = 0; (wvi < waveRecords.Count); wvi++)
                        {
                            if (waveRecords[wvi].Tid == source.Tid
                            && waveRecords[wvi].StimLocation == source.StimLocation
                            && waveRecords[wvi].DetectLocation == source.DetectLocation)
                            {
                                wvSamples = new Waveform();
                                // Samples go into new arrays, so later edits to the trace do not
                                // touch the record's arrays.
                                wvSamples.Volts = new float[waveRecords[wvi].YSamples.Length];
                                waveRecords[wvi].YSamples.CopyTo(wvSamples.Volts, 0);
                                wvSamples.Msec = new float[waveRecords[wvi].XSamples.Length];
                                waveRecords[wvi].XSamples.CopyTo(wvSamples.Msec, 0);
                                // The trace's Valid flag follows the record's usage state: it is
                                // set for Normal and cleared otherwise.
                                if ((waveRecords[wvi].UsageState == StudyWaveformRecord.States.Normal))
                                {
                                    wvSamples.Flags |= FwaveFlags.Valid;
                                }
                                else if ((wvSamples.Flags & FwaveFlags.Valid) == FwaveFlags.Valid)
                                {
                                    wvSamples.Flags ^= FwaveFlags.Valid;
                                }
                                wvSamples.Latency = waveRecords[wvi].CursorX1;
                                // The sampling period is taken while the first synopsis is
                                // loaded; the last matching record wins.
                                if (waveforms.Count == 0)
                                    samplingPeriod = waveRecords[wvi].SamplingPeriod;

                            }
                        }
                    }
                    // The Waveform is added only after the record scan, so during the scan
                    // waveforms.Count equals the index of the synopsis being loaded. The
                    // sampling-period check relies on this.
                    waveforms.Add(fWaveform);
                }
                if (awaves != null)
                {
                    // AwaveSynopses is non-empty here, because awaves is created only in that
                    // case.
                    for (int aidx = 0; (aidx < source.AwaveSynopses.Length); aidx++)
                    {
                        PropertyRecord wFrm = source.AwaveSynopses[aidx];
                        AwaveContainer aWaveform = new AwaveContainer(wFrm, this);
                        awaves.Add(aWaveform);
                    }
                }
            }
            else
            {
                // With no F-wave synopses, an A-wave list created by the constructor stays empty
                // even if A-wave synopses exist.
                waveforms = null;
            }
        }
        /// <summary>
        /// Persistence is the share of valid waveforms whose latency is a number at or above zero.
        /// x counts those; y counts valid waveforms whose latency is NaN or negative. For 10 valid
        /// waveforms with 7 usable latencies, x = 7, y = 3 and persistence = 0.7. Waveforms without
        /// the Valid flag count on neither side. With no list or no valid waveform, the result is
        /// NaN.
        /// </summary>
        private void UpdatePersistence()
        {
            float persistence = float.NaN;
            if (waveforms == null)
            {
                Persistence = persistence;
                return;
            }
            bool[] testVar = new bool[waveforms.Count];
            bool[] controlVar = new bool[testVar.Length];
            int x = 0;
            int y = 0;

            for (int i = 0; i < waveforms.Count; i++)
            {
                if ((((waveforms[i].Flags) & (FwaveFlags.Valid)) == (FwaveFlags.Valid)) && !(double.IsNaN(waveforms[i].Latency)) && (waveforms[i].Latency >= 0))
                {
                    testVar[i] = true;
                    controlVar[i] = true;
                }
            }

            for (int i = 0; i < waveforms.Count; i++)
            {
                if (((waveforms[i].Flags) & (FwaveFlags.Valid)) == (FwaveFlags.Valid))
                {
                    if (testVar[i] == true)
                        x++;
                    if (controlVar[i] == false)
                        y++;
                }
            }

            if (x + y > 0)
                persistence = x / (float)(x + y);

            Persistence = persistence;
        }

        /// <summary>
        /// The mean is NaN when no waveform has a usable latency. The double result is narrowed to
        /// float for the record field.
        /// </summary>
        private void UpdateMeanFwl()
        {
            double meanFwl = double.NaN;
            double[] latencyArray = GetLatencies();
            if (latencyArray != null)
            {
                meanFwl = StudyContainer.Mean(latencyArray);
            }
            MeanFwl = (float)meanFwl;
        }

        /// <summary>
        /// Uses the same filtering and NaN fallback as UpdateMeanFwl, taking the smallest latency.
        /// </summary>
        private void UpdateMinFwl()
        {
            double minFwl = double.NaN;
            double[] latencyArray = GetLatencies();
            if (latencyArray != null)
            {
                minFwl = StudyContainer.Min(latencyArray);
            }
            MinFwl = (float)minFwl;
        }

        /// <summary>
        /// Uses the same filtering and NaN fallback as UpdateMeanFwl, taking the largest latency.
        /// </summary>
        private void UpdateMaxFwl()
        {
            double maxFwl = double.NaN;
            double[] latencyArray = GetLatencies();
            if (latencyArray != null)
            {
                maxFwl = StudyContainer.Max(latencyArray);
            }
            MaxFwl = (float)maxFwl;
        }

        /// <summary>
        /// Chronodispersion is the spread between the 95th and 5th latency percentiles computed by
        /// StudyContainer.Percentile. For example, percentiles of 32.0 and 28.5 give 3.5. If either
        /// percentile is NaN, or no latency qualifies, the result is NaN.
        /// </summary>
        private void UpdateChronodispersion()
        {
            double chronodispersion = double.NaN;
            double[] latencyArray = GetLatencies();
            if (latencyArray != null)
            {
                double percentile95 = StudyContainer.Percentile(latencyArray, 95);
                double percentile5 = StudyContainer.Percentile(latencyArray, 5);
                if (!(double.IsNaN(percentile95)) && !(double.IsNaN(percentile5)))
                {
                    chronodispersion = percentile95 - percentile5;
                }
            }
            ChronoDispersion = (float)chronodispersion;
        }

        /// <summary>
        /// Returns, in list order, the latencies of waveforms that carry the Valid flag and have a
        /// latency above zero. Returns null rather than an empty array when none qualify. A zero
        /// latency is left out here but still counts as present in UpdatePersistence, which accepts
        /// zero.
        /// </summary>
        private double[] GetLatencies()
        {
            double[] latencyArray = null;

            if (waveforms != null && waveforms.Count > 0)
            {

                List<double> temporaryList = new List<double>();
                for (int i = 0; i < waveforms.Count; i++)
                {
                    if ((((waveforms[i].Flags) & (FwaveFlags.Valid)) == (FwaveFlags.Valid)) && !(double.IsNaN(waveforms[i].Latency)) && (waveforms[i].Latency > 0))
                        {
                            temporaryList.Add(waveforms[i].Latency);
                        }

                }
                if (temporaryList.Count > 0)
                {
                    latencyArray = new double[temporaryList.Count];
                    temporaryList.CopyTo(latencyArray);
                }
            }
            return latencyArray;
        }




        /// <summary>
        /// Linearly interpolates the trace voltage at a time. It walks the time samples up to the
        /// first one at or after timeValue. An exact hit returns that sample's voltage; otherwise
        /// the result is interpolated from the previous sample. For Msec {0, 1, 2} and Volts {0,
        /// 10, 30}, time 1.5 stops at index 2 and gives 10 + 20 × 0.5 = 20. A time before the first
        /// sample returns the first voltage. A time past the last sample, or a NaN time, returns
        /// NaN.
        /// </summary>
        public virtual double GetVoltage(double timeValue)
        {
            double voltsValue = double.NaN;
            // msec values must be sorted in ascending order.
            if ((wvSamples.Msec != null) && (wvSamples.Volts != null) && (!double.IsNaN(timeValue)))
            {
                for (int i = 0; (i < wvSamples.Msec.Length); i++)
                {
                    if (wvSamples.Msec[i] == timeValue)
                    {
                        voltsValue = wvSamples.Volts[i];
                        break;
                    }
                    else if (wvSamples.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            int idx1 = (i - 1);
                            double dt = (wvSamples.Msec[i] - wvSamples.Msec[idx1]);
                            double tval = (timeValue - wvSamples.Msec[idx1]) / dt;
                            double dv = (wvSamples.Volts[i] - wvSamples.Volts[idx1]);
                            voltsValue = wvSamples.Volts[idx1] + (dv * tval);
                        }
                        else
                        {
                            voltsValue = wvSamples.Volts[0];
                        }
                        break;
                    }
                }
            }
            return (voltsValue);
        }

        /// <summary>
        /// Applies the same interpolation to the given waveform instead of this container's trace.
        /// </summary>
        public virtual double GetVoltage(double timeValue, Waveform wvFrm)
        {
            double voltsValue = double.NaN;
            // msec values must be sorted in ascending order.
            if ((wvFrm.Msec != null) && (wvFrm.Volts != null) && (!double.IsNaN(timeValue)))
            {
                for (int i = 0; (i < wvFrm.Msec.Length); i++)
                {
                    if (wvFrm.Msec[i] == timeValue)
                    {
                        voltsValue = wvFrm.Volts[i];
                        break;
                    }
                    else if (wvFrm.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            int idx1 = (i - 1);
                            double dt = (wvFrm.Msec[i] - wvFrm.Msec[idx1]);
                            double tval = (timeValue - wvFrm.Msec[idx1]) / dt;
                            double dv = (wvFrm.Volts[i] - wvFrm.Volts[idx1]);
                            voltsValue = wvFrm.Volts[idx1] + (dv * tval);
                        }
                        else
                        {
                            voltsValue = wvFrm.Volts[0];
                        }
                        break;
                    }
                }
            }
            return (voltsValue);
        }

        /// <summary>
        /// Returns the index of the sample nearest to timeValue, rounding halfway cases up. For
        /// Msec {0, 0.5, 1.0}, time 0.8 gives tval 0.6 and index 2, while time 0.7 gives tval 0.4
        /// and index 1. A time before the first sample, past the last sample, or NaN gives 0.
        /// </summary>
        public virtual int GetTimeSampleIndex(double timeValue)
        {
            int timeIndex = 0;
            // msec values must be sorted in ascending order.
            if ((wvSamples.Msec != null) && (!double.IsNaN(timeValue)))
            {
                for (int i = 0; (i < wvSamples.Msec.Length); i++)
                {
                    if (wvSamples.Msec[i] == timeValue)
                    {
                        timeIndex = i;
                        break;
                    }
                    else if (wvSamples.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            int lowerIdx = (i - 1);
                            // Snap to the closest index.
                            double dt = (wvSamples.Msec[i] - wvSamples.Msec[lowerIdx]);
                            double tval = (timeValue - wvSamples.Msec[lowerIdx]) / dt;
                            if (tval >= 0.5)
                            {
                                timeIndex = i;
                            }
                            else
                            {
                                timeIndex = lowerIdx;
                            }
                        }
                        break;
                    }
                }
            }
            return (timeIndex);
        }


        #region IContainerModality Members

        /// <summary>
        /// The explicit interface members forward to the record's own properties, so the interface
        /// and the record read and write the same values.
        /// </summary>
        ulong IContainerModality.Tid
        {
            get { return (Tid); }
        }

        byte[] IContainerModality.Timestamp
        {
            get { return (Timestamp); }
            set { Timestamp = value; }
        }

        Renrerio.DataContracts.StimLocale IContainerModality.StimLocation
        {
            get { return (StimLocation); }
        }

        Renrerio.DataContracts.DetectLocale IContainerModality.DetectLocation
        {
            get { return (DetectLocation); }
        }

        Renrerio.DataContracts.WaveResultsStatus IContainerModality.WaveResultStatus
        {
            get { return (WaveResultStatus); }
            set { WaveResultStatus = value; }
        }

        #endregion
    }
}
