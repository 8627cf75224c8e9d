using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Describes wave results status
	/// </summary>
	[Serializable]
	public enum WaveResultsStatus : byte
	{
		/// <summary>
		/// Wave is present and valid
		/// </summary>
		Valid = 0,
		/// <summary>
		/// Wave is present but invalid/failed quality test
		/// </summary>
		NotValid = 1,
		/// <summary>
		/// Wave presence is not detected
		/// </summary>
		Absent = 2
	}
}
