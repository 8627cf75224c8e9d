/*
 * Holds the stimulation and recording site bytes, the distance between them, a temperature and its
 * deviation. It converts them to and from a fixed-size memory-map packet. One constructor fills in
 * default sites and distance around caller-given temperatures, another parses a packet at a buffer
 * offset, and Packet writes the same layout back.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktLocation {
        /// <summary>
        /// Distance assigned by the temperature-only constructor.
        /// </summary>
        internal const float CDISTANCE_STIMULATOR_RECORDER = 92.2F;
        private int pktSize;

        // Relative Position in map
        public byte PktId { get; set; }
        public int MapIndex { get; set; }
        public int PacketSize { get { return pktSize; } }

        public Exception Exception { get; set; }

        // Specific content
        public byte StimSite { get; set; }
        public byte RecordSite { get; set; }
        public float StimRecDistance { get; set; }
        public float Temperature { get; set; }
        public float TemperatureDeviation { get; set; }

        public PktLocation() { }

        /// <summary>
        /// Builds a record with MapIndex 0, sites 15 and 45 and the default distance; only the two
        /// temperature values come from the caller.
        /// </summary>
        public PktLocation(float temperature, float tempDeviation) {
            PktId = (byte)PacketIds.LocationPkt;
            MapIndex = 0;
            Exception = null;

            pktSize = (int)PktSizes.LocationPkt;
            StimSite = 15;
            RecordSite = 45;
            StimRecDistance = CDISTANCE_STIMULATOR_RECORDER;
            this.Temperature = temperature;
            this.TemperatureDeviation = tempDeviation;
        }
        
        /// <summary>
        /// Layout from index: id at 0 and length at 1 and 2, then the stim site at 3 and the record
        /// site at 4. Distance, temperature and deviation follow as 4-byte floats at 5, 9 and 13,
        /// ending at offset 17.
        /// </summary>
        public PktLocation(Byte[] buffer, int index) {
            PktId = (byte)PacketIds.LocationPkt;
            MapIndex = index;
            Exception = null;

            try {
                pktSize = MemoryMap.GetPacketSize(buffer, index);

                if(buffer[index] != (byte)PacketIds.LocationPkt) {
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_Location, buffer[index], index));
                }

                StimSite = buffer[index + 3];
                RecordSite = buffer[index + 4];
                StimRecDistance = BitConverter.ToSingle(buffer, index + 5);
                Temperature = BitConverter.ToSingle(buffer, index + 9);
                TemperatureDeviation = BitConverter.ToSingle(buffer, index + 13);
            } catch(Exception e) {
                // The cause is stored in Exception, and its message is wrapped with the location
                // label and the index.
                Exception = e;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_Location, index, e.Message));
            }
        }
     
        /// <summary>
        /// The length field comes from PktSizes.LocationPkt, not from the size read by the parser,
        /// so a rebuilt packet has the fixed size.
        /// </summary>
        public byte[] Packet {
            get {
                byte[] buffer = new byte[(int)PktSizes.LocationPkt];
                int index = 0;

                buffer[index++] = (byte)PacketIds.LocationPkt;

                byte[] bytes = BitConverter.GetBytes((UInt16)PktSizes.LocationPkt);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                buffer[index++] = StimSite;
                buffer[index++] = RecordSite;

                bytes = BitConverter.GetBytes(StimRecDistance);
                index += MemoryMap.CopyBytes(buffer, index, bytes);

                bytes = BitConverter.GetBytes(Temperature);
                index += MemoryMap.CopyBytes(buffer, index, bytes);

                bytes = BitConverter.GetBytes(TemperatureDeviation);
                index += MemoryMap.CopyBytes(buffer, index, bytes);

                return buffer;
            }
        }
    }
}
