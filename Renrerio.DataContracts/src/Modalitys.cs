/*
 * Byte flags for test modalities; Motor|HReflex is 5, NA none.
 */
using System;

namespace Renrerio.DataContracts
{
	[Serializable]
	[Flags]
	public enum Modalitys : byte
	{
		NA = 0,			
		Motor = 1,
		Sensory = 2,
		HReflex = 4		
	}
}
