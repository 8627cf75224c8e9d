using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Defines symbols for distributed systems sharing features.
	/// </summary>
	[Serializable]
	public enum DssFeature : byte
	{
		/// <summary>
		/// Each value names one feature; the values are not flags.
		/// </summary>
		None = 0,

		//Feature for the local / remote study automation
		Auto = 1,

		//Feature for the portal.
		PortalUser = 2
	}
}
