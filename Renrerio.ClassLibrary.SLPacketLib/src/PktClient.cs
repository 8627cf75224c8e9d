/*
 * Holds one client record and moves it between memory and the packet format. The parameterless
 * constructor fills defaults, the byte constructor reads a record at an offset in a memory map
 * buffer, and Packet writes the same fields back in the same order. The layout is: id at 0, a
 * 16-bit length at 1, serial at 3, product line at 7, three revision bytes at 8 to 10, transfer
 * start and end times at 11 and 15, and two 16-bit counts at 19 and 21. Multi-byte values go
 * through BitConverter, so they follow the machine's byte order.
 */
using System;
using System.Text;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktClient {
        #region Declarations
        /// <summary>
        /// Set to the PktSizes.ClientPkt value when the record is built in memory, or to the size
        /// MemoryMap.GetPacketSize reports when it is parsed; only PacketSize exposes it.
        /// </summary>
        private Int32 pktSize;

        private const string SERIAL_NUMBER_FORMAT = "00000000"; // 8 digits 0 padded
        #endregion

        #region Properties
        public Byte PktId { get; set; }
        public Int32 MapIndex { get; set; }
        public Int32 PacketSize { get { return this.pktSize; } }

        /// <summary>
        /// Set only by the parsing constructor, to the inner exception it caught before throwing
        /// its own wrapped one; it is null otherwise.
        /// </summary>
        public Exception Exception { get; set; }

        public String SerialNbr { get; set; }
        public Byte ProductLine { get; set; }
        public Byte SwRevMajor { get; set; }
        public Byte SwRevMinor { get; set; }
        public Byte SwRevBuild { get; set; }
        public Int32 XfrStartOn { get; set; }
        public Int32 XfrCompleteOn { get; set; }
        public UInt16 FileXfrCount { get; set; }
        public UInt16 FileXfrErrCount { get; set; }
        #endregion
        #region Constructors
        public PktClient() {
            this.PktId = (byte)PacketIds.ClientPkt;
            this.MapIndex = 0;
            this.Exception = null;
            this.pktSize = (int)PktSizes.ClientPkt;
            this.SerialNbr = String.Empty;
            this.ProductLine = (Byte)MapProduct.SL;
            this.SwRevMajor = 0;
            this.SwRevMinor = 0;
            this.SwRevBuild = 0;
            // Both transfer times start as the same current-time value.
            this.XfrStartOn = this.XfrCompleteOn = UnixUtcTime.ToUnixUtcTime(DateTime.Now);
            this.FileXfrCount = 0;
            this.FileXfrErrCount = 0;
        }
        /// <summary>
        /// Copies the serial, revisions and counts only. ProductLine, both transfer times and
        /// MapIndex keep the defaults from the parameterless constructor, so the copy's times are
        /// the time of copying.
        /// </summary>
        public PktClient(PktClient pktClient) : this() {
            this.SerialNbr = pktClient.SerialNbr;
            this.SwRevMajor = pktClient.SwRevMajor;
            this.SwRevMinor = pktClient.SwRevMinor;
            this.SwRevBuild = pktClient.SwRevBuild;
            this.FileXfrCount = pktClient.FileXfrCount;
            this.FileXfrErrCount = pktClient.FileXfrErrCount;
        }
        public PktClient(Byte[] buffer, Int32 index) {
            this.PktId = (Byte)PacketIds.ClientPkt;
            this.MapIndex = index;
            this.Exception = null;

            try {
                this.pktSize = MemoryMap.GetPacketSize(buffer, index);
                // The id is checked after GetPacketSize runs. Either failure lands in the catch
                // below and is rethrown with the Client label and the offset.
                if (buffer[index] != (Byte)PacketIds.ClientPkt) throw new Exception(String.Format(Resources.Localization.Language.s_PacketExected, Resources.Localization.Language.s_Client, buffer[index], index));
                UInt32 serNbr = BitConverter.ToUInt32(buffer, index + 3);
                // For example a stored 1234 becomes "00001234"; values of nine or ten digits print
                // in full, because the format only sets a minimum width.
                this.SerialNbr = serNbr.ToString(SERIAL_NUMBER_FORMAT);
                this.ProductLine = buffer[index + 7];
                this.SwRevMajor = buffer[index + 8];
                this.SwRevMinor = buffer[index + 9];
                this.SwRevBuild = buffer[index + 10];
                this.XfrStartOn = BitConverter.ToInt32(buffer, index + 11);
                this.XfrCompleteOn = BitConverter.ToInt32(buffer, index + 15);
                this.FileXfrCount = BitConverter.ToUInt16(buffer, index + 19);
                this.FileXfrErrCount = BitConverter.ToUInt16(buffer, index + 21);
            } catch (Exception e) {
                this.Exception = e;
                throw new Exception(String.Format(Resources.Localization.Language.s_PacketErrorIndex, Resources.Localization.Language.s_Client, index, e.Message));
            }
        }
        #endregion

        #region Properties
        public Byte[] Packet {
            get {
                Byte[] buffer = new Byte[(int)PktSizes.ClientPkt];
                Int32 index = 0;

                buffer[index++] = (byte)PacketIds.ClientPkt;
                index += 2; // leave room for length field
                // SerialNbr must be text that Int32.Parse accepts; the empty default from the
                // parameterless constructor makes this throw FormatException.
                Byte[] temp = BitConverter.GetBytes(Int32.Parse(this.SerialNbr));
                index += MemoryMap.CopyBytes(buffer, index, temp);
                buffer[index++] = this.ProductLine;
                buffer[index++] = this.SwRevMajor;
                buffer[index++] = this.SwRevMinor;
                buffer[index++] = this.SwRevBuild;
                temp = BitConverter.GetBytes(this.XfrStartOn);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.XfrCompleteOn);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.FileXfrCount);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.FileXfrErrCount);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];

                // The length field is filled last and holds the whole buffer length, which is the
                // PktSizes.ClientPkt value.
                temp = BitConverter.GetBytes((UInt16)buffer.Length);
                buffer[1] = temp[0];
                buffer[2] = temp[1];
                return buffer;
            }
        }
        #endregion
    }
}
