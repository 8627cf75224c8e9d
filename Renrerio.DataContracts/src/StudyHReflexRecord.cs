/*
 * Stores one H-reflex result as a serializable data contract: study and device identifiers,
 * stimulation and detection locations, status values, temperature, distance values, motor and H
 * wave latency, peak and amplitude values, and a list of feature records. Every setter stores its
 * value and then calls OnPropertyChanged with the property name, even when the value is unchanged,
 * so handlers see each write. Parent links back to the StudyNctSegmentRecord whose HReflexRecord
 * property holds this object. Neither side's setter updates the other side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
    /// <summary>
    /// Holds HReflex results of a given segment of the Study
    /// </summary>
    [DataContract]
    public class StudyHReflexRecord
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public StudyHReflexRecord()
        {
        }

        /// <summary>
        /// Forwards e to the attached handlers with this record as sender, and does nothing when
        /// none are attached. Each setter below calls it after storing its value.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        #region Data members

        int studyId;
        /// <summary>
        /// JHealth Study in which this wave was included
        /// </summary>
        [DataMember]
        public int StudyId
        {
            get { return studyId; }
            // There is no equality check, so writing the same id again still raises StudyId.
            set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
        }

        /// <summary>
        /// Setting this does not assign the record to the segment's HReflexRecord, so callers must
        /// wire both ends themselves.
        /// </summary>
        StudyNctSegmentRecord parent;
        [DataMember]
        public StudyNctSegmentRecord Parent
        {
            get { return parent; }
            set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
        }

        /// <summary>
        /// Covers the full 64-bit unsigned range, and 0 until set.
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
            set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
        }
        /// <summary>
        /// Kept independently of Flags, and nothing here derives one from the other.
        /// </summary>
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
        /// Stored as given. Nothing in this class computes it from StimLocation or ToStimLocation.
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

        #endregion Data members

        /// <summary>
        /// Replacing the array raises Timestamp. Editing its bytes in place does not, because the
        /// array is held by reference.
        /// </summary>
        byte[] timestamp;
        [DataMember]
        public byte[] Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp")); }
        }


        // waveform data parameter

        float motorLatency;
        /// <summary>
        /// The motor and H values are plain floats that stay 0 until set. Nothing here checks
        /// HLatency against MotorLatency or either amplitude against the other.
        /// </summary>
        [DataMember]
        public float MotorLatency
        {
            get { return motorLatency; }
            set { motorLatency = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorLatency")); }
        }
        float motorUpPeak;
        [DataMember]
        public float MotorUpPeak
        {
            get { return motorUpPeak; }
            set { motorUpPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorUpPeak")); }
        }
        float motorAmplitude;
        [DataMember]
        public float MotorAmplitude
        {
            get { return motorAmplitude; }
            set { motorAmplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorAmplitude")); }
        }

        float hLatency;
        [DataMember]
        public float HLatency
        {
            get { return hLatency; }
            set { hLatency = value; OnPropertyChanged(new PropertyChangedEventArgs("HLatency")); }
        }
        float hUpPeak;
        [DataMember]
        public float HUpPeak
        {
            get { return hUpPeak; }
            set { hUpPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("HUpPeak")); }
        }
        float hAmplitude;
        [DataMember]
        public float HAmplitude
        {
            get { return hAmplitude; }
            set { hAmplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("HAmplitude")); }
        }

        List<StudyHReflexFeatureRecord> features;
        /// <summary>
        /// Only replacing the whole list raises Features. Adding or removing items goes unnoticed.
        /// </summary>
        [DataMember]
        public List<StudyHReflexFeatureRecord> Features
        {
            get { return features; }
            set { features = value; OnPropertyChanged(new PropertyChangedEventArgs("Features")); }
        }
    }
}
