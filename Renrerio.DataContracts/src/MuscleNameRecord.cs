/*
 * Holds one muscle entry (name, numeric id, label, group mask and deprecation flag) as a data
 * contract that also reports edits. Each setter stores its value, then raises PropertyChanged with
 * the property's name, even when the new value equals the old one.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Renrerio.DataContracts
{
	[DataContract]
	public class MuscleNameRecord : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged; 
        /// <summary>
        /// Unlike the study records, this event and its raiser are not virtual, so a subclass
        /// cannot override how notifications go out.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        { 
			if( PropertyChanged != null)
				PropertyChanged(this,e);
        }

		private string muscleName;
		[DataMember]
		public string Muscle
		{
			get { return muscleName; }
			set { muscleName = value; OnPropertyChanged(new PropertyChangedEventArgs("Muscle"));}
		}
		private int muscleId;
		[DataMember]
		public int Id
		{
			get { return muscleId; }
			set { muscleId = value; OnPropertyChanged(new PropertyChangedEventArgs("Id"));}
		}
		private string muscleLabel;
		[DataMember]
		public string Label
		{
			get { return muscleLabel; }
			set { muscleLabel = value; OnPropertyChanged(new PropertyChangedEventArgs("Label"));}
		}
		private EmgMuscleGroupMasks groupMask;
		[DataMember]
		public EmgMuscleGroupMasks GroupMask
		{
			get{ return groupMask; }
			set { groupMask = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupMask")); }
		}
		private bool isDeprecated;
		[DataMember]
		public bool IsDeprecated
		{
			get { return isDeprecated; }
			set { isDeprecated = value; OnPropertyChanged(new PropertyChangedEventArgs("IsDeprecated")); }
		}
	}
}
