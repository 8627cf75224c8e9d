using System;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.SLPacketLib
{
	/// <summary>
	///		This class embodies the Result packet data.
	/// </summary>
	public class PktResults
	{
		/// <summary>
		/// The constant 90 represents the number for cv constant cutoff limit cases
		/// For cases with an age range of 11 to 19 inclusive, the constant is 91 for both
		/// genders, but for both definitions, the age must be greater than 10.5 years to be a case.
		/// </summary>
		public const float CCONSTANTCUTOFFLIMIT = 90.0F;

		/// <summary>
		/// These offsets match the fixed positions used in the reader and in
		/// ConvertPacketToByteArray below.
		/// </summary>
		private const byte CGENDEROFFSET = 3;
		private const byte CAGEOFFSET = 4;
		private const byte CHEIGHTOFFSET = 5;
		private const byte CFLAGSOFFSET = 6;
		private const byte CAMPNLOFFSET = 7;
		private const byte CCVNLOFFSET = 9;
		private const byte CAMPLEFTOFFSET = 11;
		private const byte CAMPRIGHTOFFSET = 15;
		private const byte CCVLEFTOFFSET = 19;
		private const byte CCVRIGHTOFFSET = 23;

		private int pktSize;

		/// <summary>
		///		Zero based index indicating start of this packet
		///		within our MemoryMap.
		/// </summary>
		public int MapIndex { get; set; }

		/// <summary>
		///		Declares the packet id.
		/// </summary>
		public byte PktId { get; set; }

		/// <summary>
		///		This property identifies the size, number of bytes, for this packet.
		/// </summary>
		public int PacketSize
		{
			get { return pktSize; }
		}

		/// <summary>
		///		If an error is encountered when processing
		///		this packet then we set to non-zero
		/// </summary>
		public Exception Exception { get; set; }

		/// <summary>
		///		The test subject's gender.
		/// </summary>
		public Gender Gender { get; set; }

		// <summary>
		//		The subject's age;
		// <summary>
		public byte Age { get; set; }

		/// <summary>
		///		The test subject's height.
		/// </summary>
		public byte Height { get; set; }

		/// <summary>
		///		The results flags.
		/// </summary>
		public ResultsFlags Flags { get; set; }

		/// <summary>
		///		The lower normal value for the amplitude.
		/// </summary>
		public ushort AmpNormalLimit { get; set; }

		/// <summary>
		///		The lower normal value for the cv.
		/// </summary>
		public ushort CVNormalLimit { get; set; }

		/// <summary>
		///		The calculated amplitude for the left track.
		///		An absent track will have this expressed as NaN.
		/// </summary>
		public float AmpLeft { get; set; }

		/// <summary>
		///		The calculated cv for the left track.
		///		An absent track will have this expressed as NaN.
		/// </summary>
		public float CVLeft { get; set; }

		/// <summary>
		///		The calculated amplitude for the right track.
		///		An absent track will have this expressed as NaN.
		/// </summary>
		public float AmpRight { get; set; }

		/// <summary>
		///		The calculated cv for the right track.
		///		An absent track will have this expressed as NaN.
		/// </summary>
		public float CVRight { get; set; }

		/// <summary>
		/// Flag indicating whether the result was calculated with a constant 90 term.
		/// </summary>
		public bool IsWarningConstantCutoff { get; set; }

		#region Constructors

		public PktResults()
		{
			PktId = (byte)PacketIds.ResultsPkt;
			// The size comes from the fixed 27-byte image, so it is the same for every instance.
			pktSize = ConvertPacketToByteArray().Length;
			MapIndex = -1;
			Exception = null;
			Gender = Gender.Unspecified;
			Age = 0x00;
			Height = 0x00;
			Flags = ResultsFlags.None;
			AmpNormalLimit = 0x00;
			CVNormalLimit = 0x00;
			AmpLeft = AmpRight = float.NaN;
			CVLeft = CVRight = float.NaN;
			IsWarningConstantCutoff = false;
		}

		/// <summary>
		///		This constructor is used when test data is available for
		///		calculation of the results.
		/// </summary>
		/// <param name="map">The memory map holding the subject and tests.</param>
		/// <param name="ampLLN">Normal limit for the amplitude.</param>
		/// <param name="cvLLN">Normal limit for the cv.</param>
		public PktResults(MemoryMap map, ParameterNormalLimit ampLLN, ParameterNormalLimit cvLLN)
			: this()
		{
			if (map != null)
			{
				Gender = (Gender)map.PktSubject.Gender;

				if (map.PktSubject.DOB != null)
				{
					// Age is measured at the study date. A NaN age leaves 0, which
					// SetUpNormalLimits reads as unknown.
					float age = MathPlus.CalcAge(map.PktSubject.DOB.Value, map.StudyDate);
					if (!float.IsNaN(age))
					{
						Age = (byte)age;
					}
				}

				if (!float.IsNaN(map.PktSubject.Height))
				{
					// Heights over 255 are clamped so the byte does not wrap.
					if (map.PktSubject.Height > 0xFF)
					{
						Height = 0xFF;
					}
					else
					{
						Height = (byte)map.PktSubject.Height;
					}
				}

				float dUpperLimit = float.NaN;
				float dLowerLimit = float.NaN; // when applical constant NMP cutoff value of 90

				PktTest testLeft;
				PktTest testRight;
				map.GetReportTests(out testLeft, out testRight);

				// A limit the left test leaves unset is taken from the right test.
				InitializeLeft(testLeft, cvLLN, out dUpperLimit, out dLowerLimit);
				InitializeRight(testRight, cvLLN, out float rightUpperLimit, out float rightLowerLimit);
				if (float.IsNaN(dUpperLimit)) dUpperLimit = rightUpperLimit;
				if (float.IsNaN(dLowerLimit)) dLowerLimit = rightLowerLimit;
				SetUpNormalLimits(ampLLN, cvLLN, dUpperLimit, dLowerLimit);

				if (testLeft != null && testRight != null)
				{
					SetUpBilateralFlags(ampLLN, cvLLN);
				}
			}
		}

		/// <summary>
		/// Gets all left track tests related data for the PktResults given a PktTest leftTest
		/// </summary>
		/// <param name="leftTest">left track test</param>
		/// <param name="cvLLN">Normal limit for tests</param>
		/// <param name="upperLimit">out parameter containing the calculation of the upper limit for the CV</param>
		/// <param name="lowerLimit">out parameter containing the calculation of the lower limit, normally NaN, for the CV</param>
		private void InitializeLeft(PktTest leftTest, ParameterNormalLimit cvLLN, out float upperLimit, out float lowerLimit)
		{
			// Initializer for the upper and lower and result flag for the constant cutoff
			upperLimit = float.NaN;
			lowerLimit = float.NaN;

			if (leftTest != null)
			{
				// Check version; a test without device gets no exclusion data
				if (leftTest.PktDevice != null)
				{
					if (leftTest.PktDevice.GetGenDevice == GenDevice.Two || leftTest.PktDevice.FwRevMajor >= 2)
					{
						// constant upper limit
						upperLimit = 89.9999F;
					}
					else
					{
						// constant cutoff if version <2
						// Set the constant cutoff lower limit independent of CV logic
						lowerLimit = CCONSTANTCUTOFFLIMIT;
					}
				}

				// flag set to an empty SensorAttribute is enough to indicate an absent track
				if (leftTest.WaveResultStatus == WaveResultsStatus.Absent)
				{
					Flags |= ResultsFlags.IsAbsentLeft;
				}

				AmpLeft = leftTest.PktSwResults.AmpPkToPk; // always provide raw amplitude value
				// The CV used follows the normal-limit setting: compensated when temperature
				// compensation is on, raw otherwise.
				CVLeft = cvLLN.IsTemperatureCompensationEnabled ? leftTest.PktSwResults.CV : leftTest.PktSwResults.RawCv;
			}
		}

		/// <summary>
		/// Gets all Right track tests related data for the PktResults given a PktTest leftTest
		/// </summary>
		/// <param name="rightTest">Right track test</param>
		/// <param name="cvLLN">Normal limit for tests</param>
		/// <param name="upperLimit">out parameter containing the calculation of the upper limit for the CV</param>
		/// <param name="lowerLimit">out parameter containing the calculation of the lower limit, normally NaN, for the CV</param>
		private void InitializeRight(PktTest rightTest, ParameterNormalLimit cvLLN, out float upperLimit, out float lowerLimit)
		{
			// Initializer for the upper and lower and result flag for the constant cutoff
			upperLimit = float.NaN;
			lowerLimit = float.NaN;

			if (rightTest != null)
			{
				// Check version; a test without device gets no exclusion data
				if (rightTest.PktDevice != null)
				{
					if (rightTest.PktDevice.GetGenDevice == GenDevice.Two || rightTest.PktDevice.FwRevMajor >= 2)
					{
						// constant upper limit
						upperLimit = 89.9999F;
					}
					else
					{
						// constant cutoff if version <2
						lowerLimit = CCONSTANTCUTOFFLIMIT;
					}
				}

				// flag set to an empty SensorAttribute is enough to indicate an absent track
				if (rightTest.WaveResultStatus == WaveResultsStatus.Absent)
				{
					Flags |= ResultsFlags.IsAbsentRight;
				}

				AmpRight = rightTest.PktSwResults.AmpPkToPk; // always provide raw amplitude value
				CVRight = cvLLN.IsTemperatureCompensationEnabled ? rightTest.PktSwResults.CV : rightTest.PktSwResults.RawCv;
			}
		}

		/// <summary>
		///		This method populates all the bilateral flags data.
		/// </summary>
		private void SetUpBilateralFlags(ParameterNormalLimit ampLLN, ParameterNormalLimit cvLLN)
		{
			Flags |= ResultsFlags.IsBilateral;

			// NaN is passed as null so an absent side is not compared as a number. Only a true
			// result sets the flag.
			if (ampLLN.IsSymmetrical(float.IsNaN(AmpLeft) ? (float?)null : AmpLeft, float.IsNaN(AmpRight) ? (float?)null : AmpRight) == true)
			{
				Flags |= ResultsFlags.IsSymmetricalAmp;
			}

			if (cvLLN.IsSymmetrical(float.IsNaN(CVLeft) ? (float?)null : CVLeft, float.IsNaN(CVRight) ? (float?)null : CVRight) == true)
			{
				Flags |= ResultsFlags.IsSymmetricalCV;
			}
		}

		/// <summary>
		///		This method populates normal limit cutoffs.
		/// </summary>
		private void SetUpNormalLimits(ParameterNormalLimit ampLLN, ParameterNormalLimit cvLLN, float upperLimit, float lowerLimit)
		{
			// amplitude
			if (ampLLN != null)
			{
				// An age or height of 0 means unknown and is passed as null.
				float dAmpNormalLimit = ampLLN.CalcLLN(Age == 0 ? null : (uint?)Age,
					Height == 0 ? null : (uint?)Height);
				if (!float.IsNaN(dAmpNormalLimit))
				{
					// A limit under 2 is raised to 2, but an exact 0 is kept as 0.
					if (dAmpNormalLimit == 0)
					{
						AmpNormalLimit = 0;
					}
					else if (dAmpNormalLimit < 2)
					{
						// Check that we do not issue the diagnostic study to subject with age under 2
						AmpNormalLimit = 2;
					}
					else
					{
						// Math.Round rounds to even at .5, so 2.5 gives 2 and 3.5 gives 4.
						AmpNormalLimit = (ushort)Math.Round(dAmpNormalLimit);
					}
				}
			}

			// CV
			if (cvLLN != null)
			{
				// set height null when height exceed 244 (stats tables maximum height)
				// Each index in table refers to height range of (144,145 ... 244)
				uint? uiHeight = Height == 0 || Height > ParameterNormalLimit.MAX_HEIGHT_IN_CM ? null : (uint?)Height;

				// calculate the value with upper limit and lower the limit of constant is applied, normally NaN is the lower the limit
				// The last parameter is an out parameter brings information of constant applied
				bool bIsConstant;
				// IsWarningConstantCutoff is updated only when a limit comes back, so a NaN result
				// leaves it false.
				float dCVNormalLimit = cvLLN.CalcLLN(Age == 0 ? null : (uint?)Age, uiHeight, upperLimit, lowerLimit, out bIsConstant);
				if (!float.IsNaN(dCVNormalLimit))
				{
					CVNormalLimit = (ushort)Math.Round(dCVNormalLimit);
					// set the out bIsConstant to the member variable
					IsWarningConstantCutoff = bIsConstant;
				}
			}
		}

		/// <summary>
		///		This constructor initializes the results pkt
		///		using a state binary file.
		/// </summary>
		/// <param name="buffer">A memory map buffer</param>
		/// <param name="index">Starting index of this packet within buffer</param>
		public PktResults(byte[] buffer, int index)
			: this()
		{
			MapIndex = index;
			try
			{
				// Offsets below follow the fixed layout. A packet shorter than 27 bytes makes the
				// reads throw, and the catch wraps the error.
				pktSize = MemoryMap.GetPacketSize(buffer, index);
				if (buffer[index] != (byte)PacketIds.ResultsPkt)
				{
					throw new Exception(String.Format(Resources.Localization.Language.s_PacketExected, Resources.Localization.Language.s_Results, buffer[index], index));
				}

				Gender = (Gender)buffer[index + CGENDEROFFSET];
				Age = buffer[index + CAGEOFFSET];
				Height = buffer[index + CHEIGHTOFFSET];
				Flags = (ResultsFlags)buffer[index + CFLAGSOFFSET];
				AmpNormalLimit = BitConverter.ToUInt16(buffer, index + CAMPNLOFFSET);
				CVNormalLimit = BitConverter.ToUInt16(buffer, index + CCVNLOFFSET);
				AmpLeft = BitConverter.ToSingle(buffer, index + CAMPLEFTOFFSET);
				AmpRight = BitConverter.ToSingle(buffer, index + CAMPRIGHTOFFSET);
				CVLeft = BitConverter.ToSingle(buffer, index + CCVLEFTOFFSET);
				CVRight = BitConverter.ToSingle(buffer, index + CCVRIGHTOFFSET);
			}
			catch (Exception ex)
			{
				Exception = ex;
				throw new Exception(String.Format(Resources.Localization.Language.s_PacketErrorIndex, Resources.Localization.Language.s_Results, index, ex.Message));
			}
		}

		#endregion Constructors

		/// <summary>
		///		This method accesses the packet as a byte array
		/// </summary>
		public byte[] Packet
		{
			get { return ConvertPacketToByteArray(); }
		}

		/// <summary>
		///		This method converts the results packet
		///		to a byte array.
		/// </summary>
		/// <returns>The byte array.</returns>
		private byte[] ConvertPacketToByteArray()
		{
			// Layout: id, size, gender, age, height, flags, two ushort limits, then four floats.
			// That is 11 + 16 = 27 bytes.
			byte[] image = new byte[(int)PktSizes.ResultsPkt];

			// Productised with sequence and count set
			// to zero: components are browsed from
			// the state binary file.
			image[0] = (byte)PacketIds.ResultsPkt;
			byte[] bytes = BitConverter.GetBytes((ushort)image.Length);
			image[1] = bytes[0];
			image[2] = bytes[1];

			image[CGENDEROFFSET] = (byte)Gender;
			image[CAGEOFFSET] = Age;
			image[CHEIGHTOFFSET] = Height;
			image[CFLAGSOFFSET] = (byte)Flags;

			bytes = BitConverter.GetBytes(AmpNormalLimit);
			MemoryMap.CopyBytes(image, CAMPNLOFFSET, bytes);

			bytes = BitConverter.GetBytes(CVNormalLimit);
			MemoryMap.CopyBytes(image, CCVNLOFFSET, bytes);

			// The reader takes AmpRight from offset 15, the same slot written here.
			bytes = BitConverter.GetBytes(AmpLeft);
			MemoryMap.CopyBytes(image, CAMPLEFTOFFSET, bytes);

			bytes = BitConverter.GetBytes(AmpRight);
			MemoryMap.CopyBytes(image, CAMPRIGHTOFFSET, bytes);

			bytes = BitConverter.GetBytes(CVLeft);
			MemoryMap.CopyBytes(image, CCVLEFTOFFSET, bytes);

			bytes = BitConverter.GetBytes(CVRight);
			MemoryMap.CopyBytes(image, CCVRIGHTOFFSET, bytes);

			return image;
		}
	}
}
