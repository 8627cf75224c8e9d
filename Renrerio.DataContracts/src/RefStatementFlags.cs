using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Describes flags defining the system's knowledge of a reference ranges statement and where it came from.
	/// </summary>
	[Serializable, Flags]
	public enum RefStatementFlags :short
	{
		/// <summary>
		/// No flags are set.
		/// </summary>
		None =					0x00,
		/// <summary>
		/// A user created or edited this reference range statement.
		/// </summary>
		EditedByEU =			0x01,
		/// <summary>
		/// The reference range statement was added directly be development.
		/// </summary>
		SourceDev =				0x0100,
		/// <summary>
		/// The reference range statement was to be excluded from the list visible to the user.
		/// </summary>
		Exclude =				0x10,
		/// <summary>
		/// All flags are set,
		/// </summary>
		All =					0x7fff,		
	}
}
