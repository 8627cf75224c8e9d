using System;
using System.Text;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.ClassLibrary.SLPacketLib
{
	/// <summary>
	///		This class embodies the Review Response packet data.
	/// </summary>
	public class PktReviewResults
	{
		private int pktSize;
		private byte tbd;

		/// <summary>
		///		Declares the packet id.
		/// </summary>
		public byte PktId { get; set; }

		/// <summary>
		///		This property identifies the packet size.
		/// </summary>
		public int PacketSize
		{
			get { return pktSize; }
		}

		/// <summary>
		///		The response date which uses a DateTime().ToUnixUtcTime().
		/// </summary>
		public int ResultOn { get; set; }

		/// <summary>
		///		The review status of the request.
		/// </summary>
		public ReviewRequestState State { get; set; }

		/// <summary>
		///		The response result.
		/// </summary>
		public string Result { get; set; }

		/// <summary>
		//		The index into the map
		/// <summary>
		public int MapIndex { get; set; }

		/// <summary>
		///		If an error is encountered when processing
		///		this packet then we set to non-zero
		/// </summary>
		public Exception Exception { get; set; }

		#region Constructors

		/// <summary>
		///		Constructor to initialize the Review Response packet.
		/// </summary>
		/// <param name="dtResultOn">The date of the response.</param>
		/// <param name="reviewResponse">The review response result.</param>
		public PktReviewResults(DateTime dtResultOn, string reviewResponse)
		{
			PktId = (byte)PacketIds.ReviewResponsePkt;
			pktSize = 9;
			ResultOn = UnixUtcTime.ToUnixUtcTime(dtResultOn);
			State = ReviewRequestState.Submitting;		// defaults to submitting
			tbd = 0x00;
			Result = reviewResponse;

			// not used since not persisted into our memory map
			MapIndex = 0;
		}

		/// <summary>
		///		Constructor to initialize the Review Response packet.
		/// </summary>
		/// <param name="buffer">A byte array.</param>
		/// <param name="index">Start of the integral packet at [index].</param>
		public PktReviewResults(byte[] buffer, int index)
		{
			// This value is replaced by the buffer byte once the id check passes.
			PktId = 0x05;
			MapIndex = index;
			Exception = null;

			try
			{
				if (buffer[index] != (byte)PacketIds.ReviewResponsePkt)
				{
					throw new Exception(Resources.Localization.Language.s_ExpectingReviewResponsePacketId);
				}

				PktId = buffer[index];
				pktSize = BitConverter.ToUInt16(buffer, index + 1);
				// The declared size must fit inside the buffer.
				if (index + pktSize > buffer.Length)
				{
					throw new Exception(String.Format(Resources.Localization.Language.s_CurruptTruncatedPacketDetected, index));
				}

				ResultOn = BitConverter.ToInt32(buffer, index + 3);	// in seconds
				State = (ReviewRequestState)buffer[index + 7];
				tbd = buffer[index + 8];

				// Any bytes after the fixed 9-byte header are the result text.
				if (pktSize > 9)
				{
					string s;
					GetStringField(buffer, index + 9, pktSize - 9, out s);
					Result = s;
				}
				else
				{
					Result = String.Empty;
				}
			}
			catch (Exception ex)
			{
				// Errors are stored but not rethrown, unlike the other packet readers, so callers
				// must check Exception.
				Exception = ex;
			}
		}

		/// <summary>
		///		This method extracts string data which is written as a multi-byte string.
		/// </summary>
		/// <param name="buffer">Byte buffer containing string to be decoded.</param>
		/// <param name="idxPos">Starting index within buffer; string value.</param>
		/// <param name="fieldSize">Number of bytes for overall field.</param>
		/// <param name="value">Out param, decoded multi-byte string.</param>
		/// <returns></returns>
		private int GetStringField(byte[] buffer, int idxPos, int fieldSize, out string value)
		{
			if (idxPos + fieldSize > buffer.Length)
			{
				throw new Exception(Resources.Localization.Language.s_TruncaterReviewResultsPacketFieldSize);
			}

			string s = String.Empty;
			// pos is iterated by 2 because each char is stored as two bytes
			for (int i = idxPos; i < idxPos + fieldSize; i += 2)
			{
				s += BitConverter.ToChar(buffer, i).ToString();
			}
			value = s;
			return fieldSize;
		}

		#endregion Constructors

		/// <summary>
		///		This method accesses the packet as a byte array
		/// </summary>
		public byte[] Packet
		{
			get
			{
				byte[] stringData;

				// Result must not be null. A blank or all-space result writes no text, so the
				// packet stays 9 bytes.
				if (Result.Trim().Length > 0)
				{
					stringData = MemoryMap.ConvertStringField(Result);
					pktSize = 9 + stringData.Length;
				}
				else
				{
					stringData = null;
					pktSize = 9;
				}

				byte[] image = new byte[pktSize];

				int index = 0;
				image[index++] = (byte)PacketIds.ReviewResponsePkt;
				// the size of this packet
				byte[] bytes = BitConverter.GetBytes((ushort)image.Length);
				image[index++] = bytes[0];
				image[index++] = bytes[1];

				bytes = BitConverter.GetBytes(ResultOn);
				for (int i = 0; i < bytes.Length; ++i)
				{
					image[index++] = bytes[i];
				}

				image[index++] = (byte)State;
				// The reserved byte is always written as zero, even when a value was read into
				// tbd.
				image[index++] = 0x00;

				if (stringData != null)
				{
					for (int i = 0; i < stringData.Length; ++i)
					{
						image[index++] = stringData[i];
					}
				}

				return image;
			}
		}
	}
}
