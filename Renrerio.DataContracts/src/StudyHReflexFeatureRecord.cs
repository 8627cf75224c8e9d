/*
 * Holds the measured features of one wave within a parent StudyHReflexRecord: the study and parent
 * links, stimulation and detection sites, flags, wave number, the Motor* and H* latency, peak and
 * amplitude values, and two selection flags. Each setter stores its value, then raises
 * PropertyChanged named after the property, and no value is checked. The class does not list
 * INotifyPropertyChanged, so listeners subscribe through this type's event.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Renrerio.DataContracts
{
	[DataContract]
	public class StudyHReflexFeatureRecord
	{
		/// <summary>
		/// Virtual, so a derived record can override the event or the raiser. Each setter calls the
		/// raiser synchronously.
		/// </summary>
		public virtual event PropertyChangedEventHandler PropertyChanged; 
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        { 
			if( PropertyChanged != null)
				PropertyChanged(this,e);
        }

		private int studyId;
		[DataMember]
		public int StudyId
		{
			get{ return studyId; }
			set { studyId = value; OnPropertyChanged(new PropertyChangedEventArgs("StudyId")); }
		}
		/// <summary>
		/// Parent is a DataMember, so the parent record is serialized together with this one.
		/// </summary>
		private StudyHReflexRecord parent;
		[DataMember]
		public StudyHReflexRecord Parent
		{
			get { return parent; }
			set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
		}
		private ulong tid;
		[DataMember]
		public ulong Tid
		{
			get { return tid; }
			set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid"));}
		}
		private StimLocale stimLocation;
		[DataMember]
		public StimLocale StimLocation
		{
			get { return stimLocation; }
			set { stimLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("StimLocation"));}
		}
		private DetectLocale detectLocation;
		[DataMember]
		public DetectLocale DetectLocation
		{
			get { return detectLocation; }
			set { detectLocation = value; OnPropertyChanged(new PropertyChangedEventArgs("DetectLocation"));}
		}
		private EndUsersFlags flags;
		[DataMember]
		public EndUsersFlags Flags
		{
			get { return flags; }
			set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags"));}
		}
		/// <summary>
		/// WaveNbr is a byte, so wave numbers run from 0 to 255 and a larger count cannot be
		/// stored.
		/// </summary>
		private byte waveNbr;
		[DataMember]
		public byte WaveNbr
		{
			get { return waveNbr; }
			set { waveNbr = value;  OnPropertyChanged(new PropertyChangedEventArgs("WaveNbr")); }
		}
		/// <summary>
		/// The caller's array is stored by reference, so later writes into it raise no event.
		/// </summary>
		private byte[] timestamp;
		[DataMember]
		public byte[] Timestamp
		{
			get { return timestamp; }
			set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp"));}
		}

		private float motorLatency;
		[DataMember]
		public float MotorLatency
		{
			get { return motorLatency; }
			set { motorLatency = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorLatency"));}
		}
		private float motorUpPeak;
		[DataMember]
		public float MotorUpPeak
		{
			get { return motorUpPeak; }
			set { motorUpPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorUpPeak"));}
		}
		private float motorAmplitude;
		[DataMember]
		public float MotorAmplitude
		{
			get { return motorAmplitude; }
			set { motorAmplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("MotorAmplitude"));}
		}
		private float hLatency;
		[DataMember]
		public float HLatency
		{
			get { return hLatency; }
			set { hLatency = value; OnPropertyChanged(new PropertyChangedEventArgs("HLatency"));}
		}
		private float hUpPeak;
		[DataMember]
		public float HUpPeak
		{
			get { return hUpPeak; }
			set { hUpPeak = value; OnPropertyChanged(new PropertyChangedEventArgs("HUpPeak"));}
		}
		private float hAmplitude;
		[DataMember]
		public float HAmplitude
		{
			get { return hAmplitude; }
			set { hAmplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("HAmplitude"));}
		}
		/// <summary>
		/// The two selection flags are independent. Setting one neither clears the other nor
		/// touches the same flag on sibling records, so nothing here keeps a selection unique
		/// across the parent's records.
		/// </summary>
		private bool isSelectedMotor;
		[DataMember]
		public bool IsSelectedMotor
		{
			get { return isSelectedMotor; }
			set { isSelectedMotor = value; OnPropertyChanged(new PropertyChangedEventArgs("IsSelectedMotor"));}
		}
		private bool isSelectedHReflex;
		[DataMember]
		public bool IsSelectedHReflex
		{
			get { return isSelectedHReflex; }
			set { isSelectedHReflex = value; OnPropertyChanged(new PropertyChangedEventArgs("IsSelectedHReflex"));}
		}
	}
}
