/*
 * Byte-sized patient sex code; zero, the default, means unspecified.
 */
namespace Renrerio.DataContracts
{
	[System.Serializable]
	public enum Gender : byte
	{
		Unspecified = 0,
		Male = 1,
		Female = 2
	}
}
