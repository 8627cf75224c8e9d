using System;
using System.Runtime.Serialization;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Defines symbols for the measurement units used by RenreRio
	/// </summary>
	//To avoid breaking web service API compliance, removed DataContract attribute
	[Serializable]
	public enum MeasureUnits : byte
	{
		/// <summary>
		/// US is 0 and Metric is 1 implicitly; 0xff marks that no unit was set.
		/// </summary>
		US,
		Metric,
		Null = 0xff
	}
}
