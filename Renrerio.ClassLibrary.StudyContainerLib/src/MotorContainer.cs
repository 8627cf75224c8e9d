/*
 * Builds an editable motor study record from a stored record and at most one waveform record. It
 * recomputes amplitude, duration, area and segmental conduction velocity whenever a property
 * change is reported. The constructor copies the base fields, reduces the limb side to Left or
 * Right, and copies the sample trace. Amplitude and area read the trace through GetVoltage and
 * GetTimeSampleIndex. Conduction velocity pairs this record with records of the same nerve, limb
 * and detection site in the parent StudyContainer's MotorCollection, chosen through RecordGroup
 * and FindBestTest. It also rewrites the CvOnset of the record that points back to this record's
 * stimulation site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Renrerio.DataContracts;


namespace Renrerio.ClassLibrary.StudyContainerLib
{
    public class MotorContainer : StudyMotorRecord, IContainerModality, INotifyPropertyChanged
    {
        private bool isDirty;
        private Limb limb;
        private Nerve nerve;
        private DateTime testDate;
        /// <summary>
        /// The sampling period stays zero when no waveform record was given. UpdateArea multiplies
        /// by it.
        /// </summary>
        private double samplingPeriod;

        /// <summary>
        /// This is never null after construction. Its Msec and Volts stay null when no waveform
        /// record was given, so GetVoltage returns NaN and GetTimeSampleIndex returns 0.
        /// </summary>
        protected Waveform wvSamples;

        /// <summary>
        /// Assigns the all properties of a source MotorRecord to a destination MotorRecord.
        /// </summary>
        /// <param name="source">The original MotorRecord to copy from.</param>
        /// <param name="dest">The destinationed MotorRecord to copy to.</param>
        public static void Copy(StudyMotorRecord source, StudyMotorRecord dest)
        {

            // dest.Parent is the base segment record, because dest is typed as the base record.
            // Timestamp is assigned by reference, so source and dest share the array.
            dest.StudyId = source.StudyId;
            dest.Parent = source.Parent;
            dest.Tid = source.Tid;
            dest.StimLocation = source.StimLocation;
            dest.DetectLocation = source.DetectLocation;
            dest.ToStimLocation = source.ToStimLocation;

            dest.SegDistance = source.SegDistance;
            dest.SRDistance = source.SRDistance;
            dest.Temperature = source.Temperature;
            dest.WaveResultStatus = source.WaveResultStatus;

            dest.Onset = source.Onset;
            dest.UpPeak = source.UpPeak;
            dest.UpPeakEnd = source.UpPeakEnd;
            dest.Amplitude = source.Amplitude;
            dest.Duration = source.Duration;
            dest.Area = source.Area;
            dest.CvOnset = source.CvOnset;
            dest.Flags = source.Flags;

            dest.Timestamp = source.Timestamp;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <param name="source"> Motor record to assign new object too.</param>
        public MotorContainer(StudyMotorRecord source, StudyWaveformRecord waveRecord, StudyContainer parentObj)
        {
            // Copy runs while isUpdatingParams still holds its initial true, so nothing is
            // recomputed while the fields are copied.
            Copy(source, this);

            // source.Parent and its own Parent must be non-null.
            testDate = source.Parent.Parent.TestDate;
            nerve = source.Parent.Nerve;

            // Only the side is kept: left leg and arm map to Left, right leg and arm to Right. Any other
            // value defaults to Left.
            switch (source.Parent.LimbSide)
            {
                case LimbSide.LeftLeg: limb = Limb.Left; break;
                case LimbSide.LeftArm: limb = Limb.Left; break;
                case LimbSide.RightLeg: limb = Limb.Right; break;
                case LimbSide.RightArm: limb = Limb.Right; break;
                default: limb = Limb.Left; break;
            }


            // The Waveform is created even without a waveform record, so the sample accessors and
            // the voltage lookups never read through a null trace object.
            wvSamples = new Waveform();
            if (waveRecord != null)
            {
                // Samples go into new arrays, so later edits to the trace do not alter the
                // record's arrays.
                wvSamples.Volts = new float[waveRecord.YSamples.Length];
                waveRecord.YSamples.CopyTo(wvSamples.Volts, 0);
                wvSamples.Msec = new float[waveRecord.XSamples.Length];
                waveRecord.XSamples.CopyTo(wvSamples.Msec, 0);
                // The trace's Valid flag follows the record's usage state: it is set for Normal
                // and cleared otherwise.
                if ((waveRecord.UsageState == StudyWaveformRecord.States.Normal))
                {
                    wvSamples.Flags |= FwaveFlags.Valid;
                }
                else if ((wvSamples.Flags & FwaveFlags.Valid) == FwaveFlags.Valid)
                {
                    wvSamples.Flags ^= FwaveFlags.Valid;
                }
                wvSamples.Latency = waveRecord.CursorX1;
                samplingPeriod = waveRecord.SamplingPeriod;
            }

            // This sets the StudyContainer property declared in this class; the base segment
            // record stays reachable through NctStudySegmentRecord. It must be set before any
            // recomputation, because RecordGroup and FindBestTest read Parent.MotorCollection.
            Parent = parentObj;
            // Dirty state left by construction is cleared first, and recomputation is enabled
            // after that. The derived values copied from source stay as stored until the first
            // OnPropertyChanged.
            isDirty = false;
            isUpdatingParams = false;

        }

        public Limb Limb
        {
            get { return limb; }
        }

        public Nerve Nerve
        {
            get { return nerve; }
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


        public StudyContainer Parent { get; set; }

        /// <summary>
        /// This reflects only this record's own flag. There are no child items to combine.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return (isDirty);
            }
            set { isDirty = value; }
        }

        public StudyNctSegmentRecord NctStudySegmentRecord
        {
            get { return base.Parent; }
            set { base.Parent = value; }
        }
        /// <summary>
        /// Collects, for each stimulation site other than this record's, one record with the same
        /// nerve, limb and detection site. A site already in the list is skipped; otherwise
        /// FindBestTest picks the preferred record at that site. For example, sites A (this
        /// record), B, B and C give a list with one B and one C, in MotorCollection order. The list
        /// is built fresh on every read, and Parent must be set.
        /// </summary>
        public List<MotorContainer> RecordGroup
        {
            get
            {
                List<MotorContainer> groupList = new List<MotorContainer>();

                //using the current record's nerve and limb sourse search parent container motor collection
                foreach (MotorContainer motorRecord in Parent.MotorCollection)
                {
                    bool keep = true;
                    //filter for repeated nerve,limb,detect record location, different stimulation stim location
                    if (!(motorRecord == this))
                        if (motorRecord.Nerve == Nerve)
                            if (motorRecord.Limb == Limb)
                                if (motorRecord.DetectLocation == DetectLocation)
                                    if (motorRecord.StimLocation != StimLocation)
                                    {
                                        if (groupList.Count > 0)
                                        {
                                            foreach (MotorContainer record in groupList)
                                            {
                                                //filter for repeated stim, detect record locations
                                                if ((motorRecord == record) || (motorRecord.StimLocation == record.StimLocation))
                                                {
                                                    keep = false;
                                                    break;
                                                }
                                            }
                                        }
                                        //for the only the keepers
                                        if (keep)
                                        {
                                            //search parent concainer for the other motor records
                                            MotorContainer motor = FindBestTest(motorRecord.Nerve, motorRecord.Limb, motorRecord.StimLocation, motorRecord.DetectLocation);
                                            // FindBestTest may return a different record at the
                                            // same site than motorRecord. Only a null result adds
                                            // nothing.
                                            if (motor != null)
                                                groupList.Add(motor);

                                        }
                                    }
                }

                return groupList;
            }
        }


        /// <summary>
        /// Segmental conduction velocity reads the Onset of this record and of its group, not the
        /// amplitude, duration or area computed before it.
        /// </summary>
        protected virtual void UpdateParams()
        {
            if (isUpdatingParams == false)
            {
                isUpdatingParams = true;
                UpdateAmplitude();
                UpdateDuration();
                UpdateArea();
                UpdateSegmentalCv();
                isUpdatingParams = false;
            }
        }

        /// <summary>
        /// The dirty flag is set before recomputing. Listeners are notified only after the derived
        /// values are updated.
        /// </summary>
        public override void OnPropertyChanged(PropertyChangedEventArgs e)
        {

            isDirty = true;
            UpdateParams();

            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }


        /// <summary>
        /// Starts true to suppress recomputation until the constructor clears it. While
        /// UpdateParams runs it is true again, which blocks a nested run if the derived setters
        /// report changes.
        /// </summary>
        private bool isUpdatingParams = true;

        /// <summary>
        /// Amplitude is the voltage at UpPeak minus the voltage at Onset, scaled by 1000. With
        /// 0.0010 at onset and 0.0052 at peak, the result is 4.2. A NaN or negative Onset or UpPeak
        /// gives NaN, and so does a marker past the end of the trace.
        /// </summary>
        private void UpdateAmplitude()
        {
            float amplitude = float.NaN;
            if (!(float.IsNaN(Onset)) && (Onset >= 0) && !(float.IsNaN(UpPeak)) && (UpPeak >= 0))
            {
                double onsetV = GetVoltage(Onset);
                amplitude = (float)((GetVoltage(UpPeak) - onsetV) * 1000);
            }
            Amplitude = amplitude;
        }

        /// <summary>
        /// Duration is UpPeakEnd minus Onset. Either marker being NaN or negative gives NaN, and a
        /// peak end before onset gives a negative duration.
        /// </summary>
        private void UpdateDuration()
        {
            if (!(float.IsNaN(Onset)) && (Onset >= 0) && !(float.IsNaN(UpPeakEnd)) && (UpPeakEnd >= 0))
            {
                Duration = UpPeakEnd - Onset;
            }
            else
            {
                Duration = float.NaN;
            }
        }

        /// <summary>
        /// Area sums each voltage sample from the Onset index up to, but not including, the
        /// UpPeakEnd index. Each sample is scaled by 1000 and by the sampling period. For indices
        /// 10 and 13, it adds samples 10, 11 and 12. If the end index is not after the onset index,
        /// the sum stays 0. Missing markers or a missing trace give NaN.
        /// </summary>
        private void UpdateArea()
        {
            float area = float.NaN;
            if ((TimeSamples != null) && !(float.IsNaN(Onset)) && (Onset >= 0) && !(float.IsNaN(UpPeakEnd)) && (UpPeakEnd >= 0))
            {
                int onsetIdx = GetTimeSampleIndex(Onset);
                int upPeakEndIdx = GetTimeSampleIndex(UpPeakEnd);
                area = 0;
                for (int i = onsetIdx; (i < upPeakEndIdx); i++)
                {
                    area += ((VoltSamples[i]) * 1000 * (float)(SamplingPeriod));
                }
            }
            Area = area;
        }

        /// <summary>
        /// Recomputes this record's CvOnset against the group record at ToStimLocation. It then
        /// recomputes the CvOnset of the group record whose ToStimLocation is this record's site. A
        /// ToStimLocation of 0, a NaN SegDistance, an empty group or no record at that site leaves
        /// this record's CvOnset NaN.
        /// </summary>
        private void UpdateSegmentalCv()
        {
            StimLocale stim = StimLocation;
            StimLocale stim2 = ToStimLocation;
            float segDistance = SegDistance;
            bool found = false;
            // The group is read once, so both passes use the same list.
            List<MotorContainer> gRecords = RecordGroup;
            // Get Onset latency of this record.

            // Get Onset latency of proximal record to this record.
            // Calculate CV and set CvOnset field.
            if ((!(double.IsNaN(segDistance)) && stim2 != 0 && gRecords != null && gRecords.Count > 0))
            {
                foreach (MotorContainer record in gRecords)
                {
                    if (record.StimLocation == stim2)
                    {
                        // The arguments are this record's Onset, then the partner's Onset, then
                        // this record's SegDistance.
                        CvOnset = GetCv(Onset, record.Onset, segDistance);
                        found = true;
                        break;
                    }
                }
            }
            if (found == false)
            {
                CvOnset = float.NaN;
            }

            // Update the distal cv record
            // Get Onset latency of this record.
            // Get Onset latency of distal record to this record.
            // Calculate CV and set CvOnset field.
            if (gRecords != null && gRecords.Count > 0)
            {
                // Searches only the group (same nerve, limb and detection site) and updates only
                // the first match.
                foreach (MotorContainer record in gRecords)
                {
                    if ((stim == record.ToStimLocation))
                    {
                        // The partner's value uses the partner's own Onset first and its own
                        // SegDistance. This mirrors the first pass as seen from that record's
                        // side.
                        record.CvOnset = GetCv(record.Onset, Onset, record.SegDistance);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Divides the segment distance by the latency difference, after dividing each by 1000. For
        /// a distance of 250 and latencies 8 and 4, the result is 0.25 / 0.004 = 62.5. The sign
        /// follows lat1 - lat2, and equal latencies give an infinity in float arithmetic. Any NaN
        /// input or a zero distance gives NaN.
        /// </summary>
        public virtual float GetCv(float lat1, float lat2, float segDistance)
        {
            float cv = float.NaN;
            if (!(float.IsNaN(lat1)) && !(float.IsNaN(lat2)) && !(double.IsNaN(segDistance)) && (segDistance != 0))
            {
                cv = (segDistance / 1000 / ((lat1 / 1000) - (lat2 / 1000)));
            }
            return (cv);
        }

        /// <summary>
        /// Interpolates this record's trace linearly. An exact hit returns that sample; otherwise
        /// the result is interpolated between the neighbouring samples. For Msec {0, 1, 2} and
        /// Volts {0, 10, 30}, time 0.5 gives 5. A time before the first sample returns Volts[0],
        /// and a time past the last returns NaN.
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
        /// Performs the same lookup on the given waveform instead of this record's trace.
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
        /// Returns the nearest sample index, rounding halfway up. A time before the first sample,
        /// past the last sample, or NaN gives 0, so UpdateArea treats such a marker as index 0.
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

        /// <summary>
        /// Scans MotorCollection in order for records with the given nerve, limb, stimulation site
        /// and detection site. The first match is taken. Each later match replaces the current pick
        /// unless the pick lacks SupramaximalAmplitude and the candidate has it. For example,
        /// flagged A, unflagged B and flagged C return B: B replaces flagged A, and C cannot
        /// replace unflagged B. Returns null when nothing matches.
        /// </summary>
        public MotorContainer FindBestTest(Nerve nerve, Limb side, StimLocale stimSite, DetectLocale recordSite)
        {
            MotorContainer theMotorRecord = null;

            foreach (MotorContainer motorContainerRecord in Parent.MotorCollection)
            {
                if (motorContainerRecord.Nerve == nerve && motorContainerRecord.Limb == side && motorContainerRecord.StimLocation == stimSite && motorContainerRecord.DetectLocation == recordSite)
                {
                    if (theMotorRecord == null)
                    {
                        theMotorRecord = motorContainerRecord;
                    }
                    else if ((theMotorRecord.Flags & EndUsersFlags.SupramaximalAmplitude) != EndUsersFlags.SupramaximalAmplitude && (motorContainerRecord.Flags & EndUsersFlags.SupramaximalAmplitude) != EndUsersFlags.SupramaximalAmplitude)
                    {
                        theMotorRecord = motorContainerRecord;
                    }
                    else if ((theMotorRecord.Flags & EndUsersFlags.SupramaximalAmplitude) == EndUsersFlags.SupramaximalAmplitude)
                    {
                        theMotorRecord = motorContainerRecord;
                    }
                }
            }
            return theMotorRecord;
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
