using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Defines symbols for the sections displayed in the PVT report.
	/// </summary>
	[Serializable]
	public enum ElectroDiagReportSection : byte
	{
		/// <summary>
		/// Values are not in numeric order and have gaps. Stored sections are matched by number, so
		/// existing values must stay fixed.
		/// </summary>
		History = 0,
		PhysicalExam = 1,
		Methodology = 2,
		EmgFindings = 3,
		Clinical = 4,
		NcsFindings = 5,
		NcTests = 6,
		NcTestsResults = 7,
		NcWaveforms = 8,
		EmgWaveforms = 9,
		NcsRefStatements = 15,
		PtLongitudinal = 21,
		Electrodes = 127,
		CustomA = 128,
		CustomB = 129,
		CustomC = 130,
		CustomD = 131,
		PhySignature = 63,
		Pg1Header = 64,
		PgnHeader = 65,
        /// <summary>
        /// 255 is the largest byte value and lies outside every real section number.
        /// </summary>
        None = 255,
	}
}
