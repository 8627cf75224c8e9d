using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Values 11 to 0x20 are not assigned. Devices send the raw byte, so the numbers must match
	/// their values.
	/// </summary>
	[Serializable]
	public enum ElectrodeType : byte
	{
	    //Electrode Configurations used for Motor, Sensory and H-Reflex
		Undefined = 0,
		MedianVc = 1,
		UlnarVc = 2,
		Peroneal = 3,
		Tibial = 4,
		UlnarElbow = 5,
		UlnarOnMuscle = 6,
		Sural = 7,
		MedianOnMuscle = 8,
		SuperficialPeroneal = 9,
	    Mulnar = 10,

        // Electrode Configurations present on UltraExpress Portfolio PVTs
        // Values copied from Channels.h beginning at line 249
        // Value & Name Mapping taken from eStudy

        //New nerves
        UE_001Stim = 0x21,  /**< "001 Stim". Same as UE_Stim_Tibial. */
	    UE_M01 = 0x22,      /**< "M01". */
		UE_M02 = 0x23,      /**< "M02". */

		//New nerves
		UE_LW_Adaptor = 0x24,   /**< "LW Adaptor". */

	    /// <summary>
	    /// 0x80 sets only the high bit, which lies apart from the configuration values below it.
	    /// </summary>
	    UE_Detector = 0x80,  /**< "Detector". */		
	}
}
