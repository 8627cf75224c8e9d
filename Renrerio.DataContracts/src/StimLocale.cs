using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Describes the locations that stimulation can occur on the body.
	/// </summary>
	/// <remarks>
	/// While the ADVANCE uis not limited to the locations stated below, it
	/// any location given to it that is not included in this list will appear
	/// as "Other - LOCATION_NAME" in reports.
	/// </remarks>
	[Serializable]
	public enum StimLocale : byte
	{
		/// <summary>
		/// No stimulation location defined.
		/// </summary>
		None =							0,
		/// <summary>
		/// In the forearm, below the elbow
		/// </summary>
		Below_Elbow =					1,
		/// <summary>
		/// In the forearm, above the elbow
		/// </summary>
		Above_Elbow =					2,
		/// <summary>
		/// In the palm of the hand
		/// </summary>
		Palm =							3,
		/// <summary>
		/// In the wrist
		/// </summary>
		Wrist =							4,
		/// <summary>
		/// In the upper portion of the arm
		/// </summary>
		Forearm =						5,
		/// <summary>
		/// In the front (most likely) of the elbow
		/// </summary>
		Antecubital_Fossa =				6,
		/// <summary>
		/// Forearm, below the junction of the radial groove with the musculospiral groove
		/// </summary>
		Below_Spiral_Groove =			7,
		/// <summary>
		/// Upper portion of the forearm, above the bicipital groove
		/// </summary>
		Above_Spiral_Groove =			8,
		/// <summary>
		/// Arm, above the elbow but below the shoulder
		/// </summary>
		Upper_Arm =						9,
		/// <summary>
		/// In the armpit
		/// </summary>
		Axilla =						10,
		/// <summary>
		/// On the top of the back near the spine, around the area where the shoulder attaches
		/// </summary>
		Shoulder =						11,
		/// <summary>
		/// Above the clavicle, usually just lateral of the spine on the top and back
		/// </summary>
		Erbs_Point =					12,
		/// <summary>
		/// On the neck or the back of the neck/top of the spine, around C7
		/// </summary>
		Neck =							13,
		/// <summary>
		/// In the sole of the foot
		/// </summary>
		Sole =							14,
		/// <summary>
		/// On the ankle on the side of the foot or the top of the foot (tibialis posterior)
		/// </summary>
		Ankle =							15,
		/// <summary>
		/// On the back of the leg just below the the knee
		/// </summary>
		Calf =							16,
		/// <summary>
		/// Below the knee but above the calf on the back or the side
		/// </summary>
		Shin =							17,
		/// <summary>
		/// Around the fibula bone or the bone at the knee (lateral side)
		/// </summary>
		Fibular_Head =					18,
		/// <summary>
		/// Back of the knee region (the popliteal fossa is the bone at the inside of the knee and the fibula bone is the outside)
		/// </summary>
		Popliteal_Fossa =				19,
		/// <summary>
		/// On the upper thigh near the groin and possibly the trochanter
		/// </summary>
		Inguinal_Ligament =				20,
		/// <summary>
		/// Some other defined stimulation location that is not included in this list
		/// </summary>
		Other =							21,
		/// <summary>
		/// Stimulation near the ear
		/// </summary>
		Stylomastoid_foramen =			22,
		/// <summary>
		/// The first finger on the hand - the one typically near the thumb
		/// </summary>
		Digit_1 =						23,
		/// <summary>
		/// The second finger on the hand - typically the one adjacent to the first finger, but not touching the thumb
		/// </summary>
		Digit_2 =						24,
		/// <summary>
		/// The third finger on the hand, just non-pinky
		/// </summary>
		Digit_3 =						25,
		/// <summary>
		/// The fourth finger on the hand, just above the pinky
		/// </summary>
		Digit_4 =						26,
		/// <summary>
		/// The fifth, or pinky, finger on the hand
		/// </summary>
		Digit_5 =						27,
		/// <summary>
		/// The pinky, or fourth toe, on the foot
		/// </summary>
		Small_Toe =						28,
		/// <summary>
		/// The largest toe on the foot, adjecent in the second toe
		/// </summary>
		Great_Toe =						29,
		/// <summary>
		/// The elbow
		/// </summary>
		Elbow =							30,
	}
}
