using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// This enum describes how to display a DateTime.
	/// </summary>
	[Serializable]
	public enum TimeFormat : byte
	{
		/// <summary>
		/// Display the time on a 12 hour clock, i.e. x:xx am or x:xx pm
		/// Choose this option if it is a United States workstation
		/// </summary>
		Hr12 = 0,
		/// <summary>
		/// Display the time on a 24 hour clock, i.e. xx:xx
		/// Choose this option if it is not a United States workstation
		/// </summary>
		Hr24 = 1,
	}
}
