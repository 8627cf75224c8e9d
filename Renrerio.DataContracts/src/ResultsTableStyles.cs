using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Describes various display styles for the results grid.
	/// </summary>
	[Serializable, Flags]
	public enum ResultsTableStyles : byte
	{
		/// <summary>
		/// Used to make sure that the Display Configuration still shows results regardless of the state of the graph editor when Traditional is not selected
		/// </summary>
		Standard =				0x01,
		/// <summary>
		/// Traditionalview results grid
		/// </summary>
		Traditional =			0x02,
		/// <summary>
		/// Abnormal column is hidden from results grid
		/// </summary>
		HideAbnormalCol =		0x10,
		/// <summary>
		/// Reference Range column is hidden from results grid
		/// </summary>
		HideRefRangeCol =		0x20,
		/// <summary>
		/// Show Delta column in the results gird
		/// </summary>
		ShowDelta =				0x04,
		/// <summary>
		/// Used to check if traditional view will apply and whether or not asychrony correction is used
		/// </summary>
		Null =					0x00,
	}
}
