/*
 * Mains frequency stored as a byte; the zero default is 60 Hz.
 */
using System;

namespace Renrerio.DataContracts
{
	[Serializable]
	public enum LineFrequency : byte
	{
		Hz60 = 0,
		Hz50 = 1
	}
}
