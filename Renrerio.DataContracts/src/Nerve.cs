namespace Renrerio.DataContracts
{
	[System.Serializable]
	public enum Nerve : byte
	{
		/// <summary>
		/// Values are stored as bytes, so existing numbers must stay fixed.
		/// </summary>
		Unknown = 0,
		Median = 1,
		Ulnar = 2,
		Peroneal = 3,
		Tibial = 4,
		Sural = 5,
		Superficial_Peroneal = 6,
        Radial = 7,
        SuperficialRadial = 8,
		Dorsal_Ulnar_Cutaneous = 9,
		Antebrachial_Cutaneous_Medial = 10,
		Antebrachial_Cutaneous_Lateral = 11,
		Axillary = 12,
        Musculocutaneous = 13,
        Facial = 14,
        Spinal_Accessory = 15,
        Saphenous = 16,
        Femoral = 17,
        Lateral_Plantar = 18,
        Medial_Plantar = 19,
		
		/// <summary>
		/// Other and OtherUpper share 20, so a stored 20 cannot tell them apart. Converting 20 to
		/// text gives only one of the two names.
		/// </summary>
		Other = 20,
		//Temporary nerve to represent the common connection site
		//of electrodes that will deliver to us common
		//recording channel numbers. Upper extremity variant.
		OtherUpper = 20, 

		//Temporary nerve to represent the common connection site
		//of electrodes that will deliver to us common
		//recording channel numbers. Lower extremity variant.
		OtherLower = 21,
    }
}
