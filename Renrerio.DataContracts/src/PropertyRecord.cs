using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Renrerio.DataContracts
{
	[DataContract]
	public class PropertyRecord : INotifyPropertyChanged
	{
		/// <summary>
		/// Virtual, so a derived record can change how or whether changes are announced.
		/// </summary>
		public virtual event PropertyChangedEventHandler PropertyChanged; 
		public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{ 
			if( PropertyChanged != null)
				PropertyChanged(this,e);
		}

		/// <summary>
		/// A byte caps the index at 255. Casting 256 to byte in an unchecked context stores 0.
		/// </summary>
		private byte itemIndex;
		/// <summary>
		/// ItemIndex: index of the property in the server assigned groupIndex group
		/// Client should not change this value
		/// </summary>
		[DataMember]
		public byte ItemIndex
		{
			get { return itemIndex; }
			set { itemIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("ItemIndex"));}
		}
		private byte groupIndex;
		/// <summary>
		/// GroupIndx: index of the server assigned group (index of PropertyGroup.Item),
		/// Client should not change this value
		/// </summary>
		[DataMember]
		public byte GroupIndex
		{
			get { return groupIndex; }
			set { groupIndex = value; OnPropertyChanged(new PropertyChangedEventArgs("GroupIndex"));}
		}
		private byte flags;
		[DataMember]
		public byte Flags
		{
			get { return flags; }
			set { flags = value; OnPropertyChanged(new PropertyChangedEventArgs("Flags"));}
		}
		private float dataValue;
		[DataMember]
		public float DataValue
		{
			get{ return dataValue; }
			set { dataValue = value; OnPropertyChanged(new PropertyChangedEventArgs("DataValue")); }
		}
		/// <summary>
		/// The setter keeps the caller's array, so changing its contents in place raises no
		/// notification.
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
