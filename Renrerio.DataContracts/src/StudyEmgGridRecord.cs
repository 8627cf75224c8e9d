/*
 * Carries one row of an EMG findings grid for a study: the study, limb side and muscle it belongs
 * to, its row id and position, and each finding for that muscle as a string. Every property is a
 * DataMember, so the DataContractSerializer sends it under the property's name, not the backing
 * field's name. Each setter stores the value, then calls OnPropertyChanged with that same name, so
 * a listener can tell which column changed.
 */
using System.Runtime.Serialization; 
using System.ComponentModel;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// The class lists INotifyPropertyChanged, so code that looks for that interface will
	/// find this event. Listeners may subscribe to it through the interface or this type.
	/// </summary>
	[DataContract]
	public class StudyEmgGridRecord : INotifyPropertyChanged
	{
		/// <summary>
		/// Virtual, so a derived record can replace the event or the raiser. Handlers run
		/// synchronously on the thread that calls a setter.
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
		/// Side is typed by the Limb enum, but the setter does no range check, so any value cast to
		/// that enum is accepted.
		/// </summary>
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
		private int rowId;
		[DataMember]
		public int RowId
		{	get{ return rowId; }
			set { rowId = value; OnPropertyChanged(new PropertyChangedEventArgs("RowId")); }
		}
		/// <summary>
		/// RowIndex is a short, so positions above 32,767 cannot be stored. RowId is a separate
		/// int, and nothing here keeps the two in step.
		/// </summary>
		private short rowIndex;
		[DataMember]
		public short RowIndex
		{	get{ return rowIndex; }
			set { rowIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("RowIndex")); }
		}
		private string muscle;
		[DataMember]
		public string Muscle
		{	get{ return muscle; }
			set { muscle = value; OnPropertyChanged(new PropertyChangedEventArgs("Muscle")); }
		}
		private string insertActivity;
		[DataMember]
		public string InsertActivity
		{	get{ return insertActivity; }
			set { insertActivity = value; OnPropertyChanged(new PropertyChangedEventArgs("InsertActivity")); }
		}
		private string fibrillations;
		[DataMember]
		public string Fibrillations
		{	get{ return fibrillations; }
			set { fibrillations = value; OnPropertyChanged(new PropertyChangedEventArgs("Fibrillations")); }
		}
		private string fascic;
		[DataMember]
		public string Fascic 
		{	get{ return fascic; }
			set { fascic = value; OnPropertyChanged(new PropertyChangedEventArgs("Fascic")); }
		}
		/// <summary>
		/// The property and field names differ here and in CRD, Dur, Amp and Poly. The string
		/// passed to OnPropertyChanged must be the property name, which is also the serialized
		/// member name.
		/// </summary>
		private string posSharpWaves;
		[DataMember]
		public string PSWs
		{	get{ return posSharpWaves; }
			set { posSharpWaves = value; OnPropertyChanged(new PropertyChangedEventArgs("PSWs")); }
		}
		private string myotonia;
		[DataMember]
		public string Myotonia
		{	get{ return myotonia; }
			set { myotonia = value; OnPropertyChanged(new PropertyChangedEventArgs("Myotonia")); }
		}
		private string complexRepDischarge;
		[DataMember]
		public string CRD 
		{	get{ return complexRepDischarge; }
			set { complexRepDischarge = value; OnPropertyChanged(new PropertyChangedEventArgs("CRD")); }
		}
		private string duration;
		[DataMember]
		public string Dur
		{
			get { return duration; }
			set { duration = value; OnPropertyChanged(new PropertyChangedEventArgs("Dur"));}
		}
		private string amplitude;
		[DataMember]
		public string Amp 
		{	get{ return amplitude; }
			set { amplitude = value; OnPropertyChanged(new PropertyChangedEventArgs("Amp")); }
		}
		private string polyphasia;
		[DataMember]
		public string Poly 
		{	get{ return polyphasia; }
			set { polyphasia = value; OnPropertyChanged(new PropertyChangedEventArgs("Poly")); }
		}
		private string muscleActivity;
		[DataMember]
		public string MuscleActivity
		{	get{ return muscleActivity; }
			set { muscleActivity = value; OnPropertyChanged(new PropertyChangedEventArgs("MuscleActivity")); }
		}
		private string mupRecruitment;
		[DataMember]
		public string MupRecruitment 
		{	get{ return mupRecruitment; }
			set { mupRecruitment = value; OnPropertyChanged(new PropertyChangedEventArgs("MupRecruitment")); }
		}	
		/// <summary>
		/// The setter stores the caller's array reference, so editing that array's bytes afterward
		/// changes this record without raising PropertyChanged.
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
