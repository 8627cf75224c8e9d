using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// This enum describes from which waveform somethign should be computed.
	/// </summary>
	[Serializable]
	public enum ResultsSources : int
	{
		/// <summary>
		/// The raw data gathered from the patient.
		/// </summary>
		RawData =				0,
		/// <summary>
		/// An asynchrony corrected version of the patient data.
		/// </summary>
		CorrectedData =			1,
		/// <summary>
		/// Low Cut Filter
		/// </summary>
		LctData =				2,
		/// <summary>
		/// Raw Data intended for manual averaging purposes (result won't be encrypted)
		/// </summary>
		RawMean =				4,
		/// <summary>
		/// SGC Filter
		/// </summary>
		SgcData =				16,
		/// <summary>
		/// There is nothing for this waveform
		/// </summary>
		Null =					255,
	}
}
