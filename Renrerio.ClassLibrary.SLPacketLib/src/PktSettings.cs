/*
 * Holds the device display and practice settings and converts them to and from one settings
 * packet. The packet layout is an id byte, a two-byte length, the UTC offset and the units byte.
 * Five length-prefixed UTF-16 strings follow, then the locale, the result mask, two floats and the
 * export status. The byte-array constructor walks that layout with a running index, and
 * GetStringField reads each string and returns how far to advance. The Packet getter writes the
 * same order through ConvertStringFieldCommon. The copy constructor runs the default constructor
 * first and then overwrites only the settings fields.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// No contrains complaint about using the word Settings per requeriments.
    /// </summary>
    public class PktSettings
    {
        #region INTERFACE

        /// <summary>
        /// Packet Id (contains, PktId feature already) This is constant. Just defining it for filters
        /// </summary>
        public byte PktId { get; set; }

        /// <summary>
        /// Offset of the packet within its source buffer: the byte-array constructor stores the
        /// index it was given, and the other constructors leave it 0.
        /// </summary>
        public int MapIndex { get; set; }

        private int pktSize;
        /// <summary>
        /// Packet Size
        /// </summary>
        public int PacketSize => pktSize;

        /// <summary>
        /// Loading or assembling exception.
        /// </summary>
        public Exception Exception { get; set; }

        #endregion

        #region SETTINGS

        /// <summary>
        /// Applied UTC time difference. Minutes from UTC. Example -240, +330
        /// </summary>
        public int UtcDifference { get; set; }

        /// <summary>
        /// 0: English, 1: metric. 
        /// </summary>
        public byte MeasureUnits { get; set; }

        /// <summary>
        /// C#: Microsoft Date Format, i.e: M/d/yyyy
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// C#: Microsoft Date Format, i.e: hh:mm:ss
        /// </summary>
        public string TimeFormat { get; set; }

        /// <summary>
        /// Practice name, institution name.
        /// </summary>
        public string PracticeName { get; set; }

        /// <summary>
        /// Practice Address, line 1.
        /// </summary>
        public string PracticeAddr1 { get; set; }

        /// <summary>
        /// Practice Address, line 2
        /// </summary>
        public string PracticeAddr2 { get; set; }

        /// <summary>
        /// Language : OS Windows Locale. Example: 1033 (English) .
        /// MemoryMap.MapRevNbr > 23
        /// </summary>
        public int LocaleId { get; set; }

        /// <summary>
        /// ResultsParamMask
        /// MemoryMap.MapRevNbr > 25
        /// </summary>
        public byte ResultsParamMask { get; set; }

        /// <summary>
        /// StimWaveform Adjusted volts per division multilicanlte [mv]
        /// </summary>
        public float SwVoltsPerDiv { get; set; }

        /// <summary>
        /// StimWaveform Adjust volts Separation
        /// </summary>
        public float SwVoltsSep { get; set; }

        /// <summary>
        /// EHR Export Status.
        /// </summary>
        public byte EHRExportStatus { get; set; }
        #endregion


        /// <summary>
        /// Defaults: the local UTC offset, metric units, month/day/year date and hh:mm:ss time
        /// patterns, empty practice strings, locale 1033 and NaN for both waveform scale floats.
        /// </summary>
        public PktSettings()
        {
            PktId = (byte)PacketIds.SettingsPkt;
            MapIndex = 0;
            Exception = null;
            // 27 is the Packet total when all five strings are empty: 3 header + 4 offset + 1
            // units + 5 length bytes + 4 locale + 1 mask + 8 floats + 1 status.
            pktSize = 27; // <==== fixed size, but variable string length

            DateTime dt = DateTime.Now;
            // Local time minus its UTC equivalent gives the current offset, taken at construction.
            // For example, a UTC-4 clock yields -240 minutes and UTC+5:30 yields 330.
            TimeSpan ts = dt.Subtract(dt.ToUniversalTime());

            UtcDifference = (int)ts.TotalMinutes;
            MeasureUnits = (byte)DataContracts.MeasureUnits.Metric;
            DateFormat = "M/d/yyyy";
            TimeFormat = "hh:mm:ss";
            PracticeName = string.Empty;
            PracticeAddr1 = string.Empty;
            PracticeAddr2 = string.Empty;
            LocaleId = 1033; // English
            // Sets bits 1, 3 and 4, giving 2 + 8 + 16 = 26 (0x1A).
            ResultsParamMask = (byte)(1 << 1) | (byte)(1 << 3) | (byte)(1 << 4); // ResultParams.PVCV | ResultParams.BinsAndColumns | ResultParams.Hertz
            // NaN marks the waveform scale as not set; it is packed into the packet unchanged.
            SwVoltsPerDiv = float.NaN;
            SwVoltsSep = float.NaN;
            EHRExportStatus = 0;
        }

        /// <summary>
        /// Copies only the settings fields. PktId, MapIndex, packet size and UtcDifference keep
        /// what the default constructor set, so the UTC offset comes from this machine's clock, not
        /// from the source object.
        /// </summary>
        public PktSettings(PktSettings pktSettings) : this()
        {
            this.MeasureUnits = pktSettings.MeasureUnits;
            this.DateFormat = pktSettings.DateFormat;
            this.TimeFormat = pktSettings.TimeFormat;
            this.PracticeName = pktSettings.PracticeName;
            this.PracticeAddr1 = pktSettings.PracticeAddr1;
            this.PracticeAddr2 = pktSettings.PracticeAddr2;
            this.LocaleId = pktSettings.LocaleId;
            this.ResultsParamMask = pktSettings.ResultsParamMask;
            this.SwVoltsPerDiv = pktSettings.SwVoltsPerDiv;
            this.SwVoltsSep = pktSettings.SwVoltsSep;
            this.EHRExportStatus = pktSettings.EHRExportStatus;
        }

        // Settings are not above 255 bytes of UTF-16
        public PktSettings(byte[] buffer, int index)
        {
            PktId = (byte)PacketIds.SettingsPkt;
            MapIndex = index;
            Exception = null;

            try
            {
                // Any failure in this block, including reading past the end of a short buffer, is
                // caught below and rethrown with the packet index.
                pktSize = MemoryMap.GetPacketSize(buffer, index);

                if (buffer[index] != (byte)PacketIds.SettingsPkt)
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_Settings, buffer[index], index));

                // After the id byte and two size bytes come a four-byte UTC offset at +3 and the
                // units byte at +7.
                UtcDifference = BitConverter.ToInt32(buffer, index + 3);

                int currIdx = index + 3 + 4;
                MeasureUnits = buffer[currIdx++];

                // Each string field is a length byte followed by that many UTF-16 bytes. Adding 1
                // for the prefix plus the returned byte count moves currIdx to the next field.
                int strSize = GetStringField(buffer, currIdx, out string sValue);
                // Trim removes any leading or trailing spaces stored in the packet, for all five
                // strings.
                DateFormat = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                TimeFormat = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                PracticeName = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                PracticeAddr1 = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                PracticeAddr2 = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                // The tail is fixed-width: 4-byte locale, mask byte, two 4-byte floats, then the
                // status byte. Multi-byte values are read in the platform's byte order.
                LocaleId = BitConverter.ToInt32(buffer, currIdx); currIdx += 4;
                ResultsParamMask = buffer[currIdx++];
                SwVoltsPerDiv = BitConverter.ToSingle(buffer, currIdx); currIdx += 4;
                SwVoltsSep = BitConverter.ToSingle(buffer, currIdx); currIdx += 4;
                EHRExportStatus = buffer[currIdx];
            }
            catch (Exception ex)
            {
                // The original error stays on Exception. The thrown exception carries a localized
                // message with the packet index and the inner message.
                Exception = ex;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_Settings, index, ex.Message));
            }
        }

        public byte[] Packet
        {
            get
            {
                // Date and time patterns are trimmed before sizing and writing, and their length
                // bytes come from these trimmed counts. The three practice strings are measured
                // untrimmed.
                int dateBytesLen = DateFormat.Trim().Length * 2;
                int timeBytesLen = TimeFormat.Trim().Length * 2;

                // Adds 27 fixed bytes to two bytes per character of each string. Example: date
                // "M/d/yyyy" and time "hh:mm:ss" (8 characters each) with empty practice strings
                // give 27 + 16 + 16 = 59.
                int noOfBytes = 3 + 4 +
                                1 +
                                 1 + dateBytesLen +
                                 1 + timeBytesLen +
                                 1 + PracticeName.Length * 2 +
                                 1 + PracticeAddr1.Length * 2 +
                                 1 + PracticeAddr2.Length * 2 +
                                 4 +
                                 1 +
                                 8 +
                                 1;

                byte[] buffer = new byte[noOfBytes];

                int currIdx = 0;
                buffer[currIdx++] = (byte)PacketIds.SettingsPkt;

                // The size stored in bytes 1 and 2 is the same noOfBytes used to allocate the
                // buffer.
                byte[] hl = BitConverter.GetBytes((ushort)noOfBytes);
                buffer[currIdx++] = hl[0];
                buffer[currIdx++] = hl[1];

                hl = BitConverter.GetBytes(UtcDifference);

                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                buffer[currIdx++] = MeasureUnits;

                currIdx = ConvertStringFieldCommon(buffer, currIdx, DateFormat.Trim(), dateBytesLen);
                currIdx = ConvertStringFieldCommon(buffer, currIdx, TimeFormat.Trim(), timeBytesLen);
                currIdx = ConvertStringFieldCommon(buffer, currIdx, PracticeName);
                currIdx = ConvertStringFieldCommon(buffer, currIdx, PracticeAddr1);
                currIdx = ConvertStringFieldCommon(buffer, currIdx, PracticeAddr2);

                hl = BitConverter.GetBytes(LocaleId);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                buffer[currIdx++] = ResultsParamMask;

                hl = BitConverter.GetBytes(SwVoltsPerDiv);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(SwVoltsSep);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                // This is the last byte of the buffer, so the index is not advanced.
                buffer[currIdx] = EHRExportStatus;

                return buffer;
            }
        }

        /// <summary>
        /// Writes one length-prefixed string field and returns the index just past it. When
        /// fieldSize is given, it replaces the converted array's length as the prefix value.
        /// </summary>
        private int ConvertStringFieldCommon(byte[] buffer, int currentIndex, string field, int? fieldSize = null)
        {
            byte[] sArray = MemoryMap.ConvertStringField(field);

            // A null conversion result still takes one byte, a zero length, which GetStringField
            // reads back as an empty string.
            if (sArray == null)
            {
                buffer[currentIndex++] = 0x00;
            }
            else
            {
                // The cast keeps only the low 8 bits, so a field of 300 bytes would be prefixed as
                // 44 while all 300 bytes are copied after it.
                buffer[currentIndex++] = (byte)(fieldSize ?? sArray.Length);
                currentIndex += MemoryMap.CopyBytes(buffer, currentIndex, sArray);
            }

            return currentIndex;
        }

        /// <summary>
        /// Reads the length byte at idxPos and decodes the following bytes two at a time as UTF-16
        /// characters. It returns the byte count, not the character count, so the caller skips 1 +
        /// count bytes. Example: prefix 6 yields three characters.
        /// </summary>
        private int GetStringField(byte[] buffer, int idxPos, out string value)
        {
            int len = buffer[idxPos];

            // The bounds check runs before stepping past the prefix byte. Failing it throws the
            // localized truncation message, which the constructor then wraps.
            if (idxPos + len > buffer.Length)
                throw new Exception(Language.s_TruncaterReviewResultsPacketFieldSize);

            string sValue = string.Empty;
            idxPos++;
            for (int i = idxPos; i < (idxPos + len); i += 2)
                sValue += BitConverter.ToChar(buffer, i).ToString();
            value = sValue;

            return len;
        }
    }
}
