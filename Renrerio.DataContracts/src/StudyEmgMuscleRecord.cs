/*
 * Holds the capture settings for one EMG muscle recording in a study: the study, side and muscle
 * it belongs to, numbering fields, end-user flags, sampling period, per-division scales, and
 * filter and trigger settings. Each setter stores its value, then raises PropertyChanged named
 * after the property, with no validation or range check. The class does not list
 * INotifyPropertyChanged, so listeners must subscribe through this type's own event.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Renrerio.DataContracts
{
	[DataContract]
	public class StudyEmgMuscleRecord
	{
		/// <summary>
		/// Virtual, so a derived record can override the event or the raiser. Handlers run
		/// synchronously inside each setter call.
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
		private Limb side;
		[DataMember]
		public Limb Side
		{	get{ return side; }
			set { side = value; OnPropertyChanged(new PropertyChangedEventArgs("Side")); }
		}
		private int muscleId;
		[DataMember]
		public int MuscleId
		{ get{ return muscleId; }
			set { muscleId = value; OnPropertyChanged(new PropertyChangedEventArgs("MuscleId")); }
		}
		/// <summary>
		/// Tid is an unsigned 64-bit value. ObservationNbr and SnapshotNbr below are signed shorts,
		/// so they top out at 32,767.
		/// </summary>
		private ulong tid;
		[DataMember]
		public ulong Tid
		{	get{ return tid; }
			set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
		}
		private short observationNbr;
		[DataMember]
		public short ObservationNbr
		{	get{ return observationNbr; }
			set { observationNbr = value; OnPropertyChanged(new PropertyChangedEventArgs("ObservationNbr")); }
		}
		private short snapshotNbr;
		[DataMember]
		public short SnapshotNbr
		{	get{ return snapshotNbr; }
			set { snapshotNbr = value; OnPropertyChanged(new PropertyChangedEventArgs("SnapshotNbr")); }
		}
		private EndUsersFlags flags;
		[DataMember]
		public EndUsersFlags Flags
		{	get{ return flags; }
			set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
		}
		private float samplingPeriod;
		[DataMember]
		public float SamplingPeriod
		{	get{ return samplingPeriod; }
			set { samplingPeriod = value; OnPropertyChanged(new PropertyChangedEventArgs("SamplingPeriod")); }
		}
		private float voltPerDiv;
		[DataMember]
		public float VoltPerDiv
		{	get{ return voltPerDiv; }
			set { voltPerDiv = value; OnPropertyChanged(new PropertyChangedEventArgs("VoltPerDiv")); }
		}
		private float secPerDiv;
		[DataMember]
		public float SecPerDiv
		{	get{ return secPerDiv; }
			set { secPerDiv = value; OnPropertyChanged(new PropertyChangedEventArgs("SecPerDiv")); }	
		}
		/// <summary>
		/// FilterMode and TriggerMode are raw bytes. Any value from 0 to 255 is accepted, and none
		/// is mapped to a named mode here.
		/// </summary>
		private byte filterMode;
		[DataMember]
		public byte FilterMode
		{	get{ return filterMode; }
			set { filterMode = value; OnPropertyChanged(new PropertyChangedEventArgs("FilterMode")); }
		}
		private byte triggerMode;
		[DataMember]
		public byte TriggerMode
		{	get{ return triggerMode; }
			set { triggerMode = value; OnPropertyChanged(new PropertyChangedEventArgs("TriggerMode")); }
		}
		private float triggerPosition;
		[DataMember]
		public float TriggerPosition
		{	get{ return triggerPosition; }
			set { triggerPosition = value; OnPropertyChanged(new PropertyChangedEventArgs("TriggerPosition")); }
		}
		private float triggerLevel;
		[DataMember]
		public float TriggerLevel
		{	get{ return triggerLevel; }
			set { triggerLevel = value; OnPropertyChanged(new PropertyChangedEventArgs("TriggerLevel")); }
		}	
		/// <summary>
		/// Only the array reference is stored, so writing into the same array later raises no
		/// event.
		/// </summary>
		private byte[] timestamp;
		[DataMember]
		public byte[] Timestamp
		{
			get { return timestamp; }
			set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp"));}
		}
		
	}
}
