/*
 * Holds one longitudinal data point: a single ParamCode and its ParamValue for a TestDate, Nerve,
 * Limb and stimulation and detection site, together with the source product, its revision and the
 * result status. It has no StudyId or Parent, so each instance stands on its own. Every setter
 * stores its value and then raises PropertyChanged through OnPropertyChanged, whether or not the
 * value changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
    [DataContract]
    public class StudyLongitudinalRecord
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public StudyLongitudinalRecord()
        {
        }

        /// <summary>
        /// Does nothing when no handler is attached. Otherwise it passes this record as the sender.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        DateTime testDate;
        [DataMember]
        public DateTime TestDate
        {
            get { return testDate; }
            // Writing the same date again still raises TestDate, because no setter here compares
            // old and new values.
            set { testDate = value; OnPropertyChanged(new PropertyChangedEventArgs("TestDate")); }
        }

        Nerve nerve;
        [DataMember]
        public Nerve Nerve
        {
            get { return nerve; }
            set { nerve = value; OnPropertyChanged(new PropertyChangedEventArgs("Nerve")); }
        }

        Limb limb;
        [DataMember]
        public Limb Limb
        {
            get { return limb; }
            set { limb = value; OnPropertyChanged(new PropertyChangedEventArgs("Limb")); }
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

        /// <summary>
        /// Names the quantity that ParamValue holds. The two are set separately, and nothing checks
        /// that they stay consistent.
        /// </summary>
        ParamCode paramCode;
        [DataMember]
        public ParamCode ParamCode
        {
            get { return paramCode; }
            set { paramCode = value; OnPropertyChanged(new PropertyChangedEventArgs("ParamCode")); }
        }

        /// <summary>
        /// A bare float that defaults to 0. Its meaning comes from ParamCode.
        /// </summary>
        float paramValue;
        [DataMember]
        public float ParamValue
        {
            get { return paramValue; }
            set { paramValue = value; OnPropertyChanged(new PropertyChangedEventArgs("ParamValue")); }
        }
        ProductType source;
        [DataMember]
        public ProductType Source
        {
            get { return source; }
            set { source = value; OnPropertyChanged(new PropertyChangedEventArgs("Source")); }
        }
        /// <summary>
        /// A byte, so revisions run from 0 to 255.
        /// </summary>
        byte sourceRevision;
        [DataMember]
        public byte SourceRevision
        {
            get { return sourceRevision; }
            set { sourceRevision = value; OnPropertyChanged(new PropertyChangedEventArgs("SourceRevision")); }
        }
        /// <summary>
        /// Stored as given, and nothing in this class sets it from ParamValue.
        /// </summary>
        WaveResultsStatus resultStatus;
        [DataMember]
        public WaveResultsStatus ResultStatus
        {
            get { return resultStatus; }
            set { resultStatus = value; OnPropertyChanged(new PropertyChangedEventArgs("ResultStatus")); }
        }
    }
}
