using System;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Defines symbols for the Date Formats used by RenreRio.
	/// </summary>
	//To avoid breaking web service API compliance, removed DataContract attribute
	[Serializable]
	public enum DateFormat : byte // Changed from Int32 to Byte for compatibility with CPCi MDK datatype DateFormatTypes
	{
		/// <summary>
		/// Members are implicit, so MMDDYY is 0 and YYMMDD is 1. Inserting a member above them
		/// shifts stored values.
		/// </summary>
		MMDDYY,		//Old: DateFormatMdy
		YYMMDD, 	//Old: DateFormatYmd
	}
}
