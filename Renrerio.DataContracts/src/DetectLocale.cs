using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Stored as a byte, so values must stay within 0-255. Existing numbers must not be reused,
	/// because stored records hold the number, not the name.
	/// </summary>
	[Serializable]
	public enum DetectLocale : byte
	{		
		None = 0,

		// Upper Extremity Recording Sites
		//[###Neuro###]
		Abductor_Pollicis_Brevis = 1,
		//[###Neuro###]
		Abductor_Digitti_Minimi = 2,
		//[Neuro]
		Palm = 3,
		//[Deuce]
		Wrist = 4,
		//[Neuro]
		Hand = 5,
		//[Neuro]
		Antecubital_Fossa = 6,
		//[Fifi]
		Below_Elbow = 7,
		//[Fifi]
		Above_Elbow = 8,
		//[Fifi]
		Digit_1 = 9,
		//[Fifi]
		Digit_2 = 10,
		//[Fifi]
		Digit_3 = 11,
		//[Fifi]
		Digit_4 = 12,
		//[Fifi]
		Digit_5 = 13,
        //[Fifi]
        Snuffbox = 14,

        //[Dexter]
        First_Dorsal_Interosseous = 15,
		//[Dexter]
		Second_Palmar_Interosseous = 16,
		//[Dexter]
		Lumbrical_1 = 17,
		//[Dexter]
		Forearm_Volar = 18,
		//[Dexter]
		Extensor_Indicis_Proprius = 19,
		//[Dexter]
		Extensor_Digitorum_Communis = 20,
		//New
		Biceps = 21,
		//New
		Deltoid = 22,
        //New
        Supraspinatus = 23,
        //New
        Infraspinatus = 24,
        //New
        Nasalis = 25,
        //New
        Rhomboid = 26,
        //New
        Serratus_Anterior = 27,
        //New
        Sternocleidomastoid = 28,
        //New
        Trapezius = 29,

        // Lower Extremity Recording Sites
        //[Deuce]
        Extensor_Digitorum_Brevis = 30,
		//[Deuce]
		Abductor_Hallucis = 31,

		// Notch Filter Sites
		//[Fifi]
		Ankle = 32,
		//[Dexter]
		Ankle_Distal = 33,
		//[Dexter]
		Tibialis_Anterior = 34,
		//[Dexter]
		Rectus_Femoris = 35,
        //[Neuro]
        Soleus = 36,
        //[Deuce]
		Abductor_Digiti_Quintii_Pedis = 37,
		//[Dexter]
		Gastrocnemius = 38,

		//Extra Sites
		//[Deuce]
		Other = 39,

		//ABR Sites
		//[ABR]
		Frontalis = 40,
		//[ABR]
		Orbicularis_oculi = 41,

		//Evoked Response Sites or Not used by any device yet
		First_Palmar_Interosseous = 42,
		/// <summary>
		/// These members keep their numbers even when unused, so later values do not shift.
		/// </summary>
		Flexor_Carpi_Radialis = 43, //Unused
		Thenar_Group = 44, //Unused

		//VEP Sites
		Calf = 45,
		Shin = 46,
		Mentalis = 47,
	};
}
