using System;
using System.Collections.Generic;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// The Pulse Stimulation Cycle class
    /// </summary>
    public class PktStimCycle
    {
        #region INTERFACE

        /// <summary>
        /// Packet Id for the Pulse Stim Cycle packet 
        /// </summary>
        public const byte PULSESTIMCYCLEPACKETID = 0x05;

        /// <summary>
        /// Packet Id (Already contained in the packet, replicated here for defining no-param constructor)
        /// </summary>
        public byte PktId { get; set; }

        /// <summary>
        /// 0 for cycles cut out of a pulse snap packet; the buffer offset for standalone packets.
        /// </summary>
        public int MapIndex { get; set; }

        private int pktSize;
        /// <summary>
        /// 0x11 = 17 bytes: header 3, two floats 8, then three ushorts 6.
        /// </summary>
        public int PacketSize => pktSize;

        /// <summary>
        /// Loading or assembling exception.
        /// </summary>
        public Exception Exception { get; set; }

        #endregion

        #region  SETTINGS

        /// <summary>
        /// The stimulus requested current
        /// </summary>
        public float StimCurrentRequested { get; set; }
        /// <summary>
        /// The stimulus actual delivered current
        /// </summary>
        public float StimCurrentDelivered { get; set; }
        /// <summary>
        /// The acquisition monitor channel
        /// </summary>
        public ushort AcqChannel { get; set; }

        /// <summary>
        ///  Type unused field
        /// </summary>
        public ushort Type { get; set; }

        /// <summary>
        /// ok or volt out of range (drop) or current out of range (spike) 
        /// </summary>
        public StimCycleStatus Status { get; set; }

        #endregion

        /// <summary>
        /// Static Factory method to load the Cycles from the complex pulse snap packet.
        /// </summary>
        /// <param name="pktIdx">Packet Index to get the full collection</param>
        /// <param name="usbBuffer">The USB buffer of the full pulse snap packet</param>
        /// <param name="stimCount">By design, 20, but can be less</param>
        /// <returns>The collection of pulse stimulation cycles packets</returns>
        public static List<PktStimCycle> LoadStimCycles(int pktIdx, byte[] usbBuffer, int stimCount)
        {
            // stimCount is not checked against the buffer length; too large a count throws from
            // BitConverter.
            List<PktStimCycle> stimCycles = new List<PktStimCycle>();
            for (int ix = 0; ix < stimCount; ix++)
            {
                PktStimCycle stimCycle = new PktStimCycle(ix, pktIdx, usbBuffer);
                stimCycles.Add(stimCycle);
            }
            return stimCycles;
        }
        private PktStimCycle(int cycleNbr, int pktIdx, byte[] usbBuffer)
        {
            // Both constructors set id 0x15, not PULSESTIMCYCLEPACKETID.
            PktId = (byte)PacketIds.StimCyclePkt;
            MapIndex = 0;
            Exception = null;
            pktSize = (int)PktSizes.StimCyclePkt;
            // Cycles are packed 10 bytes each after one leading byte, e.g. cycle 2 starts at
            // pktIdx + 21.
            int dataIdx = pktIdx + 1 + cycleNbr * 10;
            // In the pulse snap layout the currents are ushort values, widened into floats.
            this.StimCurrentRequested = BitConverter.ToUInt16(usbBuffer, dataIdx);
            this.StimCurrentDelivered = BitConverter.ToUInt16(usbBuffer, dataIdx + 2);
            this.AcqChannel = BitConverter.ToUInt16(usbBuffer, dataIdx + 4);
            this.Status = (StimCycleStatus)BitConverter.ToUInt16(usbBuffer, dataIdx + 6);
            this.Type = BitConverter.ToUInt16(usbBuffer, dataIdx + 8);
        }

        public PktStimCycle(byte[] buffer, int index)
        {
            PktId = (byte)PacketIds.StimCyclePkt;
            MapIndex = index;
            Exception = null;

            try
            {
                pktSize = MemoryMap.GetPacketSize(buffer, index);
                if (buffer[index] != (byte)PacketIds.StimCyclePkt)
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_StimCycle, buffer[index], index));

                // In the standalone packet the currents are full 4-byte floats, unlike the pulse
                // snap layout.
                StimCurrentRequested = BitConverter.ToSingle(buffer, index + 0x3);
                StimCurrentDelivered = BitConverter.ToSingle(buffer, index + 0x7);
                AcqChannel = BitConverter.ToUInt16(buffer, index + 0xB);
                Status = (StimCycleStatus)BitConverter.ToUInt16(buffer, index + 0xD);
                Type = BitConverter.ToUInt16(buffer, index + 0xF);
            }
            catch (Exception ex)
            {
                Exception = ex;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_StimCycle, index, ex.Message));
            }
        }

        public byte[] Packet
        {
            get
            {
                byte[] buffer = new byte[(int)PktSizes.StimCyclePkt];

                int currIdx = 0;
                buffer[currIdx++] = (byte)PacketIds.StimCyclePkt;
                // The length is filled in at the end, after the buffer size is known.
                currIdx += 0x2;

                byte[] p = BitConverter.GetBytes(StimCurrentRequested);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, p);

                p = BitConverter.GetBytes(StimCurrentDelivered);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, p);

                p = BitConverter.GetBytes(AcqChannel);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, p);

                p = BitConverter.GetBytes((ushort)Status);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, p);

                p = BitConverter.GetBytes(Type);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, p);

                p = BitConverter.GetBytes((ushort)buffer.Length);
                buffer[1] = p[0];
                buffer[2] = p[1];

                return buffer;
            }
        }

        /// <summary>
        /// The 10-byte per-cycle form read by LoadStimCycles. The currents are cast to ushort, so
        /// fractions are dropped and negative or too-large values do not round-trip.
        /// </summary>
        public byte[] PulsePacket
        {
            get
            {
                var buffer = new byte[10];
                int currIdx = 0;

                var p = BitConverter.GetBytes((ushort)StimCurrentRequested);
                buffer[currIdx++] = p[0];
                buffer[currIdx++] = p[1];

                p = BitConverter.GetBytes((ushort)StimCurrentDelivered);
                buffer[currIdx++] = p[0];
                buffer[currIdx++] = p[1];

                p = BitConverter.GetBytes(AcqChannel);
                buffer[currIdx++] = p[0];
                buffer[currIdx++] = p[1];

                p = BitConverter.GetBytes((ushort)Status);
                buffer[currIdx++] = p[0];
                buffer[currIdx++] = p[1];

                p = BitConverter.GetBytes(Type);
                buffer[currIdx++] = p[0];
                buffer[currIdx++] = p[1];

                return buffer;
            }
        }
    }
}
