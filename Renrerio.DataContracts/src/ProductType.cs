using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// The list of possible products that use this software.
	/// </summary>
	[Serializable]
	public enum ProductType : byte
	{
		/// <summary>
		/// The values are not in member order: ADVANCE is 0, so it is the default of an unset
		/// field.
		/// </summary>
		System =	1,
		ADVANCE =	0,
		DPNCheck =	0x20,
	}
}
