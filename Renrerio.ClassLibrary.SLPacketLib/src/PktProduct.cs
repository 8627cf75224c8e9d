using System;

namespace Renrerio.ClassLibrary.SLPacketLib
{
	/// <summary>
	///		This class embodies the Product packet data.
	/// </summary>
	public class PktProduct
	{
		/// <summary>
		///		The memory map revision assumed for usb device attached buffers.
		/// </summary>
		private const byte FILEMAPREVNBR = 18;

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

		/// <summary>
		///		Holds the product code.
		/// </summary>
		public byte Product { get; set; }

		/// <summary>
		///		Holds the hardware model code.
		/// </summary>
		public byte Model { get; set; }

		/// <summary>
		///		Holds the memory map revision.
		/// </summary>
		public byte MapRev { get; set; }

		/// <summary>
		///		This is the StudyMap Id, if defined.
		///		Not each product requires it so it could be null.
		/// </summary>
		public byte[] MapId { get; set; }

		#region Constructors

		/// <summary>
		///		The default constructor
		/// </summary>
		public PktProduct()
		{
		}

		/// <summary>
		///		The constructor initializing from the
		///		usb device attached buffer.
		///		Per 30197-P0004 spec 6.2.3.
		/// </summary>
		/// <param name="pktIdx">First product packet begins at [5]</param>
		/// <param name="usbBuffer">The usb device attached buffer.</param>
		public PktProduct(int pktIdx, byte[] usbBuffer)
		{
			// Since recvd from the USB attached DDP, sequence
			// and count are assumed ZERO.
			PktId = (byte)PacketIds.ProductPkt;
			MapIndex = 0;
			Exception = null;

			// all usb device attached buffers only have one product packet
			pktSize = 7;

			Product = usbBuffer[pktIdx + 1];
			Model = usbBuffer[pktIdx + 2];
			// Buffers read from a USB device carry no revision, so the fixed file revision is
			// assumed.
			MapRev = FILEMAPREVNBR;
			MapId = null;
		}

		/// <summary>
		///		This constructor initializes the product pkt
		///		using a state binary file.
		/// </summary>
		/// <param name="buffer">A pkt buffer</param>
		/// <param name="index">Starting index of this packet within buffer</param>
		public PktProduct(byte[] buffer, int index)
		{
			const int FIRSTIndex = 3; // product[3]
			const byte PacketId = 0;
			const byte ProductProductCode = 32;

			// Since read from a memory binary file,
			// assume packet sequence and count are irrelevant.
			PktId = PacketId;
			MapIndex = index;
			Exception = null;

			try
			{
				// The size is read before the id check, so a wrong id still leaves PacketSize set
				// from the buffer.
				pktSize = MemoryMap.GetPacketSize(buffer, index);
				if (buffer[index] != PacketId)
				{
					throw new Exception(String.Format(Resources.Localization.Language.s_PacketExected, Resources.Localization.Language.s_Product, buffer[index], index));
				}

				// Fields start at offset 3, after the id byte and the two-byte little-endian size.
				Product = buffer[index + FIRSTIndex];
				if (Product != ProductProductCode)
				{
					throw new Exception(Resources.Localization.Language.s_ExpectedSLMemoryMapFile);
				}

				Model = buffer[index + FIRSTIndex + 1];
				MapRev = buffer[index + FIRSTIndex + 2];
				// Only map revisions 0x10 to 0x13 load; any other value throws, and the catch
				// wraps it with the packet index.
				switch (MapRev)
				{
					case 0x10: // SL-001-P0001 T8m w/pulse
					case 0x11: // SL-001-P0002 T8m w/o pulse
					case 0x12: // SL-001-P0003 C8g and RMT8
					case 0x13: // SL-001-P0004 C8c and C8g
						break;

					default:
						throw new Exception(Resources.Localization.Language.s_MemoryMapRevisionNotSupported);
				}

				// PktId is set to zero just above, so this check never throws here.
				if (PktId != PacketId)
				{
					throw new Exception(Resources.Localization.Language.s_expectedProductNotfound);
				}

				// A packet of 6 bytes has no id-length byte; anything longer must hold the length
				// byte and exactly that many id bytes.
				if (pktSize == 6)
				{
					// device w/no StudyMap, so pkt has no optional field ID
					MapId = null;
				}
				else
				{
					// fetch the optional field, StudyMap ID
					int nIdSize = buffer[index + FIRSTIndex + 3];
					int nIdIdx = FIRSTIndex + 4;

					// The length byte must account for the rest of the packet. For example, a size
					// of 12 at offset 7 needs a length of 5.
					if (nIdSize + nIdIdx != pktSize)
					{
						throw new Exception(Resources.Localization.Language.s_IdSizeUnexpected);
					}

					nIdIdx += index;
					MapId = new byte[nIdSize];

					for (int i = 0; i < nIdSize; ++i)
					{
						MapId[i] = buffer[nIdIdx + i];
					}
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
				// Exception keeps the inner error, and the rethrown message adds the packet name
				// and start index.
				throw new Exception(String.Format(Resources.Localization.Language.s_PacketErrorIndex, Resources.Localization.Language.s_Product, index, ex.Message));
			}
		}

		#endregion Constructors

		/// <summary>
		///		This method accesses the packet as a byte array
		/// </summary>
		public byte[] Packet
		{
			get
			{
				byte bIdLength = 0;
				if (MapId == null)
				{
					bIdLength = 0;
				}
				else
				{
					bIdLength = (byte)MapId.Length;
				}

				// Seven fixed bytes plus the id. The length is cast to a byte, so an id over 255
				// bytes gives a wrong length field.
				byte[] image = new byte[7 + bIdLength];

				int index = 0;
				image[index++] = (byte)PacketIds.ProductPkt;
				byte[] packetSize = BitConverter.GetBytes((ushort)image.Length);
				image[index++] = packetSize[0];
				image[index++] = packetSize[1];
				image[index++] = Product;
				image[index++] = Model;
				// to be compatible we are to set this based upon making sure we are set to current
				image[index++] = MemoryMap.MapRevNbr;
				image[index++] = bIdLength;

				if (MapId != null)
				{
					for (int i = 0; i < MapId.Length; ++i)
					{
						image[index++] = MapId[i];
					}
				}

				return image;
			}
		}

		/// <summary>
		///		This packet is embedded within the Pulse packets.
		/// </summary>
		public byte[] PulsePacket
		{
			get
			{
				// This four-byte form is id, product, model and MapRev, with no size field.
				byte[] image = new byte[4];

				int index = 0;
				image[index++] = PktId;

				image[index++] = Product;
				image[index++] = Model;
				image[index] = MapRev;

				return image;
			}
		}
	}
}
