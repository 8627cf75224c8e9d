/*
 * High nibble picks arm (1) or leg (2), low nibble left (1) or right (2).
 */
using System;

namespace Renrerio.DataContracts
{
	[Serializable]
	public enum LimbSide : byte
	{
		Unknown = 0,
		LeftArm = 0x11,
		RightArm = 0x12,
		LeftLeg = 0x21,
		RightLeg = 0x22
	}
}
