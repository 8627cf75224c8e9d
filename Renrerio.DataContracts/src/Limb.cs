/*
 * Byte code for body side; zero, the default, means unknown.
 */
using System;

namespace Renrerio.DataContracts
{
	[Serializable]
	public enum Limb : byte
	{
		Unknown = 0,
		Left = 1,
		Right = 2
	}
}
