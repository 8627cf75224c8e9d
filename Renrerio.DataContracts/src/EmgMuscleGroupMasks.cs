/*
 * Byte bit flags for EMG body regions; UE|LE combines to 0x0C.
 */
using System;

namespace Renrerio.DataContracts
{
	[Flags]
	[Serializable]
	public enum EmgMuscleGroupMasks : byte
	{
		HeadNeck = 0x01,
		Thorax = 0x02,
		UE = 0x04,
		LE = 0x08,
	}
}
