/*
 * Computes a 16-bit CRC over a byte range once, in the constructor, and exposes it through CRC.
 * Each byte goes through ComputeChecksum, which updates a high and low register pair using the two
 * 256-entry lookup tables. The register starts at zero and can consume the range forward or from
 * its last byte back to its first.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// CyclicRedundancyChecksum
    ///
    /// Calculates 16-bit Cyclic Redundancy Checksum (CRC16) using
    /// table method
    ///
    /// Ex. Code Below
    /// CyclicRedundancyChecksum crc = new CyclicRedundancyChecksum (array_of_bytes, startIndex , howMany)
    ///
    /// CRC is in ushort format
    /// </summary>
    public class CyclicRedundancyChecksum
    {
        /// <summary>
        /// Indexed by the high register after the data byte is XORed in, so it needs all 256
        /// entries; the value read becomes the new low register byte.
        /// </summary>
        readonly byte[] crc16LutLow = { 0X00,0X21,0X42,0X63,0X84,0XA5,0XC6,0XE7,0X08,0X29,0X4A,0X6B,0X8C,0XAD,0XCE,0XEF,
0X31,0X10,0X73,0X52,0XB5,0X94,0XF7,0XD6,0X39,0X18,0X7B,0X5A,0XBD,0X9C,0XFF,0XDE,
0X62,0X43,0X20,0X01,0XE6,0XC7,0XA4,0X85,0X6A,0X4B,0X28,0X09,0XEE,0XCF,0XAC,0X8D,
0X53,0X72,0X11,0X30,0XD7,0XF6,0X95,0XB4,0X5B,0X7A,0X19,0X38,0XDF,0XFE,0X9D,0XBC,
0XC4,0XE5,0X86,0XA7,0X40,0X61,0X02,0X23,0XCC,0XED,0X8E,0XAF,0X48,0X69,0X0A,0X2B,
0XF5,0XD4,0XB7,0X96,0X71,0X50,0X33,0X12,0XFD,0XDC,0XBF,0X9E,0X79,0X58,0X3B,0X1A,
0XA6,0X87,0XE4,0XC5,0X22,0X03,0X60,0X41,0XAE,0X8F,0XEC,0XCD,0X2A,0X0B,0X68,0X49,
0X97,0XB6,0XD5,0XF4,0X13,0X32,0X51,0X70,0X9F,0XBE,0XDD,0XFC,0X1B,0X3A,0X59,0X78,
0X88,0XA9,0XCA,0XEB,0X0C,0X2D,0X4E,0X6F,0X80,0XA1,0XC2,0XE3,0X04,0X25,0X46,0X67,
0XB9,0X98,0XFB,0XDA,0X3D,0X1C,0X7F,0X5E,0XB1,0X90,0XF3,0XD2,0X35,0X14,0X77,0X56,
0XEA,0XCB,0XA8,0X89,0X6E,0X4F,0X2C,0X0D,0XE2,0XC3,0XA0,0X81,0X66,0X47,0X24,0X05,
0XDB,0XFA,0X99,0XB8,0X5F,0X7E,0X1D,0X3C,0XD3,0XF2,0X91,0XB0,0X57,0X76,0X15,0X34,
0X4C,0X6D,0X0E,0X2F,0XC8,0XE9,0X8A,0XAB,0X44,0X65,0X06,0X27,0XC0,0XE1,0X82,0XA3,
0X7D,0X5C,0X3F,0X1E,0XF9,0XD8,0XBB,0X9A,0X75,0X54,0X37,0X16,0XF1,0XD0,0XB3,0X92,
0X2E,0X0F,0X6C,0X4D,0XAA,0X8B,0XE8,0XC9,0X26,0X07,0X64,0X45,0XA2,0X83,0XE0,0XC1,
0X1F,0X3E,0X5D,0X7C,0X9B,0XBA,0XD9,0XF8,0X17,0X36,0X55,0X74,0X93,0XB2,0XD1,0XF0 };

        /// <summary>
        /// Indexed the same way as crc16LutLow; the value read is XORed with the old low register
        /// byte to give the new high register byte.
        /// </summary>
        readonly byte[] crc16LutHigh = { 0X00,0X10,0X20,0X30,0X40,0X50,0X60,0X70,0X81,0X91,0XA1,0XB1,0XC1,0XD1,0XE1,0XF1,
0X12,0X02,0X32,0X22,0X52,0X42,0X72,0X62,0X93,0X83,0XB3,0XA3,0XD3,0XC3,0XF3,0XE3,
0X24,0X34,0X04,0X14,0X64,0X74,0X44,0X54,0XA5,0XB5,0X85,0X95,0XE5,0XF5,0XC5,0XD5,
0X36,0X26,0X16,0X06,0X76,0X66,0X56,0X46,0XB7,0XA7,0X97,0X87,0XF7,0XE7,0XD7,0XC7,
0X48,0X58,0X68,0X78,0X08,0X18,0X28,0X38,0XC9,0XD9,0XE9,0XF9,0X89,0X99,0XA9,0XB9,
0X5A,0X4A,0X7A,0X6A,0X1A,0X0A,0X3A,0X2A,0XDB,0XCB,0XFB,0XEB,0X9B,0X8B,0XBB,0XAB,
0X6C,0X7C,0X4C,0X5C,0X2C,0X3C,0X0C,0X1C,0XED,0XFD,0XCD,0XDD,0XAD,0XBD,0X8D,0X9D,
0X7E,0X6E,0X5E,0X4E,0X3E,0X2E,0X1E,0X0E,0XFF,0XEF,0XDF,0XCF,0XBF,0XAF,0X9F,0X8F,
0X91,0X81,0XB1,0XA1,0XD1,0XC1,0XF1,0XE1,0X10,0X00,0X30,0X20,0X50,0X40,0X70,0X60,
0X83,0X93,0XA3,0XB3,0XC3,0XD3,0XE3,0XF3,0X02,0X12,0X22,0X32,0X42,0X52,0X62,0X72,
0XB5,0XA5,0X95,0X85,0XF5,0XE5,0XD5,0XC5,0X34,0X24,0X14,0X04,0X74,0X64,0X54,0X44,
0XA7,0XB7,0X87,0X97,0XE7,0XF7,0XC7,0XD7,0X26,0X36,0X06,0X16,0X66,0X76,0X46,0X56,
0XD9,0XC9,0XF9,0XE9,0X99,0X89,0XB9,0XA9,0X58,0X48,0X78,0X68,0X18,0X08,0X38,0X28,
0XCB,0XDB,0XEB,0XFB,0X8B,0X9B,0XAB,0XBB,0X4A,0X5A,0X6A,0X7A,0X0A,0X1A,0X2A,0X3A,
0XFD,0XED,0XDD,0XCD,0XBD,0XAD,0X9D,0X8D,0X7C,0X6C,0X5C,0X4C,0X3C,0X2C,0X1C,0X0C,
0XEF,0XFF,0XCF,0XDF,0XAF,0XBF,0X8F,0X9F,0X6E,0X7E,0X4E,0X5E,0X2E,0X3E,0X0E,0X1E };

        public CyclicRedundancyChecksum(byte[] data, int startIndex, int length) : this(data, startIndex, length, false)
        { }

        /// <summary>
        /// With isDecrement true the bytes go from startIndex + length - 1 down to startIndex. A
        /// length of zero or less runs no loop and leaves CRC at 0; an index outside data throws
        /// IndexOutOfRangeException.
        /// </summary>
        public CyclicRedundancyChecksum(byte[] data, int startIndex, int length, bool isDecrement)
        {
            byte crchi = crc_byte_high = 0;
            byte crclo = crc_byte_low = 0;

            if (isDecrement)
            {
                for (int i = startIndex + length - 1; i >= startIndex; i--)
                    ComputeChecksum(data[i], ref crchi, ref crclo);
            }
            else
            {
                for (int i = startIndex; i < startIndex + length; i++)
                    ComputeChecksum(data[i], ref crchi, ref crclo);
            }

            crc_byte_high = crchi;
            crc_byte_low = crclo;

            // The low register byte goes in the upper half of the result: with crclo 0x12 and
            // crchi 0x34, 0x1200 + 0x34 gives 0x1234.
            crc = (ushort)((crc_byte_low << 8) + crc_byte_high);
        }

        /// <summary>
        /// One table step per byte, so the result depends on the order the constructor feeds bytes
        /// in.
        /// </summary>
        private void ComputeChecksum(byte databyte, ref byte crchi, ref byte crclo)
        {
            crchi ^= databyte;
            // The new low byte is saved in t before crchi is overwritten, because both tables must
            // be read with the same index.
            byte t = crc16LutLow[crchi];
            crchi = (byte)(crclo ^ crc16LutHigh[crchi]);
            crclo = t;
        }

        /// <summary>
        /// Set only in the constructor, so an instance's checksum never changes after creation.
        /// </summary>
        readonly byte crc_byte_high;
        readonly byte crc_byte_low;
        readonly ushort crc;

        /// <summary>
        /// CRC (the 16-bit Cyclic Redundancy Checksum)
        /// </summary>
        public ushort CRC
        {
            get { return crc; }
        }

    }
}
