using System;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// EndUsersFlags
	/// </summary>
	//To avoid breaking web service API compliance, removed DataContract attribute
	[Serializable]
	public enum EndUsersFlags : short
	{
		None = 0x0000, //euNone
		/// <summary>
		/// Flags are bits, so EditedByEU and Exclude can be set together as 0x0011.
		/// </summary>
		EditedByEU = (short)0x0001, //euReportEdited -- this will always be treated as True. 1. DetectReport always sets it to True. 2. CloneForReport always sets it False.
		// Unused...
		Exclude = (short)0x0010,	 //euExclude
		SupramaximalAmplitude = (short)0x0010, // the bit MotorContainer.FindBestTest tests
		/// <summary>
		/// short.MaxValue is 0x7FFF, which has every non-sign bit set and so covers all flags.
		/// </summary>
		All = short.MaxValue //euAll
	}
}
