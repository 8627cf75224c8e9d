/*
 * Stores one motor result of a segment as a serializable data contract: study and device
 * identifiers, stimulation and detection locations, status values, temperature, distance values,
 * wave measurements from Onset through Area, and CvOnset. Each setter assigns the value and then
 * calls OnPropertyChanged with the property's name, without first checking for a change. Parent
 * refers to the StudyNctSegmentRecord holding this object in MotorRecord. That link is set on each
 * side separately.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
    /// <summary>
    /// Holds motor results of a given segment of the Study
    /// </summary>
    [DataContract]
    public class StudyMotorRecord
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public StudyMotorRecord()
        {
        }

        /// <summary>
        /// Passes this record as sender to attached handlers, and skips the call when there are
        /// none.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        #region Data Members

        int studyId;
        /// <summary>
        /// JHealth Study in which this wave was included
        /// </summary>
        [DataMember]
        public int StudyId
        {
            get { return studyId; }
            // There is no equality check, so repeated writes of the same id each raise StudyId.
            set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
        }

        /// <summary>
        /// Assigning Parent leaves that segment's MotorRecord untouched, so callers set both ends.
        /// </summary>
        StudyNctSegmentRecord parent;
        [DataMember]
        public StudyNctSegmentRecord Parent
        {
            get { return parent; }
            set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
        }

        /// <summary>
        /// A 64-bit unsigned value that is 0 until assigned.
        /// </summary>
        ulong tid;
        /// <summary>
        /// Unique identifier of the device 
        /// </summary>
        [DataMember]
        public ulong Tid
        {
            get { return tid; }
            set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
        }
        StimLocale stimLocation;
        /// <summary>
        /// Three valued enumeration of Wrist, Ankle, Low Back.
        /// See StimLocale
        /// </summary>
        [DataMember]
        public StimLocale StimLocation
        {
            get { return stimLocation; }
            set { stimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("StimLocation")); }
        }

        DetectLocale detectLocation;
        /// <summary>
        /// Initialized to deteminate abductor digiti wuinti ankle versus wrist, otherwise zero
        /// See DetectLocale
        /// </summary>
        [DataMember]
        public DetectLocale DetectLocation
        {
            get { return detectLocation; }
            set { detectLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("DetectLocation")); }
        }
        EndUsersFlags flags;
        /// <summary>
        /// 0=invalid;  1=valid result, not reviewed; 2=valid result
        /// </summary>
        [DataMember]
        public EndUsersFlags Flags
        {
            get { return flags; }
            // Flags and WaveResultStatus are independent members, and setting one does not change
            // the other.
            set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
        }
        WaveResultsStatus wvResultStatus;
        [DataMember]
        public WaveResultsStatus WaveResultStatus
        {
            get { return wvResultStatus; }
            set { wvResultStatus = value; OnPropertyChanged(new PropertyChangedEventArgs("WaveResultStatus")); }
        }

        // temperature parameters

        float temperature;
        /// <summary>
        /// Temperature of the segment where the CMAP is, may be zero
        /// </summary>
        [DataMember]
        public float Temperature
        {
            get { return temperature; }
            set { temperature = value; OnPropertyChanged(new PropertyChangedEventArgs("Temperature")); }
        }

        // SRCV calculated parameters

        StimLocale toStimLocation;
        /// <summary>
        /// To be used in SRCVs, may be zero
        /// </summary>
        [DataMember]
        public StimLocale ToStimLocation
        {
            get { return toStimLocation; }
            set { toStimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("ToStimLocation")); }
        }
        /// <summary>
        /// SRDistance and SegDistance are stored exactly as given. Nothing here derives them from
        /// the stimulation locations.
        /// </summary>
        float srDistance;
        [DataMember]
        public float SRDistance
        {
            get { return srDistance; }
            set { srDistance = value; OnPropertyChanged(new PropertyChangedEventArgs("SRDistance")); }
        }

        float segDistance;
        [DataMember]
        public float SegDistance
        {
            get { return segDistance; }
            set { segDistance = value; OnPropertyChanged(new PropertyChangedEventArgs("SegDistance")); }
        }

        #endregion Data Members

        byte[] timestamp;
        [DataMember]
        public byte[] Timestamp
        {
            get { return timestamp; }
            // Replacing the array raises Timestamp. Changing its bytes in place does not, because
            // only the reference is held.
            set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp")); }
        }

        // waveform data parameters
        float onset;
        /// <summary>
        /// Onset, UpPeak, UpPeakEnd, Duration, Amplitude and Area are independent floats that
        /// default to 0. Nothing here ties them together or checks their order.
        /// </summary>
        [DataMember]
        public float Onset
        {
            get { return onset; }
            set { onset = value; OnPropertyChanged(new PropertyChangedEventArgs("Onset")); }
        }
        float upPeak;
        [DataMember]
        public float UpPeak
        {
            get { return upPeak; }
            set { upPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("UpPeak")); }
        }
        float upPeakEnd;
        [DataMember]
        public float UpPeakEnd
        {
            get { return upPeakEnd; }
            set { upPeakEnd = value; OnPropertyChanged(new PropertyChangedEventArgs("UpPeakEnd")); }
        }
        float duration;
        [DataMember]
        public float Duration
        {
            get { return duration; }
            set { duration = value; OnPropertyChanged(new PropertyChangedEventArgs("Duration")); }
        }
        float amplitude;
        [DataMember]
        public float Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("Amplitude")); }
        }
        float area;
        [DataMember]
        public float Area
        {
            get { return area; }
            set { area = value; OnPropertyChanged(new PropertyChangedEventArgs("Area")); }
        }

        /// <summary>
        /// Writing new Onset or SegDistance values leaves CvOnset as it was, so callers recompute
        /// and assign it themselves.
        /// </summary>
        float cvOnset;
        /// <summary>
        /// Conduction Velocity from distal to proximal. Not a waveform parameter. Calculation from scalar waveform parameters
        /// </summary>
        [DataMember]
        public float CvOnset
        {
            get { return cvOnset; }
            set { cvOnset = value; OnPropertyChanged(new PropertyChangedEventArgs("CvOnset")); }
        }
    }
}
