/*
 * Gives each result parameter a fixed short code, with the first hex digit marking its group:
 * motor at 0x0_, F-wave at 0x1_, sensory at 0x2_, conduction velocity at 0x3_, H-wave at 0x4_, and
 * MUD codes at 0x80 to 0x82.
 */
using System;

namespace Renrerio.DataContracts
{
	/// <summary>
	/// Stores results parameter codes (ages and genders are also included here).
	/// </summary>
	[Serializable]
	public enum ParamCode : short
	{
		/// <summary>
		/// Motor Latency [msec] = (End_Lat - Proximal_Lat) - (Sample Interval / 2)
		/// </summary>
		Motor_Latency =				0x0,
		CMAP_Amplitude =			0x1,
		CMAP_Duration =				0x2,
		CMAP_Area =					0x3,
		CMAP_Amplitude_Ratio =		0x4,
		/// <summary>
		/// MUD_Motor is declared among the F-wave and motor codes but takes its value from the
		/// separate 0x80 block.
		/// </summary>
		MUD_Motor =					0x80,
		FWave_Median_Latency =		0x10,
		FWave_Mean_Latency =		0x11,
		FWave_Persistence =			0x12,
		FWave_Chrono_Dispersion =	0x13,
		FWave_Maximum_Latency =		0x14,
		FWave_Minimum_Latency =		0x15,
		FWave_Duration =			0x16,
		FWave_Amplitude =			0x17,
		F_M_Ratio =					0x18,
		Ensemble_FWave_Latency =	0x19,
		AWave_Feature =				0x1a,
		Sensory_Peak_Latency =		0x20,
		SNAP_P2P_Amplitude =		0x21,
		SNAP_Duration =				0x22,
		Sensory_OnSet_Latency =		0x23,
		SNAP_B2P_Amplitude =		0x24,
		MUD_SensoryPeakLatency =	0x81,
		MUD_SensoryOnsetLatency =	0x82,
		Conduction_Velocity_Onset =	0x30,
		Conduction_Velocity_Peak =	0x31,
		Hwave_Onset =				0x40,
		Hwave_Amplitude =			0x41,
		H_M_Diff =					0x42,
		M_H_Ratio =					0x43,
		/// <summary>
		/// With a short underlying type, 0xff is 255, not -1.
		/// </summary>
		Undefined =					0xff
	};
}
