using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Stores results parameter meta-information.
	/// </summary>
	[Serializable, Flags]
	public enum ParamResults : byte
	{
		/// <summary>
		/// No flags are set, there are no problems detected.
		/// </summary>
		None =				0x00,
		/// <summary>
		/// One or more values in the parameter were outside of the normals range.
		/// </summary>
		OutOfRange =		0x01,
		/// <summary>
		/// There was evidence of too much asynchrony in the recording, making calculations suspect.
		/// </summary>
		PosTailAbn =		0x02,
		/// <summary>
		/// There was insufficient asynchrony detected to apply the asynchrony correction.
		/// </summary>
		TempBelowThresh =	0x04,
		/// <summary>
		/// The waaveform was not present.
		/// </summary>
		Absent =			0x08,
		/// <summary>
		/// Fifth flag bit, 0x10; it combines with the others, so OutOfRange | FailedNegativity
		/// stores as 0x11. Adding a flag needs a free bit, and the byte base leaves only 0x20, 0x40
		/// and 0x80.
		/// </summary>
		FailedNegativity =	0x10,
	}
}
