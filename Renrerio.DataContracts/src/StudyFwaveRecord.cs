/*
 * Defines two types. ParamDef is a notifying pair of a ParamCode and a float value.
 * StudyFwaveRecord links a result to its study, its parent StudyNctSegmentRecord, its stimulation
 * and detection sites, flags and result status, and it carries summary latency fields and two
 * arrays of PropertyRecord synopses. In both types each setter stores the value, then raises
 * PropertyChanged named after the property.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
	[DataContract]
	public struct ParamDef : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every field, the event included, is assigned so the struct is fully initialized before
		/// the constructor returns. default(ParamDef) has a zero code, a zero value and no
		/// subscribers.
		/// </summary>
		public ParamDef(ParamCode paramCode, float paramValue)
		{
			this.paramCode = paramCode;
			this.paramValue = paramValue;
			this.PropertyChanged = null;
		}
		/// <summary>
		/// Because ParamDef is a struct, passing this as the sender boxes a copy. Setting a
		/// property on a copy, such as one returned by a property getter, changes only that copy.
		/// </summary>
		public void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}
		private ParamCode paramCode;
		[DataMember]
		public ParamCode ParamCode
		{
			get { return paramCode; }
			set { paramCode = value; OnPropertyChanged(new PropertyChangedEventArgs("ParamCode"));}
		}
		private float paramValue;
		[DataMember]
		public float ParamValue
		{
			get { return paramValue; }
			set { paramValue = value; OnPropertyChanged(new PropertyChangedEventArgs("ParamValue")); }
		}
	}
	/// <summary>
	/// This class does not list INotifyPropertyChanged, so listeners attach only through this
	/// type's event. The event is virtual so that derived records can override it.
	/// </summary>
	[DataContract]
	public class StudyFwaveRecord
	{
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
		/// As a DataMember, Parent is serialized along with this record, so sending one record also
		/// sends the segment record it points to.
		/// </summary>
		private StudyNctSegmentRecord parent;
		[DataMember]
		public StudyNctSegmentRecord Parent
		{
			get { return parent; }
			set { parent = value; OnPropertyChanged(new PropertyChangedEventArgs("Parent")); }
		}
		private ulong tid;
		[DataMember]
		public ulong Tid
		{	get{ return tid; }
			set { tid = value; OnPropertyChanged(new PropertyChangedEventArgs("Tid")); }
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
		{	get{ return flags; }
			set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags")); }
		}
		private WaveResultsStatus wvResultStatus;
		[DataMember]
		public WaveResultsStatus WaveResultStatus
		{
			get { return wvResultStatus; }
			set { wvResultStatus = value; OnPropertyChanged(new PropertyChangedEventArgs("WaveResultStatus"));}
		}
		/// <summary>
		/// The setter keeps the caller's array reference rather than a copy.
		/// </summary>
		private byte[] timestamp;
		[DataMember]
		public byte[] Timestamp
		{
			get { return timestamp; }
			set { timestamp = value; OnPropertyChanged(new PropertyChangedEventArgs("Timestamp"));}
		}
		private float meanFwl;
		[DataMember]
		public float MeanFwl
		{
			get { return meanFwl; }
			set { meanFwl = value; OnPropertyChanged(new PropertyChangedEventArgs("MeanFwl")); }
		}
		private float minFwl;
		[DataMember]
		public float MinFwl
		{
			get { return minFwl; }
			set { minFwl = value; OnPropertyChanged(new PropertyChangedEventArgs("MinFwl")); }
		}
		private float maxFwl;
		[DataMember]
		public float MaxFwl
		{
			get { return maxFwl; }
			set { maxFwl = value; OnPropertyChanged(new PropertyChangedEventArgs("MaxFwl")); }
		}
		private float fwMwRatio;
		[DataMember]
		public float FwMwRatio
		{
			get { return fwMwRatio; }
			set { fwMwRatio = value; OnPropertyChanged(new PropertyChangedEventArgs("FwMwRatio")); }
		}
		private float persistence;
		[DataMember]
		public float Persistence
		{
			get { return persistence; }
			set { persistence = value; OnPropertyChanged(new PropertyChangedEventArgs("Persistence")); }
		}
		private float chronoDisp;
		[DataMember]
		public float ChronoDispersion
		{
			get { return chronoDisp; }
			set { chronoDisp = value; OnPropertyChanged(new PropertyChangedEventArgs("ChronoDispersion")); }
		}
		/// <summary>
		/// Replacing either synopsis array raises an event here. Editing a PropertyRecord inside
		/// the array raises only that element's own PropertyChanged, not this record's.
		/// </summary>
		private PropertyRecord[] awaves;
		[DataMember]
		public PropertyRecord[] AwaveSynopses
		{
			get { return awaves; }
			set { awaves = value; OnPropertyChanged(new PropertyChangedEventArgs("AwaveSynopses")); }
		}
		private PropertyRecord[] fwaves;
		[DataMember]
		public PropertyRecord[] FwaveSynopses
		{
			get { return fwaves; }
			set { fwaves = value; OnPropertyChanged(new PropertyChangedEventArgs("FwaveSynopses")); }
		}
	}
}
