/*
 * Wraps one sensory nerve-conduction record and its sampled waveform, and keeps the derived
 * results (amplitudes, durations, conduction velocities, segmental velocity and screening status)
 * in step with the marker values. The owning StudyContainer creates each instance. Change
 * notifications then go through OnPropertyChanged, which marks the record dirty and, once
 * construction is done, reruns UpdateParams. UpdateParams recomputes amplitude, duration, CV and
 * segmental CV, in that order. Voltages at marker times come from linear interpolation over the
 * waveform samples. Related tests are found by scanning the parent's SensoryCollection for a
 * matching nerve, limb and sites, and FindBestTest chooses among duplicates. When the parent is an
 * IsDPNCheck study, separate rounding and temperature-corrected CV rules apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Renrerio.DataContracts;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    /// <summary>
    /// StudySensoryRecord.Parent is the NCT segment record; the Parent declared in this class hides
    /// it and holds the owning StudyContainer instead.
    /// </summary>
    public class SensoryContainer : StudySensoryRecord, IContainerModality, INotifyPropertyChanged
    {
        /// <summary>
        /// Read from the source's segment record at construction and fixed afterwards, so
        /// related-test matching always uses the nerve the record was loaded with.
        /// </summary>
        private readonly Nerve nerve;
        /// <summary>
        /// NaN when the record was built without a complete waveform record.
        /// </summary>
        private readonly double samplingPeriod;
        /// <summary>
        /// Set by every change notification, including those raised by writes inside UpdateParams;
        /// callers clear it through IsDirty.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Holds the copied time and voltage samples that GetVoltage and GetTimeSampleIndex read.
        /// </summary>
        protected Waveform wvSamples;

        /// <summary>
        /// Both parameters are typed as the base record, so the Parent assigned here is
        /// StudySensoryRecord.Parent, the segment record; the container-level Parent of this class
        /// is not touched.
        /// </summary>
        public static void Copy(StudySensoryRecord source, StudySensoryRecord dest)
        {
            dest.StudyId = source.StudyId;
            dest.Parent = null;     // to make sure doesn't get deleted with copied object
            dest.Tid = source.Tid;
            dest.StimLocation = source.StimLocation;
            dest.DetectLocation = source.DetectLocation;
            dest.Limb = source.Limb;
            dest.Flags = source.Flags;

            dest.Onset = source.Onset;
            dest.NegativePeak = source.NegativePeak;
            dest.PositivePeak = source.PositivePeak;
            dest.DurBaseToPeak = source.DurBaseToPeak;
            dest.DurPeakToPeak = source.DurPeakToPeak;
            dest.AmpPeakToPeak = source.AmpPeakToPeak;
            dest.AmpBaseToPeak = source.AmpBaseToPeak;
            dest.CvOnset = source.CvOnset;
            dest.CvNegPeak = source.CvNegPeak;
            dest.SRDistance = source.SRDistance;
            dest.ToStimLocation = source.ToStimLocation;
            dest.SegDistance = source.SegDistance;
            dest.Temperature = source.Temperature;
            dest.CvSegOnset = source.CvSegOnset;

            dest.WaveResultStatus = source.WaveResultStatus;

            dest.TestDate = source.TestDate;
            dest.Timestamp = source.Timestamp;
            dest.Parent = source.Parent;
        }

        /// <summary>
        /// Raised only after this container has handled the change, so subscribers already see the
        /// recomputed results.
        /// </summary>
        public override event PropertyChangedEventHandler PropertyChanged;

        public SensoryContainer(StudySensoryRecord source, StudyWaveformRecord waveRecord, StudyContainer parentObj) :
                                                                                                  base()
        {
            // Copy runs while isUpdatingParams is still true from its field initializer and the
            // container Parent is still null. Any notifications raised by these writes therefore
            // only set isDirty and never reach UpdateParams, which dereferences Parent.
            Copy(source, this);
            // source.Parent must be non-null here.
            nerve = source.Parent.Nerve;
            // The Waveform is created even without samples, so wvSamples is never null, but its
            // arrays stay unset when the waveform record or either sample array is null.
            wvSamples = new Waveform();
            if(waveRecord != null && waveRecord.YSamples != null && waveRecord.XSamples != null)
            {
                // The samples are copied element by element into new arrays, so later edits to the
                // container's arrays leave the waveform record's arrays unchanged.
                wvSamples.Volts = new float[waveRecord.YSamples.Length];
                waveRecord.YSamples.CopyTo(wvSamples.Volts, 0);
                wvSamples.Msec = new float[waveRecord.XSamples.Length];
                waveRecord.XSamples.CopyTo(wvSamples.Msec, 0);
                // An EDITED waveform gets the Valid flag and any other state clears it; the XOR
                // runs only when Valid is set, so it can only clear the bit.
                if(waveRecord.UsageState == StudyWaveformRecord.States.EDITED)
                    wvSamples.Flags |= FwaveFlags.Valid;
                else if((wvSamples.Flags & FwaveFlags.Valid) == FwaveFlags.Valid)
                    wvSamples.Flags ^= FwaveFlags.Valid;
                wvSamples.Latency = waveRecord.CursorX1;
                samplingPeriod = waveRecord.SamplingPeriod;
            }
            else
                samplingPeriod = Double.NaN;


            // This assigns the container-level Parent; the segment record was already set by Copy.
            Parent = parentObj;
            // Clears the dirty state left by notifications raised during Copy.
            isDirty = false;
            
            // From here on, change notifications trigger recalculation.
            isUpdatingParams = false;
        }

        public Nerve Nerve
        {
            get { return nerve; }
        }

        public object UIElement
        {
            get;
            set;
        }

        /// <summary>
        /// Reads and writes the same stored value as CvSegOnset, so assigning ReportCV also changes
        /// the segmental CV, and the reverse.
        /// </summary>
        public float ReportCV
        {
            get { return CvSegOnset; }
            set { CvSegOnset = value; }
        }

        public double SamplingPeriod
        {
            get { return samplingPeriod; }
        }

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

        public StudyContainer Parent
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }  // allows us to clear the dirty flag
        }

        /// <summary>
        /// Gives access to the base record's Parent, the NCT segment, which the container-level
        /// Parent hides.
        /// </summary>
        public StudyNctSegmentRecord NctStudySegmentRecord
        {
            get { return base.Parent; }
            set { base.Parent = value; }
        }

        /// <summary>
        /// Display scale steps, each table in ascending 1-2-5 order; MilliSecPerDiv holds the same
        /// values as StudyContainer.MSecPerDiv.
        /// </summary>
        public static decimal[] SepMicroVolts = {1, 2, 5, 10, 20, 50, 100, 200};
        public static decimal[] MicroVoltsPerDiv =
        {1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000 };
        public static decimal[] MilliSecPerDiv = {0.1M, 0.2M, 0.5M, 1, 2, 5, 10, 20, 50, 100 };

        /// <summary>
        /// groups later tests for related data
        /// </summary>
        public List<SensoryContainer> RecordGroup
        {
            get
            {
                // For each other stim site used with this nerve, limb and detect site, returns one
                // test chosen by FindBestTest; tests at this record's own stim site, this record
                // included, are left out. Example: with stim sites A (this), B, B and C at the
                // same detect site, the result holds the best B test and the best C test.
                List<SensoryContainer> results = new List<SensoryContainer>();
                StimLocale myStimSite = StimLocation;
                DetectLocale myRecordSite = DetectLocation;

                // look for relevant tests
                foreach (SensoryContainer test in Parent.SensoryCollection)
                {
                    // check for different stimSite with same recordSite
                    if (test != this && test.Nerve == Nerve && test.Limb == Limb &&
                        test.DetectLocation == myRecordSite && test.StimLocation != myStimSite)
                    {
                        // A stim site already in the results is skipped, so several tests at one
                        // site yield a single entry.
                        bool add = true;
                        if (results.Count > 0)
                            foreach (SensoryContainer item in results)
                                if (test == item || test.StimLocation == item.StimLocation)
                                {
                                    add = false;    // one already found
                                    break;
                                }

                        if (add)
                        {
                            // The test added may differ from the loop's test when several tests
                            // share that site.
                            SensoryContainer bestTest = FindBestTest(test.Nerve, test.Limb, test.StimLocation,
                                                                                test.DetectLocation);

                            if (bestTest != null)
                            {
                                results.Add(bestTest);
                            }
                        }
                    }
                }

                return (results);
            }
        }

        /// <summary>
        /// groups related data base on the stim site
        /// </summary>
        public List<SensoryContainer> StimGroup
        {
            get
            {
                // Mirrors RecordGroup with the roles swapped: one best test for each other detect
                // site stimulated at this stim site on the same nerve and limb.
                List<SensoryContainer> results = new List<SensoryContainer>();
                StimLocale myStimSite = StimLocation;
                DetectLocale myRecordSite = DetectLocation;
                Limb myLimb = Limb;
                Nerve myNerve = Nerve;

                // look for relevant tests
                foreach (SensoryContainer test in Parent.SensoryCollection)
                {
                    // check for different recSite with same stimSite
                    if (test != this && test.Nerve == myNerve && test.Limb == myLimb &&
                        test.StimLocation == myStimSite && test.DetectLocation != myRecordSite)
                    {
                        // Detect sites already in the results are skipped.
                        bool add = true;
                        if (results.Count > 0)
                            foreach (SensoryContainer item in results)
                                if (test == item || test.DetectLocation == item.DetectLocation)
                                {
                                    add = false;    // one already found
                                    break;
                                }

                        if (add)
                        {
                            SensoryContainer bestTest = FindBestTest(test.Nerve, test.Limb, test.StimLocation,
                                                                                             test.DetectLocation);

                            if (bestTest != null)
                            {
                                results.Add(bestTest);
                            }
                        }
                    }
                }

                return (results);
            }
        }

        public SensoryContainer ContraLateralTest
        {
            get
            {
                // Looks up the best test with the same nerve and sites on the opposite limb, or
                // null if none exists; any limb value other than Left is treated as the right side
                // and maps to Left.
                StimLocale myStimSite = StimLocation;
                DetectLocale myRecordSite = DetectLocation;
                Limb myLimb = Limb;
                Nerve myNerve = Nerve;

                // look for relevant tests
                if (myLimb == Limb.Left)
                    myLimb = Limb.Right;
                else
                    myLimb = Limb.Left;
                return (FindBestTest(myNerve, myLimb, myStimSite, myRecordSite));
            }
        }

        /// <summary>
        /// Starts true so change logic stays off while Copy runs in the constructor; the
        /// constructor clears it as its last step, and UpdateParams holds it true during a pass.
        /// </summary>
        private bool isUpdatingParams = true;       // skip all change logic until initialized

        public override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Set before the guard check, so writes made inside UpdateParams or during
            // construction also mark the record dirty.
            isDirty = true;
            if(!isUpdatingParams)
                UpdateParams();

            if(PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// The guard stays set for the whole pass, so any change notification raised by the writes
        /// below cannot start a nested pass. Nothing is recomputed while the status is
        /// NotValid.
        /// </summary>
        private void UpdateParams()
        {
            if (!isUpdatingParams && WaveResultStatus != WaveResultsStatus.NotValid)
            {
                isUpdatingParams = true;

                // The order matters: in screening mode UpdateCv and CalcDPNCheckCV read
                // AmpPeakToPeak, so the amplitude has to be refreshed first.
                UpdateAmplitude();
                UpdateDuration();
                UpdateCv();
                UpdateSegmentalCv();

                // Screening check: a peak-to-peak amplitude below 1.5 marks the test Absent. An
                // amplitude at or above 1.5, or NaN, turns an earlier Absent back to Valid.
                if (Parent.IsDPNCheck && WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    if (!Double.IsNaN(AmpPeakToPeak) && (AmpPeakToPeak < 1.5))
                        WaveResultStatus = WaveResultsStatus.Absent;
                    else
                    {
                        if (WaveResultStatus == WaveResultsStatus.Absent)
                            WaveResultStatus = WaveResultsStatus.Valid;
                    }
                }

                isUpdatingParams = false;
            }
        }

        /// <summary>
        /// retrieves the corresponding packet result for the calling sensory
        /// </summary>
        /// <returns></returns>
        public PktTest GetStudyPktTest()
        {
            PktTest resultTest = null;

            // find this instance index and reference the memory map test type analysis information located at the index
            int studyIndex = Parent.SensoryCollection.IndexOf(this);
            MemoryMap map = Parent.ExtData as MemoryMap;
            if(map != null && studyIndex >= 0 && studyIndex < map.Count)
            {
                resultTest = map[studyIndex];
            }
            return (resultTest);
        }

        private void UpdateAmplitude()
        {
            // Amplitudes come from the interpolated voltages at the marker times, scaled by
            // 1000000; a marker that is NaN or negative counts as unset.
            double ampBase = Double.NaN;
            double ampPt = Double.NaN;
            double negPeakV = Double.NaN;

            if (!Double.IsNaN(NegativePeak) && NegativePeak >= 0)
            {
                negPeakV = GetVoltage(NegativePeak);
            }
            if (!Double.IsNaN(PositivePeak) && PositivePeak >= 0)
            {
                double posPeakV = GetVoltage(PositivePeak);

                // Example: a negative-peak voltage of 0.000012 and a positive-peak voltage of
                // -0.000008 give (0.000012 + 0.000008) * 1000000 = 20. With the negative peak
                // unset, negPeakV stays NaN and so does ampPt, since NaN < 0 is false and the
                // clamp below does not apply.
                ampPt = (negPeakV - posPeakV) * 1000000;
                // A positive peak above the negative one yields zero instead of a negative
                // amplitude.
                if (ampPt < 0) ampPt = 0;
            }
            // Outside screening mode both amplitudes are written; in screening mode AmpBaseToPeak
            // keeps its stored value.
            if (!Parent.IsDPNCheck)
            {
                if (!Double.IsNaN(negPeakV) && !Double.IsNaN(Onset) && Onset >= 0)
                {
                    double onsetV = GetVoltage(Onset);

                    ampBase = (negPeakV - onsetV) * 1000000;
                }

                // Skips the write, and the change notification it would raise, when the stored
                // float already equals the new value.
                if (AmpBaseToPeak != (float)ampBase)
                    AmpBaseToPeak = (float)ampBase;
                if (AmpPeakToPeak != (float)ampPt)
                    AmpPeakToPeak = (float)ampPt;
            }
            else
            {
                // Screening check: the value is written only when the rounded new value differs
                // from the rounded stored one. A stored 3.2 and a new 3.4 both give 3, so 3.2 is
                // kept.
                if ((int)(AmpPeakToPeak + 0.5) != (int)(ampPt + 0.5))
                    AmpPeakToPeak = (float)ampPt;
            }
        }

        private void UpdateDuration()
        {
            // Durations are marker differences in the markers' own time unit. Onset 2.1, negative
            // peak 2.8 and positive peak 3.4 give DurBaseToPeak 0.7 and DurPeakToPeak 0.6.
            // Screening studies leave both durations untouched.
            if (!Parent.IsDPNCheck)
            {
                if (!Double.IsNaN(NegativePeak) && NegativePeak >= 0 && !Double.IsNaN(PositivePeak) && PositivePeak >= 0)
                    DurPeakToPeak = PositivePeak - NegativePeak;
                else
                    DurPeakToPeak = Single.NaN;

                if (!Double.IsNaN(NegativePeak) && NegativePeak >= 0 && !Double.IsNaN(Onset) && Onset >= 0)
                    DurBaseToPeak = NegativePeak - Onset;
                else
                    DurBaseToPeak = Single.NaN;
            }
        }

        private void UpdateCv()
        {
            double cvOnset = Double.NaN;
            double cvNegPeak = Double.NaN;
            // The distance and latencies are both divided by 1000, so a distance in millimetres
            // over latencies in milliseconds gives metres per second. A distance of 140 and an
            // onset of 2.8 give 0.14 / 0.0028 = 50.
            double distanceM = SRDistance;

            // A NaN or zero distance leaves both normal-mode velocities NaN and, in screening
            // mode, skips every CV write.
            if (!Double.IsNaN(distanceM) && (distanceM != 0))
            {
                distanceM = distanceM / 1000;

                if (!Parent.IsDPNCheck)
                {
                    // Latencies must be strictly positive, which also keeps the divisor from being
                    // zero.
                    if (!Double.IsNaN(Onset) && Onset > 0)
                    {
                        double msOnset = Onset / 1000.0f;
                        cvOnset = distanceM / msOnset;
                    }

                    if (!Double.IsNaN(NegativePeak) && NegativePeak > 0)
                    {
                        double msNegPeak = NegativePeak / 1000.0f;
                        cvNegPeak = distanceM / msNegPeak;
                    }
                }
                else
                {
                    // Without a positive amplitude, screening mode clears both the onset CV and
                    // the reported CV.
                    if (Single.IsNaN(AmpPeakToPeak) || (AmpPeakToPeak <= 0))
                    {
                        CvOnset = Single.NaN;
                        ReportCV = Single.NaN;
                    }

                    else
                    {
                        float cv = CalcDPNCheckCV(SRDistance, Onset);
                        // The new value rounded to nearest is compared with the stored value
                        // truncated: a new 49.6 gives 50 and a stored 50.2 gives 50, so 50.2 is
                        // kept. CalcDPNCheckCV has already written ReportCV before this check.
                        if ((int)(cv + 0.5f) != (int)CvOnset)
                            CvOnset = cv;
                    }
                }
            }

            if (!Parent.IsDPNCheck)
            {
                // In normal mode both velocities are written on every pass, as NaN when their
                // inputs were missing.
                CvOnset = (float)cvOnset;
                CvNegPeak = (float)cvNegPeak;
            }
        }


        // for hard-coded formulas
        static float[] tempCorrectV2_1 = { 1, 1.02f, 1.041f, 1.063f, 1.084f, 1.107f, 1.129f, 1.152f, 1.176f, 1.2f };

        /// <summary>
        /// Bit in the exam Settings.SensoryParams that CalcDPNCheckCV tests to choose where the raw
        /// distance-over-latency value is stored.
        /// </summary>
        private const int DpnLatency20Flag = 0x80;

        /// <summary>
        /// Returns the screening onset CV. The result is NaN when the latency is missing, the
        /// amplitude is below 1.5, or the temperature is missing; when FwMajorRev is below 2, a
        /// temperature below 23 also gives NaN. Unless the flag bit is set, ReportCV receives the
        /// same result.
        /// </summary>
        private float CalcDPNCheckCV(float srDistance, float onsetLatency)
        {
            //    CV = distance (Shoulder to hand cm) / Latency(ms) + 1 (ms/°C) * (28°C - skin temperature in °C) 
            float TemperatureFactor = 1.0F;

            // ReportCV and CvSegOnset share storage, so clearing here also clears the segmental
            // value when no result is produced.
            float cvResult = ReportCV = float.NaN;

            // hard coded formula for FW v1
            if (!Single.IsNaN(onsetLatency) && !Single.IsNaN(AmpPeakToPeak) && (AmpPeakToPeak >= 1.5))
            {
                // 2.0 (12.29.15) - allow behavior to repeat
                // repeat calculation with DPN latency version 2.0
                // 1) cv0 = distance/latency
                // 2) onset = latency*cv0/60
                // 3) cv = distance/onset
                bool saveSegOnset = ((int)base.Parent.Parent.Settings.SensoryParams & DpnLatency20Flag) == DpnLatency20Flag;
                // With the flag set, the raw distance over latency goes into CvSegOnset, and so
                // into ReportCV, while the temperature-corrected value is only returned.
                if (saveSegOnset)   // 2.0 - save the wave onset
                    CvSegOnset = srDistance / onsetLatency;     // distance in m, latency in msec

                // set the card or wavefrom version here
                if (base.Parent.FwMajorRev >= 2)
                {
                    if (!Single.IsNaN(Temperature))
                    {
                        // Adds 1 for each degree below 28, limited to plus or minus 5. Distance
                        // 140, latency 3.5 and temperature 25 give 40 + 3 = 43; at 20 degrees the
                        // delta of 8 is limited to 5, giving 45.
                        float temperatureDelta = 28- Temperature;
                        if (temperatureDelta > 5)
                            temperatureDelta = 5;
                        else if (temperatureDelta < -5)
                            temperatureDelta = -5;

                        cvResult = srDistance / onsetLatency + 1F * temperatureDelta;
                        if (!saveSegOnset)
                            ReportCV = cvResult;
                    }
                }
                else
                {
                    if (!Single.IsNaN(Temperature) && Temperature >= 23)
                    {
                        if (Temperature < 30)
                        {
                            // At 27 degrees the index is (3 / 0.5) + 0.5 = 6.5, truncated to 6,
                            // for a factor of 1.129, so 140 / 3.5 = 40 becomes about 45.2.
                            // Temperatures of 30 or more keep the factor at 1.
                            int ndx = (int)(((30 - Temperature) / 0.5) + 0.5);
                            // At 23 degrees the index works out to 14, so it is limited to the
                            // last entry, 1.2.
                            if (ndx >= tempCorrectV2_1.Length)
                                ndx = tempCorrectV2_1.Length - 1;
                            TemperatureFactor = tempCorrectV2_1[ndx];
                        }

                        cvResult = TemperatureFactor * srDistance / (onsetLatency + 0);     // distance in m, latency in msec
                        if (!saveSegOnset)
                            ReportCV = cvResult;
                    }
                }
            }
            return cvResult;
        }


        // Segmental CV only exists for Sural (SAi) and Peroneal(MPi + SPi) nerve setups. 
        // - stim site = toStimLocation for one segment
        // - stim site = stimLocation for other segment
        private void UpdateSegmentalCv()
        {
            if (!Parent.IsDPNCheck)
            {
                // Computes this record's segmental CV from its onset and the onset of the
                // RecordGroup test stimulated at ToStimLocation, over SegDistance. A
                // ToStimLocation of 0 means no segment is set up, and without a match CvSegOnset
                // becomes NaN. Screening studies skip the whole method.
                StimLocale stLoc = StimLocation;
                StimLocale toStLoc = ToStimLocation;
                float dist = SegDistance;
                bool segmentFnd = false;

                // RecordGroup leaves out this record's own stim site, so the partner test is
                // always stimulated at a different site.
                List<SensoryContainer> related = RecordGroup;   // related locations to search
                if (!Double.IsNaN(dist) && (toStLoc != 0) && related != null && related.Count > 0)
                {
                    foreach (SensoryContainer cont in related)
                    {
                        if (cont.StimLocation == toStLoc)
                        {
                            // This record's onset is passed as lat1 and the partner's as lat2.
                            CvSegOnset = GetCv(Onset, cont.Onset, dist);
                            segmentFnd = true;
                            break;
                        }
                    }
                }
                if (!segmentFnd)
                    CvSegOnset = Single.NaN;

                // update related 
                if (related != null && related.Count > 0)
                {
                    // Also refreshes the first test in the collection on the same nerve, limb and
                    // detect site whose ToStimLocation is this stim site, using this onset as its
                    // second latency. This runs only when RecordGroup is not empty.
                    foreach (SensoryContainer cont in Parent.SensoryCollection)
                    {
                        if (stLoc == cont.ToStimLocation && cont.Nerve == Nerve && cont.Limb == Limb &&
                            cont.DetectLocation == DetectLocation)
                        {
                            cont.CvSegOnset = GetCv(cont.Onset, Onset,
                                cont.SegDistance);
                            break;
                        }
                    }
                }
            }
        }

        public virtual float GetCv(float lat1, float lat2, float segDistance)
        {
            // Latencies are converted from milliseconds to seconds and the distance is divided by
            // 1000. lat1 5.0, lat2 3.0 and a distance of 100 give 0.1 / 0.002 = 50. Any NaN input
            // or a zero distance gives NaN.
            float cv = float.NaN;

            // moved out for shared function reuse
            if (!Single.IsNaN(lat1) &&
                !Single.IsNaN(lat2) &&
                !Double.IsNaN(segDistance) && (segDistance != 0))
            {
                // ms -> s 
                float seg = lat1 / 1000 - lat2 / 1000;
                cv = (segDistance / 1000) / seg;
            }
            return (cv);
        }

        public virtual double GetVoltage(double timeValue)
        {
            // Scans the time samples in order, so they are expected to rise. An exact time match
            // returns that sample; otherwise the first later sample and the one before it are
            // linearly interpolated. Times 1.0 and 1.2 with voltages 10 and 20, looked up at 1.05,
            // give a fraction of 0.25 and 12.5. A time before the first sample returns the first
            // voltage. A time after the last sample, a NaN time or missing arrays give NaN.
            double resultV = double.NaN;
            if (wvSamples.Msec != null && wvSamples.Volts != null && !Double.IsNaN(timeValue))
            {
                for (int i = 0; i < wvSamples.Msec.Length; i++)
                {
                    // matches
                    if (wvSamples.Msec[i] == timeValue)
                    {
                        resultV = wvSamples.Volts[i];
                        break;
                    }

                    // pass 
                    if (wvSamples.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            // 2 point interpolation of value
                            int previousNdx = i - 1;

                            // determine delta1 and delta 2 for next and previous
                            float difX = wvSamples.Msec[i] - wvSamples.Msec[previousNdx];

                            double percentage = (timeValue - wvSamples.Msec[previousNdx]) / difX;

                            float difY = wvSamples.Volts[i] - wvSamples.Volts[previousNdx];

                            resultV = wvSamples.Volts[previousNdx] + (difY * percentage);

                        }
                        else
                        {
                            // super early latency?  Just return first value
                            resultV = wvSamples.Volts[0];
                        }
                        break;
                    }
                }
            }

            return (resultV);
        }

        public virtual double GetVoltage(double timeValue, Waveform wvFrm)
        {
            // Same lookup and interpolation as the single-argument overload, applied to the given
            // waveform instead of this container's samples; wvFrm must be non-null.
            double resultV = double.NaN;
            if (wvFrm.Msec != null && wvFrm.Volts != null && !Double.IsNaN(timeValue))
            {
                for (int i = 0; i < wvFrm.Msec.Length; i++)
                {
                    // matches
                    if (wvFrm.Msec[i] == timeValue)
                    {
                        resultV = wvFrm.Volts[i];
                        break;
                    }

                    // pass 
                    if (wvFrm.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            // 2 point interpolation of value
                            int previousNdx = i - 1;

                            // determine delta1 and delta 2 for next and previous
                            float difX = wvFrm.Msec[i] - wvFrm.Msec[previousNdx];

                            double percentage = (timeValue - wvFrm.Msec[previousNdx]) / difX;

                            float difY = wvFrm.Volts[i] - wvFrm.Volts[previousNdx];

                            resultV = wvFrm.Volts[previousNdx] + (difY * percentage);
                        }
                        else
                        {
                            // super early latency?  Just return first value
                            resultV = wvFrm.Volts[0];
                        }
                        break;
                    }
                }
            }

            return (resultV);
        }

        /// <summary>
        /// Find the closest voltage match (within a fraction of a sample is an exact match)
        /// Return:
        /// - matching index, or
        /// - 0 if not found
        /// </summary>
        /// <param name="timeValue"></param>
        /// <returns></returns>
        public virtual int GetTimeSampleIndex(double timeValue)
        {
            // Picks the nearer of the two samples around the time, and a fraction of 0.5 or more
            // goes to the later one: times 1.0 and 1.2 looked up at 1.1 give 0.5 and the later
            // index. A time before the first sample or after the last, a NaN time or no samples
            // also give 0, so 0 does not by itself mean a match at the first sample.
            int sampleNdx = 0;
            if (wvSamples.Msec != null && !Double.IsNaN(timeValue))
            {
                for (int i = 0; i < wvSamples.Msec.Length; i++)
                {
                    // matches
                    if (wvSamples.Msec[i] == timeValue)
                    {
                        sampleNdx = i;
                        break;
                    }

                    // pass 
                    if (wvSamples.Msec[i] > timeValue)
                    {
                        if (i > 0)
                        {
                            // 2 point interpolation of value
                            int previousNdx = i - 1;

                            // determine delta1 and delta 2 for next and previous
                            float difX = wvSamples.Msec[i] - wvSamples.Msec[previousNdx];

                            double percentage = (timeValue - wvSamples.Msec[previousNdx]) / difX;
                            if (percentage >= .5)
                                sampleNdx = i;
                            else
                                sampleNdx = previousNdx;
                        }

                        break;
                    }
                }
            }

            return (sampleNdx);
        }


        /// <summary>
        /// Normally, these values are in sequential order.  Nevertheless, sometimes
        /// a corruption in the database appears where secondary results are found before
        /// the primary results.  The following routine will seek out the best
        /// candidate for the specified parameters
        /// </summary>
        /// <param name="nerve"></param>
        /// <param name="side"></param>
        /// <param name="stimSite"></param>
        /// <param name="recordSite"></param>
        /// <returns></returns>
        public SensoryContainer FindBestTest(Nerve nerve, Limb side, StimLocale stimSite, DetectLocale recordSite)
        {
            // Returns the last matching test in SensoryCollection without the
            // SupramaximalAmplitude flag, or the last match overall if every match has that flag,
            // or null if nothing matches. Matches that are flagged, unflagged, then flagged, in
            // that order, give the unflagged test. The result can be this record itself.
            SensoryContainer resultTest = null;

            // look for relevant tests
            foreach (SensoryContainer test in Parent.SensoryCollection)
            {
                if (test.Nerve == nerve && test.Limb == side &&
                     test.StimLocation == stimSite && test.DetectLocation == recordSite)
                {
                    // Primary is a special case, but any will to, in the worst case,
                    // pass, which should not be a valid test
                    if (null == resultTest)        // first one
                        resultTest = test;

                    else if ((resultTest.Flags & EndUsersFlags.SupramaximalAmplitude)
                                        != (EndUsersFlags.SupramaximalAmplitude)
                            && (test.Flags & EndUsersFlags.SupramaximalAmplitude)
                                        != (EndUsersFlags.SupramaximalAmplitude))
                        resultTest = test;
                    else if ((resultTest.Flags & EndUsersFlags.SupramaximalAmplitude)
                                        == (EndUsersFlags.SupramaximalAmplitude))
                        resultTest = test;
                }
            }

            return (resultTest);
        }

        #region IContainerModality members

        /// <summary>
        /// These explicit members expose the base record's values; through the interface, Tid,
        /// StimLocation and DetectLocation are read-only, while Timestamp and WaveResultStatus can
        /// be set.
        /// </summary>
        UInt64 IContainerModality.Tid
        {
            get { return Tid; }
        }

        Byte[] IContainerModality.Timestamp
        {
            get { return Timestamp; }
            set { Timestamp = value; }
        }

        StimLocale IContainerModality.StimLocation
        {
            get { return StimLocation; }
        }

        DetectLocale IContainerModality.DetectLocation
        {
            get { return DetectLocation; }
        }

        WaveResultsStatus IContainerModality.WaveResultStatus
        {
            get { return WaveResultStatus; }
            set { WaveResultStatus = value; }
        }

        #endregion
    }
}
