using System;
using System.Text;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.ClassLibrary.SLPacketLib
{
	/// <summary>
	///		This class embodies the Pulse packet data.
	/// </summary>
	public class PktPulse
	{
		private ushort pktSize;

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

		// <summary>
		//		This is the constant version of the pulse rev
		//		we could support.
		// </summary>
		private const byte CPULSEMAPREVNBR = 0x03;
		private const byte CPULSEMAPREVNBR3 = 0x03;
		private const byte CPULSEMAPREVNBR2 = 0x02;

		/// <summary>
		///		This refers to the revision of pulse packet handled.
		/// </summary>
		public byte PulseRev { get; set; }

		/// <summary>
		///		Product code for pulse.
		/// </summary>
		public byte ProductCode { get; set; }

		/// <summary>
		///		The serial number of the client.
		/// </summary>
		public int ReporterSerialNbr { get; set; }

		/// <summary>
		///		The study date per the client.
		/// </summary>
		public int TestDate { get; set; }

		/// <summary>
		///		This Id field is located after the Pulse packet;
		///		standalone field located after
		///		the Pulse packet. It is not to be included within an Id.
		///		It defines the study identifier for which the pulse pkt
		///		is based upon.
		/// </summary>
		public string StudyMapInstanceId { get; set; }

		/// <summary>
		///		Lifetime count of test performed by the test device.
		/// </summary>
		public int LifeTimeTestOrdinal { get; set; }

		/// <summary>
		///		This is a set checked value.
		/// </summary>
		public int DPNCheckSerialNbr { get; set; }

		/// <summary>
		///		The Subject's gender.
		/// </summary>
		public byte Gender { get; set; }

		/// <summary>
		///		The test's exam limb.
		/// </summary>
		public byte Limb { get; set; }

		/// <summary>
		///		The test subject's age.
		/// <summary>
		public byte Age { get; set; }

		/// <summary>
		///		The test subject's height.
		/// </summary>
		public byte Height { get; set; }

		/// <summary>
		///		The test subject's weight.
		/// <summary>
		public ushort Weight { get; set; }

		/// <summary>
		/// Lower limit of normal amplitude
		/// <summary>
		public float AmpLLN { get; set; }

		/// <summary>
		/// Lower limit of normal CV
		/// <summary>
		public float CvLLN { get; set; }
		#region Constructors

		/// <summary>
		///		This constructor takes the relevant memory map info.
		///		This construtor is strictly used for rev 3 pulse pkts.
		/// </summary>
		/// <param name="map"></param>
		/// <param name="mapTest"></param>
		public PktPulse(MemoryMap map, PktTest mapTest)
		{
			MapIndex = 0;
			PktId = (byte)PacketIds.PulsePkt;
			pktSize = 36;
			PulseRev = CPULSEMAPREVNBR;

			ProductCode = map.PktProduct.Product;
			int nSerialNbr;
			// A serial that does not parse as an integer leaves 0, because TryParse sets its out
			// value to 0 on failure.
			Int32.TryParse(mapTest.PktClient.SerialNbr, out nSerialNbr);
			ReporterSerialNbr = nSerialNbr;
			TestDate = mapTest.TestDateTime;
			StudyMapInstanceId = map.MapInstanceId;	// always optional and postfixed to pkt
			LifeTimeTestOrdinal = mapTest.PktDevice.LifeTimeTestOrdinal;

			int nDPNSerialNbr;
			Int32.TryParse(mapTest.PktDevice.SerialNbr, out nDPNSerialNbr);
			DPNCheckSerialNbr = nDPNSerialNbr;
			Gender = map.PktSubject.Gender;
			Limb = mapTest.Limb;

			if (map.PktSubject.DOB != null)
			{
				// Age runs from the date of birth to the local transfer start time. 0xFF marks an
				// unknown birth date.
				Age = (byte)MathPlus.CalcAge(map.PktSubject.DOB.Value, UnixUtcTime.ToLocalTime(mapTest.PktClient.XfrStartOn));
			}
			else
			{
				Age = 0xFF;
			}

			if (!float.IsNaN(map.PktSubject.Height))
			{
				// The cast drops the fraction, so 170.9 is stored as 170. NaN is stored as 0.
				Height = (byte)map.PktSubject.Height;
			}
			else
			{
				Height = 0x00;
			}

			if (!float.IsNaN(map.PktSubject.Weight))
			{
				Weight = (ushort)map.PktSubject.Weight;
			}
			else
			{
				Weight = 0x00;
			}

			if (map.PktResults != null)
			{
				// The results limits are ushort values widened to float. With no results packet,
				// NaN is written.
				AmpLLN = map.PktResults.AmpNormalLimit;
				CvLLN = map.PktResults.CVNormalLimit;
			}
			else
			{
				AmpLLN = float.NaN;
				CvLLN = float.NaN;
			}
		}

		/// <summary>
		///		This constructor initializes the pulse pkt
		///		using a state binary file.
		/// </summary>
		/// <param name="buffer">A memory map buffer</param>
		/// <param name="index">Starting index of this packet within buffer</param>
		public PktPulse(byte[] buffer, int index)
		{
			// Since read from a memory binary file,
			// assume packet sequence and count are irrelevant.
			PktId = (byte)PacketIds.PulsePkt;
			MapIndex = index;
			Exception = null;

			try
			{
				pktSize = MemoryMap.GetPacketSize(buffer, index);
				if (buffer[index] != (byte)PacketIds.PulsePkt)
				{
					throw new Exception(String.Format(Resources.Localization.Language.s_PacketExected, Resources.Localization.Language.s_Pulse, buffer[index], index));
				}

				int indx = index + 3;

				PulseRev = buffer[indx++];
				// Revision 2 and above use the full layout. Older packets have no product byte and
				// end in a checksum.
				if (PulseRev >= CPULSEMAPREVNBR2)
				{
					Initialize(buffer, index, indx);
				}
				else
				{
					InitializeOld(buffer, index, indx);
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
				throw new Exception(String.Format(Resources.Localization.Language.s_PacketErrorIndex, Resources.Localization.Language.s_Pulse, index, ex.Message));
			}
		}

		/// <summary>
		///		Initializes a pulse pkt artifact; handles version 2 and above.
		/// </summary>
		/// <param name="buffer">The memory map.</param>
		/// <param name="index">Pulse packet index.</param>
		/// <param name="indx">The current write pos index.</param>
		private void Initialize(byte[] buffer, int index, int indx)
		{
			// now initialize pulse version 2 and above
			ProductCode = buffer[indx++];
			ReporterSerialNbr = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int
			TestDate = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int

			// optional id, StudyMapInstId
			byte nStudyIdentifierLen = buffer[indx++];
			// The id must end inside the packet, which is measured from its start index.
			if (indx + nStudyIdentifierLen > index + pktSize)
			{
				throw new Exception(Resources.Localization.Language.s_StudyMapIdSizeOutBounds);
			}

			byte[] bStudyId = new byte[nStudyIdentifierLen];
			for (int jdx = 0; jdx < nStudyIdentifierLen; ++jdx)
			{
				bStudyId[jdx] = buffer[indx++];
			}

			ASCIIEncoding AE = new ASCIIEncoding();
			StudyMapInstanceId = AE.GetString(bStudyId);

			LifeTimeTestOrdinal = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int

			DPNCheckSerialNbr = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int

			Gender = buffer[indx++];
			Limb = buffer[indx++];
			Age = buffer[indx++];

			// Height, weight and the two limits exist only from revision 3. A revision 2 packet
			// leaves Weight and both limits at their defaults.
			if (PulseRev >= CPULSEMAPREVNBR3)
			{
				Height = buffer[indx++];
				Weight = BitConverter.ToUInt16(buffer, indx);
				indx += 2;

				AmpLLN = BitConverter.ToSingle(buffer, indx);
				indx += 4; // size of float

				CvLLN = BitConverter.ToSingle(buffer, indx);
			}
			else
			{
				Height = 0;
			}
		}

		/// <summary>
		///		Initializes a pulse pkt artifact; handles version 1.
		/// </summary>
		/// <param name="buffer">The memory map.</param>
		/// <param name="index">Pulse packet index.</param>
		/// <param name="indx">The current write pos index.</param>
		private void InitializeOld(byte[] buffer, int index, int indx)
		{
			// Old packets have no product byte, so the product code is fixed at 0x20.
			ProductCode = 0x20;
			ReporterSerialNbr = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int
			TestDate = BitConverter.ToInt32(buffer, indx);
			indx += 4; // size of int

			// optional id, StudyMapInstId
			byte nStudyIdentifierLen = buffer[indx++];
			// The old layout ends in a two-byte checksum, so the id must end before it.
			if (indx + nStudyIdentifierLen > index + pktSize - 2)
			{
				throw new Exception(Resources.Localization.Language.s_StudyMapIdSizeOutBounds);
			}

			byte[] bStudyId = new byte[nStudyIdentifierLen];
			for (int jdx = 0; jdx < nStudyIdentifierLen; ++jdx)
			{
				bStudyId[jdx] = buffer[indx++];
			}

			ASCIIEncoding AE = new ASCIIEncoding();
			StudyMapInstanceId = AE.GetString(bStudyId);

			LifeTimeTestOrdinal = 0;
			DPNCheckSerialNbr = 0;
			Gender = 0;
			Limb = 0;
			Age = 0xFF;
			Height = 0x00;
			Weight = 0x00;
			AmpLLN = float.NaN;
			CvLLN = float.NaN;
		}

		#endregion Constructors

		/// <summary>
		///		This property renders the pulse packet as an image.
		/// </summary>
		public byte[] Image
		{
			get
			{
				string sID = StudyMapInstanceId;
				byte[] byteStudyIdentifier;
				if (sID.Length > 0)
				{
					ASCIIEncoding AE = new ASCIIEncoding();
					byteStudyIdentifier = AE.GetBytes(sID);
				}
				else
				{
					// An empty id is written as a single zero byte with length 1, not as length 0.
					byteStudyIdentifier = new byte[1]; // size 1 for zero string
				}

				// Image throws if StudyMapInstanceId is null.
				if (PulseRev < CPULSEMAPREVNBR2)
				{
					return ConvertPacketToByteArrayOld(byteStudyIdentifier);
				}

				return ConvertPacketToByteArray(byteStudyIdentifier);
			}
		}

		/// <summary>
		///		This method converts a version 2 and above pulse packet
		///		to a byte array.
		/// </summary>
		/// <param name="byteStudyIdentifier">The study identifier.</param>
		/// <returns></returns>
		private byte[] ConvertPacketToByteArray(byte[] byteStudyIdentifier)
		{
			//                        pulse+      rev + product  serialNbr + testDate +        stdid+      lifetime + dpnCheck + gender   limb   age    ht     wt      aLLN    cLLN
			ushort packetSize = (ushort)(1 + 2 + 1 + 1 + 4 + 4 + 1 + byteStudyIdentifier.Length + 4 + 4 + 1 + 1 + 1 + 1 + 2 + 4 + 4);
			byte[] image = new byte[packetSize];
			int index = 0;
			image[index++] = (byte)PacketIds.PulsePkt;

			// packet size for this packet
			byte[] temp = BitConverter.GetBytes(packetSize);
			Buffer.BlockCopy(temp, 0, image, index++, 1);
			Buffer.BlockCopy(temp, 1, image, index++, 1);

			// pulse packet seq [!all artifacts have the seq byte as the fsi byte!]
			image[index++] = CPULSEMAPREVNBR;

			// product
			image[index++] = ProductCode;

			// serial number
			byte[] serialNbr = BitConverter.GetBytes(ReporterSerialNbr);
			index += MemoryMap.CopyBytes(image, index, serialNbr);

			// test date
			temp = BitConverter.GetBytes(TestDate);
			index += MemoryMap.CopyBytes(image, index, temp);

			// study instance guid
			temp = new byte[1] { (byte)byteStudyIdentifier.Length };
			Buffer.BlockCopy(temp, 0, image, index++, 1);
			index += MemoryMap.CopyBytes(image, index, byteStudyIdentifier);

			// life time ordinal
			temp = BitConverter.GetBytes(LifeTimeTestOrdinal);
			index += MemoryMap.CopyBytes(image, index, temp);

			// check serial number
			temp = BitConverter.GetBytes(DPNCheckSerialNbr);
			index += MemoryMap.CopyBytes(image, index, temp);

			image[index++] = Gender;
			image[index++] = Limb;
			image[index++] = Age;
			image[index++] = Height;

			// weight
			temp = BitConverter.GetBytes(Weight);
			index += MemoryMap.CopyBytes(image, index, temp);

			// amp and cv normal limits
			temp = BitConverter.GetBytes(AmpLLN);
			index += MemoryMap.CopyBytes(image, index, temp);
			temp = BitConverter.GetBytes(CvLLN);
			index += MemoryMap.CopyBytes(image, index, temp);

			return image;
		}

		private byte[] ConvertPacketToByteArrayOld(byte[] byteStudyIdentifier)
		{
			//                        pulse+      rev + serialNbr + testDate +        stdid   +       chksum
			byte[] image = new byte[1 + 2 + 1 + 4 + 4 + 1 + byteStudyIdentifier.Length + 2];
			int index = 0;
			ushort usChecksum = 0;

			image[index] = (byte)PacketIds.PulsePkt;
			usChecksum += image[index++];

			byte[] temp = BitConverter.GetBytes((ushort)(15 + byteStudyIdentifier.Length));
			image[index] = temp[0];
			// The checksum is the 16-bit sum of every byte written before it and wraps on
			// overflow.
			usChecksum += image[index++];
			image[index] = temp[1];
			usChecksum += image[index++];

			image[index] = PulseRev;
			usChecksum += image[index++];

			byte[] serialNbr = BitConverter.GetBytes(ReporterSerialNbr);
			for (int i = 0; i < serialNbr.Length; ++i)
			{
				image[index] = serialNbr[i];
				usChecksum += image[index++];
			}

			temp = BitConverter.GetBytes(TestDate);
			for (int i = 0; i < temp.Length; ++i)
			{
				image[index] = temp[i];
				usChecksum += image[index++];
			}

			image[index] = (byte)byteStudyIdentifier.Length;
			usChecksum += image[index++];

			for (int i = 0; i < byteStudyIdentifier.Length; ++i)
			{
				image[index] = byteStudyIdentifier[i];
				usChecksum += image[index++];
			}

			temp = BitConverter.GetBytes(usChecksum);
			image[index++] = temp[0];
			image[index++] = temp[1];

			return image;
		}
	}
}
