/*
 * Holds one device record (serial number, hardware and firmware revisions, and up to four odometer
 * counters) and moves it between three byte forms. Two constructors read a raw buffer at a
 * caller-given offset, where the serial is eight ASCII characters and the odometers are passed in
 * separately. The third parses a memory-map packet and records its offset, its size and whether
 * its id marked it as pulse-recorded. Packet rebuilds the memory-map form and PulsePacket a fixed
 * 22-byte form. The memory-map parser and Packet both consult MemoryMap.MapRevNbr, so the odometer
 * 3 and 4 fields exist only when that revision is above 16 at the time of the call.
 */
using System;
using System.Text;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktDevice {
        public const byte PULSEDEVICEPACKETID = 1;
        public const byte PULSEPDOMETERSPACKETID = 6;
        /// <summary>
        /// Substituted when the eight serial characters read from a raw buffer do not parse as an
        /// int.
        /// </summary>
        private const string DEFAULT_SERIAL_NUMBER = "12345678";
        private const string SERIAL_NUMBER_FORMAT = "00000000";
        private const string START_SERIAL_NUMBER_GEN_DEVICE_TWO = "15";

        private int pktSize;
        private bool isPulseRecorded;

        // Relative Position in map
        public byte PktId { get; set; }
        public int MapIndex { get; set; }
        public int PacketSize { get { return pktSize; } }

        public Exception Exception { get; set; }

        // Specific content
        public string SerialNbr { get; set; }
        public byte HwRevMajor { get; set; }
        public byte HwRevMinor { get; set; }
        public byte FwRevMajor { get; set; }
        public byte FwRevMinor { get; set; }
        public byte FwRevBuild { get; set; }

        public uint Odometer1 { get; set; }
        public uint Odometer2 { get; set; }
        public int Odometer3 { get; set; }
        public int Odometer4 { get; set; }
        /// <summary>
        /// Sum of the first two odometers only; e.g. 120 and 35 give 155.
        /// </summary>
        public int LifeTimeTestOrdinal {
            get { return (int)(this.Odometer1 + this.Odometer2); }
        }

        public bool IsPulseRecorded {
            get { return this.isPulseRecorded; }
            set { this.isPulseRecorded = value; }
        }

        public GenDevice GetGenDevice {
            get {
                // Only serials beginning with "15" count as GenDevice.Two; every other serial, the
                // fallback included, gives GenDevice.One.
                if(!SerialNbr.StartsWith(START_SERIAL_NUMBER_GEN_DEVICE_TWO)) {
                    return GenDevice.One;
                }
                return GenDevice.Two;
            }
        }

        public PktDevice() { }

        /// <summary>
        /// Reads a raw buffer where the packet starts at pktIdx: revision bytes at offsets 1 to 4
        /// and an eight-character ASCII serial at 5 to 12. Odometers 1 and 2 come from the caller,
        /// 3 and 4 are set to -1, and the size is fixed at 27.
        /// </summary>
        public PktDevice(int pktIdx, byte[] usbBuffer, ushort odometer1, ushort odometer2) {
            this.PktId = (byte)PacketIds.DevicePkt;
            this.MapIndex = 0;
            this.Exception = null;

            this.pktSize = 27;

            this.HwRevMajor = usbBuffer[pktIdx + 1];
            this.HwRevMinor = usbBuffer[pktIdx + 2];
            this.FwRevMajor = usbBuffer[pktIdx + 3];
            this.FwRevMinor = usbBuffer[pktIdx + 4];

            for(int i = 0; i < 8; i++) {
                // SerialNbr starts out null, and appending a string to null gives just that
                // string, so the loop builds the serial one character at a time.
                this.SerialNbr += Convert.ToChar(usbBuffer[pktIdx + 5 + i]).ToString();
            }
            int result;
            // A serial that does not parse as an int is replaced, which keeps the int.Parse call
            // in Packet working for this object.
            if(!int.TryParse(SerialNbr, out result)) {
                this.SerialNbr = DEFAULT_SERIAL_NUMBER;
            }

            this.Odometer1 = odometer1;
            this.Odometer2 = odometer2;
            this.Odometer3 = -1;
            this.Odometer4 = -1;
            this.FwRevBuild = 0;
        }

        /// <summary>
        /// Same layout as the constructor above, except that the caller also supplies odometers 3
        /// and 4.
        /// </summary>
        public PktDevice(int pktIdx, byte[] usbBuffer, ushort odometer1, ushort odometer2, ushort odometer3, ushort odometer4) {
            this.PktId = (byte)PacketIds.DevicePkt;
            this.MapIndex = 0;
            this.Exception = null;

            this.pktSize = 27;

            this.HwRevMajor = usbBuffer[pktIdx + 1];
            this.HwRevMinor = usbBuffer[pktIdx + 2];
            this.FwRevMajor = usbBuffer[pktIdx + 3];
            this.FwRevMinor = usbBuffer[pktIdx + 4];

            for(int i = 0; i < 8; i++) {
                this.SerialNbr += Convert.ToChar(usbBuffer[pktIdx + 5 + i]).ToString();
            }
            int result;
            if(!int.TryParse(SerialNbr, out result)) {
                this.SerialNbr = DEFAULT_SERIAL_NUMBER;
            }

            this.Odometer1 = odometer1;
            this.Odometer2 = odometer2;
            this.Odometer3 = odometer3;
            this.Odometer4 = odometer4;
            this.FwRevBuild = 0;
        }

        /// <summary>
        /// Parses a memory-map packet at index: byte 0 is the id, bytes 3 to 6 hold the serial as a
        /// 32-bit unsigned value, bytes 7 to 10 the revisions, and odometers 1 and 2 sit at 11 and
        /// 15.
        /// </summary>
        public PktDevice(byte[] buffer, int index) {
            // DevicexPkt is the device packet marked as pulse-recorded; DevicePkt is the plain one.
            if(buffer[index] == (byte)PacketIds.DevicexPkt) {
                isPulseRecorded = true;
            } else {
                isPulseRecorded = false;
            }

            // PktId is DevicePkt for both accepted ids; the difference survives only in
            // IsPulseRecorded, which Packet uses to choose the id it writes back.
            this.PktId = (byte)PacketIds.DevicePkt;
            this.MapIndex = index;
            this.Exception = null;
            try {
                this.pktSize = MemoryMap.GetPacketSize(buffer, index);

                // The size has already been read, so an unexpected id is reported through the same
                // wrapped exception as a read failure.
                if(buffer[index] != (byte)PacketIds.DevicePkt && buffer[index] != (byte)PacketIds.DevicexPkt) {
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_Device, buffer[index], index));
                }

                uint serialNbr = BitConverter.ToUInt32(buffer, index + 3);
                // Zero-padded to eight digits, e.g. 1234 becomes "00001234".
                SerialNbr = serialNbr.ToString(SERIAL_NUMBER_FORMAT);

                HwRevMajor = buffer[index + 7];
                HwRevMinor = buffer[index + 8];
                FwRevMajor = buffer[index + 9];
                FwRevMinor = buffer[index + 10];

                Odometer1 = BitConverter.ToUInt32(buffer, index + 11);
                Odometer2 = BitConverter.ToUInt32(buffer, index + 15);
                // Odometers 3 and 4 are read only for map revisions above 16; older maps get -1
                // for both.
                if(MemoryMap.MapRevNbr > 16) {
                    this.Odometer3 = BitConverter.ToInt32(buffer, index + 19);
                    this.Odometer4 = BitConverter.ToInt32(buffer, index + 23);
                } else {
                    this.Odometer3 = -1;
                    this.Odometer4 = -1;
                }

                FwRevBuild = 0;
            } catch(Exception e) {
                // The cause is stored in Exception, and its message is wrapped with the device
                // label and the index.
                Exception = e;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_Device, index, e.Message));
            }
        }

        /// <summary>
        /// Rebuilds the memory-map form. It is 19 bytes for map revisions up to 16 (1 id, 2 length,
        /// 4 serial, 4 revision and two 4-byte odometers) and 27 bytes when odometers 3 and 4 are
        /// appended.
        /// </summary>
        public byte[] Packet {
            get {
                int pktSize;
                if(MemoryMap.MapRevNbr > 16) {
                    pktSize = 27;
                } else {
                    pktSize = 19;
                }
                byte[] buffer = new byte[pktSize];
                int index = 0;

                if(!this.IsPulseRecorded) {
                    buffer[index++] = (byte)PacketIds.DevicePkt;
                } else {
                    buffer[index++] = (byte)PacketIds.DevicexPkt;
                }

                // The length bytes are skipped here and filled in at the end from the finished
                // buffer length.
                index += 2; // Len

                // The serial is written as the 32-bit value of its digits, so "00001234" becomes
                // 1234, which reverses the parser's formatting.
                byte[] bytes = BitConverter.GetBytes(int.Parse(SerialNbr));
                index += MemoryMap.CopyBytes(buffer, index, bytes);

                buffer[index++] = HwRevMajor;
                buffer[index++] = HwRevMinor;
                buffer[index++] = FwRevMajor;
                buffer[index++] = FwRevMinor;

                bytes = BitConverter.GetBytes(Odometer1);
                index += MemoryMap.CopyBytes(buffer, index, bytes);
                bytes = BitConverter.GetBytes(Odometer2);
                index += MemoryMap.CopyBytes(buffer, index, bytes);

                if(MemoryMap.MapRevNbr > 16) {
                    bytes = BitConverter.GetBytes(Odometer3);
                    index += MemoryMap.CopyBytes(buffer, index, bytes);
                    bytes = BitConverter.GetBytes(Odometer4);
                    index += MemoryMap.CopyBytes(buffer, index, bytes);
                }

                bytes = BitConverter.GetBytes((UInt16)buffer.Length);
                buffer[1] = bytes[0];
                buffer[2] = bytes[1];

                return buffer;
            }
        }

        /// <summary>
        /// Fixed 22-byte form: an id, four revision bytes, the serial as eight ASCII digits, a
        /// second id byte, then four 16-bit odometers (1 + 4 + 8 + 1 + 8 = 22).
        /// </summary>
        public byte[] PulsePacket {
            get {
                byte[] buffer = new byte[22];
                int index = 0;
                buffer[index++] = PULSEDEVICEPACKETID;
                buffer[index++] = (this.HwRevMajor);
                buffer[index++] = (this.HwRevMinor);
                buffer[index++] = (this.FwRevMajor);
                buffer[index++] = (this.FwRevMinor);
                int result;
                // A serial that does not parse is written as "00000000".
                if(!int.TryParse(this.SerialNbr, out result)) {
                    result = 0;
                }
                string serialNum = result.ToString(SERIAL_NUMBER_FORMAT);
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] numByte = encoding.GetBytes(serialNum);
                for(int i = 0; i < numByte.Length; i++) {
                    buffer[index++] = numByte[i];
                }
                buffer[index++] = PULSEPDOMETERSPACKETID;

                // Each odometer is cut to its low 16 bits, so 70000 is written as 4464 and the -1
                // placeholder of odometers 3 and 4 as 65535.
                byte[] bytes = BitConverter.GetBytes((UInt16)Odometer1);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                bytes = BitConverter.GetBytes((UInt16)Odometer2);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                bytes = BitConverter.GetBytes((UInt16)Odometer3);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                bytes = BitConverter.GetBytes((UInt16)Odometer4);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                return buffer;
            }
        }
    }
}
