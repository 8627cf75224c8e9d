/*
 * Holds a test subject's demographic and clinical fields and converts them to and from one subject
 * packet. The byte-array constructor reads an id byte, two size bytes, four length-prefixed UTF-16
 * strings, gender, a four-byte birth date, height and weight, and three more strings. After those
 * come fields that depend on MemoryMap.MapRevNbr: a clinician code above 16, notes with a two-byte
 * length, and the NPI string above 18. The Packet getter converts each string with
 * MemoryMap.ConvertStringField first, sizes the buffer from the results and the same revision
 * number, and writes in the reader's order.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// No constains complaint about using the term "Subject" per requeriments 
    /// </summary>
    public class PktSubject
    {
        /// <summary>
        /// Copies of gender, birth date, height and weight taken when the object is built. In this
        /// class only the constructors write them, so later changes to the public properties leave
        /// them as they were.
        /// </summary>
        internal DateTime? DobValue;
        internal byte GenderValue;
        internal float HeightValue;
        internal float WeightValue;

        #region INTERFACE

        /// <summary>
        /// Packet Id (contains, PktId feature already) This is constant. Just defining it for filters
        /// </summary>
        public byte PktId { get; set; }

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
        /// The test subject first name. 253 single Unicode (UTF-16) characters max
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The test subject last name. 253 single Unicode (UTF-16) characters max
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The test subject identification. 253 single Unicode (UTF-16) characters max
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// There is not reference about the usage of this field
        /// Remain nullable by backward compatibility only for &lt; 1.8 Packet revision 
        /// </summary>
        [Obsolete("This field is obsolete since version 1.8")]
        public string ExamDesc { get; set; }

        /// <summary>
        /// 0:No record, 1:Male, 2:Female 
        /// </summary>
        public byte Gender { get; set; }

        /// <summary>
        /// Real Date Time for the Patient.
        /// NOT include UTC difference. Independiente field from the previous version packet (were UTC)
        /// </summary>
        public DateTime? DOB { get; set; }

        /// <summary>
        /// Height in cm, and for US/English (EA) units the value packed is in inches
        /// </summary>
        public float Height { get; set; }
        /// <summary>
        /// Weight in Kg, and for US/English (EA) units the value packed is in lbs. 
        /// </summary>
        public float Weight { get; set; }

        /// <summary>
        /// Primary Physician field. Can be nullable
        /// </summary>
        public string Physician { get; set; }

        /// <summary>
        /// NPI Number. MemoryMap.MapRevNbr > 18. Can be nullable
        /// </summary>
        public string NPINumber { get; set; }

        /// <summary>
        /// Technician field. Can be nullable
        /// </summary>
        public string Technician { get; set; }

        /// <summary>
        /// Referring Physician field. Can be nullable
        /// </summary>
        public string RefPhysician { get; set; }

        /// <summary>
        /// Clinician Interpretation code. Valid only for MemoryMap.MapRevNbr > 16.
        /// </summary>
        public ClinicalInterpretation ClinicianInterCode { get; set; }

        /// <summary>
        /// Notes. Can be nullable
        /// </summary>
        public string Notes { get; set; }

        #endregion

        public PktSubject()
        {
            PktId = (byte)PacketIds.SubjectPkt;
            MapIndex = 0;
            Exception = null;
            // 27 is the fixed part Packet adds before string bytes: 3 header, 4 length bytes for
            // the first four strings, gender, 4 DOB bytes and 8 for height and weight. The rest is
            // 3 more length bytes, the clinician code, a 2-byte notes length and the NPI length
            // byte.
            pktSize = 27; // no constant, is packet size with empty strings

            FirstName = string.Empty;
            LastName = string.Empty;
            Id = string.Empty;
            ExamDesc = string.Empty;

            // Each chained assignment gives the property and its internal copy the same default. A
            // null DOB is later packed as four zero bytes.
            GenderValue = Gender = 0;
            DobValue = DOB = null;

            // NaN marks height and weight as not entered; the float is packed unchanged.
            HeightValue = Height = float.NaN;
            WeightValue = Weight = float.NaN;
            Physician = string.Empty;
            Technician = string.Empty;
            RefPhysician = string.Empty;
            ClinicianInterCode = ClinicalInterpretation.Null;
            // NPINumber is not assigned here and stays null until set.
            Notes = string.Empty;
        }

        /// <summary>
        /// Which optional fields are read depends on MemoryMap.MapRevNbr, so that value must
        /// already match the packet's revision when this runs.
        /// </summary>
        public PktSubject(byte[] buffer, int index)
        {
            PktId = (byte)PacketIds.SubjectPkt;
            MapIndex = index;
            Exception = null;

            try
            {
                pktSize = MemoryMap.GetPacketSize(buffer, index);
                if (buffer[index] != (byte)PacketIds.SubjectPkt)
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_Subject, buffer[index], index));

                // Strings start after the id byte and the two size bytes.
                int curPos = 3;

                int currIdx = index + curPos;
                // Each short string is one length byte plus that many UTF-16 bytes, so adding 1 +
                // strSize lands on the next field. The first four strings are trimmed; Physician,
                // Technician, RefPhysician, Notes and NPINumber are kept exactly as read.
                int strSize = GetStringField(buffer, currIdx, out string sValue);
                FirstName = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                LastName = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                Id = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                ExamDesc = sValue.Trim();
                currIdx = currIdx + 1 + strSize;

                GenderValue = Gender = buffer[currIdx++];
                // Birth date is a month byte, a day byte, then a two-byte year. Example: 3, 15,
                // 1980 gives 15 March 1980.
                byte month = buffer[currIdx++];
                byte day = buffer[currIdx++];
                ushort year = BitConverter.ToUInt16(buffer, currIdx);
                // Year 0 marks an empty date and gives null whatever month and day hold. A nonzero
                // year with an impossible month or day makes DateTime throw, and the catch below
                // wraps that.
                DOB = year != 0 ? (DateTime?)new DateTime(year, month, day) : null;
                DobValue = DOB;
                currIdx += 2;
                // Height and weight are consecutive floats, so currIdx skips 8 after both.
                HeightValue = Height = BitConverter.ToSingle(buffer, currIdx);
                WeightValue = Weight = BitConverter.ToSingle(buffer, currIdx + 4);
                currIdx += 8;

                strSize = GetStringField(buffer, currIdx, out sValue);
                Physician = sValue;
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                Technician = sValue;
                currIdx = currIdx + 1 + strSize;

                strSize = GetStringField(buffer, currIdx, out sValue);
                RefPhysician = sValue;
                currIdx = currIdx + 1 + strSize;

                // At revision 16 or below there is no clinician byte, and ClinicianInterCode keeps
                // the enum's zero value.
                if (MemoryMap.MapRevNbr > 16)
                {
                    ClinicianInterCode = (ClinicalInterpretation)buffer[currIdx++];
                }

                // Notes use a two-byte length so they can exceed 255 bytes, which is why the
                // caller adds 2 instead of 1.
                strSize = GetWideStringField(buffer, currIdx, out sValue);
                Notes = sValue;
                currIdx = currIdx + 2 + strSize;

                // NPI
                if (MemoryMap.MapRevNbr > 18)
                {
                    // Before revision 19 no NPI field is read, and NPINumber stays null.
                    strSize = GetStringField(buffer, currIdx, out sValue);
                    NPINumber = sValue;
                    currIdx = currIdx + 1 + strSize;
                }

            }
            catch (Exception ex)
            {
                // Keeps the original error on Exception and throws a localized message naming the
                // subject packet and its index.
                Exception = ex;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_Subject, index, ex.Message));
            }
        }

        /// <summary>
        /// Decodes a one-byte-length UTF-16 field and returns the bytes consumed after the prefix.
        /// A bad length raises the subject truncation message.
        /// </summary>
        private int GetStringField(byte[] buffer, int idxPos, out string value)
        {
            int len = buffer[idxPos];

            if (idxPos + len > buffer.Length)
                throw new Exception(Language.s_TruncatedSubjectPacketFieldSizeOverfloaws);

            string sValue = string.Empty;
            idxPos++;
            for (int i = idxPos; i < (idxPos + len); i += 2)
                sValue += BitConverter.ToChar(buffer, i).ToString();
            value = sValue;

            return len;
        }

        /// <summary>
        /// Reads a ushort length, steps past it, checks that the text fits in the buffer, then
        /// decodes UTF-16 pairs. A length of 0 returns an empty string.
        /// </summary>
        private int GetWideStringField(byte[] buffer, int idxPos, out string value)
        {
            int len = BitConverter.ToUInt16(buffer, idxPos);
            idxPos += 2;
            if (idxPos + len > buffer.Length)
                throw new Exception(Language.s_TruncatedSubjectPacketFieldSizeOverfloaws);

            string sValue = string.Empty;
            for (int i = idxPos; i < (idxPos + len); i += 2)
                sValue += BitConverter.ToChar(buffer, i).ToString();
            value = sValue;

            return len;
        }

        public byte[] Packet
        {
            get
            {
                // All strings are converted first because their byte lengths set both the buffer
                // size and the length prefixes. A null result takes only its prefix byte.
                byte[] firstName = MemoryMap.ConvertStringField(FirstName);
                byte[] lastName = MemoryMap.ConvertStringField(LastName);
                byte[] id = MemoryMap.ConvertStringField(Id);
                byte[] examDesc = MemoryMap.ConvertStringField(ExamDesc);
                byte[] physician = MemoryMap.ConvertStringField(Physician);
                byte[] npi = MemoryMap.ConvertStringField(NPINumber);
                byte[] technician = MemoryMap.ConvertStringField(Technician);
                byte[] refPhysician = MemoryMap.ConvertStringField(RefPhysician);
                byte[] notes = MemoryMap.ConvertStringField(Notes);

                // Example: if every string converts to null at revision 19 or later, the total is
                // 27 bytes, the same as the default constructor's size.
                int packetSize =
                        27 +
                                 (firstName == null ? 0 : firstName.Length) +
                                 (lastName == null ? 0 : lastName.Length) +
                                 (id == null ? 0 : id.Length) +
                                 (examDesc == null ? 0 : examDesc.Length) +
                                 (physician == null ? 0 : physician.Length) +
                                 (npi == null ? 0 : npi.Length) +
                                 (technician == null ? 0 : technician.Length) +
                                 (refPhysician == null ? 0 : refPhysician.Length) +
                                 (notes == null ? 0 : (notes.Length == 0 ? 0 : notes.Length));

                // Revision 16 does not write the clinician byte, so one byte comes off.
                if (MemoryMap.MapRevNbr == 16) packetSize = packetSize - 1;
                // Before revision 19 the NPI text is not written, so its bytes are taken off the
                // size.
                if (MemoryMap.MapRevNbr < 19) packetSize = packetSize - (npi == null ? 0 : npi.Length);

                byte[] buffer = new byte[packetSize];

                // Packet index (0:PacketTypeID)
                int currIdx = 0;
                // Packet Identifier
                buffer[currIdx++] = (byte)PacketIds.SubjectPkt;

                // Packet lenth 
                byte[] hl = BitConverter.GetBytes((ushort)packetSize);
                // The two bytes after the id hold packetSize in the platform's byte order.
                buffer[currIdx++] = hl[0];
                buffer[currIdx++] = hl[1];

                // Strings go out in the same order the byte-array constructor reads them.
                currIdx = CopyFieldBytes(buffer, currIdx, firstName);
                currIdx = CopyFieldBytes(buffer, currIdx, lastName);
                currIdx = CopyFieldBytes(buffer, currIdx, id);
                currIdx = CopyFieldBytes(buffer, currIdx, examDesc);

                buffer[currIdx++] = Gender;
                // DOB takes four bytes whether or not it is set, matching the fixed count in the
                // size.
                currIdx = CopyFieldBytesDOB(buffer, currIdx);



                hl = BitConverter.GetBytes(Height);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(Weight);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                currIdx = CopyFieldBytes(buffer, currIdx, physician);
                currIdx = CopyFieldBytes(buffer, currIdx, technician);
                currIdx = CopyFieldBytes(buffer, currIdx, refPhysician);

                // The clinician byte is written under the same revision rule used when reading.
                if (MemoryMap.MapRevNbr > 16)
                {
                    buffer[currIdx++] = (byte)ClinicianInterCode;
                }
                // Notes always get a two-byte length: 0 when the converted text is null, otherwise
                // its byte count followed by the bytes.
                if(notes == null)
                {
                    hl = BitConverter.GetBytes((ushort)(0));
                    currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);
                }
                else
                {
                    hl = BitConverter.GetBytes((ushort)notes.Length);
                    currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);
                    currIdx += MemoryMap.CopyBytes(buffer, currIdx, notes);
                }

                // Rev 18
                if (MemoryMap.MapRevNbr > 18)
                {
                    // NPI comes last, matching the reader, which looks for it only above revision
                    // 18.
                    currIdx = CopyFieldBytes(buffer, currIdx, npi);
                }

                return buffer;
            }
        }

        /// <summary>
        /// Writes a one-byte length and the bytes, or a single zero byte for null, and returns the
        /// next index. For over 255 bytes, only the low 8 bits of the count are kept.
        /// </summary>
        private int CopyFieldBytes(byte[] buffer, int currentIndex, byte[] fieldBytes)
        {
            if (fieldBytes == null)
            {
                buffer[currentIndex++] = 0x00;
            }
            else
            {
                buffer[currentIndex++] = (byte)fieldBytes.Length;
                currentIndex += MemoryMap.CopyBytes(buffer, currentIndex, fieldBytes);
            }

            return currentIndex;
        }

        /// <summary>
        /// Writes the month, the day and the low two bytes of the year. A null DOB becomes four
        /// zero bytes, which the reader turns back into null because the year is 0. Example: 15
        /// March 1980 writes 3, 15, 0xBC, 0x07 on little-endian hardware.
        /// </summary>
        private int CopyFieldBytesDOB(byte[] buffer, int currentIndex)
        {
            if (DOB == null)
            {
                for (int ix = 0; ix < 4; ix++)
                    buffer[currentIndex++] = 0x00;
            }
            else
            {
                DateTime dob = DOB.Value;
                buffer[currentIndex++] = (byte)dob.Month;
                buffer[currentIndex++] = (byte)dob.Day;
                // Only the first two of the uint's four bytes are used, which holds any DateTime
                // year, since those stop at 9999.
                byte[] y = BitConverter.GetBytes((uint)dob.Year);
                buffer[currentIndex++] = y[0];
                buffer[currentIndex++] = y[1];
            }

            return currentIndex;
        }
    }
}
