/*
 * Holds a treatment record: a previous test date, twelve one-byte outcome and goal codes, and
 * three text fields for medications, referrals and free text. The byte constructor reads a record
 * at an offset in a memory map buffer and splits the medication and referral text into list
 * entries. Packet joins those lists back into text and writes a buffer sized to fit. The layout
 * is: id at 0, a 16-bit size at 1, PrevTestDate at 3, the codes at 7 to 18, then each text field
 * as a 16-bit byte count followed by its bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktTreatment {
        #region Declarations
        /// <summary>
        /// Zero for a record built in memory, the parsed size for one read from a buffer, or the
        /// source's size when copied; Packet does not update it.
        /// </summary>
        private Int32 pktSize;

        #endregion

        #region Properties
        public byte PktId { get; set; }
        public Int32 MapIndex { get; set; }
        public Int32 PacketSize { get { return this.pktSize; } }
        public Int32 PrevTestDate { get; set; }
        public PtDPNResultsChange ResultsChange { get; set; }
        public PtDPNCheckupResults DPNCheckResults { get; set; }
        public PtTreatmentGoal LowerA1c { get; set; }
        public PtTreatmentGoal LowerTriglycerides { get; set; }
        public PtTreatmentGoal LoseWeight { get; set; }
        public PtTreatmentGoal LowerBP { get; set; }
        public PtTreatmentGoal NoSmoking { get; set; }
        public PtTreatmentGoal ProtectFeet { get; set; }
        public PtTreatmentGoal CheckFeet { get; set; }
        public PtTreatmentGoal Footwear { get; set; }
        public PtTreatmentGoal CleanFeet { get; set; }
        public PtTreatmentGoal SkinMoisterizer { get; set; }
        public List<MedicationTheraphy> MedTheraphies { get; set; }
        public List<Referral> Referrals { get; set; }
        public string Other { get; set; }
        public Exception Exception { get; set; }
        #endregion
        #region Contructors
        /// <summary>
        /// MapIndex and PrevTestDate start at -1, every code at its Null value, and both lists
        /// empty. The byte constructor runs this first, so it can add to the lists directly.
        /// </summary>
        public PktTreatment() {
            PktId = (byte)PacketIds.TreatmentPkt;
            this.MapIndex = -1;
            pktSize = 0;
            this.PrevTestDate = -1;
            this.ResultsChange = PtDPNResultsChange.Null;
            this.DPNCheckResults = PtDPNCheckupResults.Null;
            this.LowerA1c = PtTreatmentGoal.Null;
            this.LowerTriglycerides = PtTreatmentGoal.Null;
            this.LoseWeight = PtTreatmentGoal.Null;
            this.LowerBP = PtTreatmentGoal.Null;
            this.NoSmoking = PtTreatmentGoal.Null;
            this.ProtectFeet = PtTreatmentGoal.Null;
            this.CheckFeet = PtTreatmentGoal.Null;
            this.Footwear = PtTreatmentGoal.Null;
            this.CleanFeet = PtTreatmentGoal.Null;
            this.SkinMoisterizer = PtTreatmentGoal.Null;
            this.MedTheraphies = new List<MedicationTheraphy>();
            this.Referrals = new List<Referral>();
            this.Other = String.Empty;
            this.Exception = null;
        }
        /// <summary>
        /// Copies every field, including MapIndex and size. It builds new MedicationTheraphy and
        /// Referral objects for each entry, so editing the copy's lists or entries leaves the
        /// source unchanged.
        /// </summary>
        public PktTreatment(PktTreatment pktTreatment) : this() {
            this.MapIndex = pktTreatment.MapIndex;
            this.pktSize = pktTreatment.PacketSize;
            this.PrevTestDate = pktTreatment.PrevTestDate;
            this.ResultsChange = pktTreatment.ResultsChange;
            this.DPNCheckResults = pktTreatment.DPNCheckResults;
            this.LowerA1c = pktTreatment.LowerA1c;
            this.LowerTriglycerides = pktTreatment.LowerTriglycerides;
            this.LoseWeight = pktTreatment.LoseWeight;
            this.LowerBP = pktTreatment.LowerBP;
            this.NoSmoking = pktTreatment.NoSmoking;
            this.ProtectFeet = pktTreatment.ProtectFeet;
            this.CheckFeet = pktTreatment.CheckFeet;
            this.Footwear = pktTreatment.Footwear;
            this.CleanFeet = pktTreatment.CleanFeet;
            this.SkinMoisterizer = pktTreatment.SkinMoisterizer;
            foreach (MedicationTheraphy medicationTheraphyUp in pktTreatment.MedTheraphies) {
                MedicationTheraphy newMedicationTheraphy = new MedicationTheraphy();
                newMedicationTheraphy.Name = medicationTheraphyUp.Name;
                newMedicationTheraphy.Dose = medicationTheraphyUp.Dose;
                newMedicationTheraphy.Directions = medicationTheraphyUp.Directions;
                this.MedTheraphies.Add(newMedicationTheraphy);
            }
            foreach (Referral referralUp in pktTreatment.Referrals) {
                Referral referralTemp = new Referral();
                referralTemp.Speciality = referralUp.Speciality;
                referralTemp.Name = referralUp.Name;
                this.Referrals.Add(referralTemp);
            }
            this.Other = pktTreatment.Other;
        }
        public PktTreatment(byte[] buffer, Int32 index) : this() {
            this.PktId = (byte)PacketIds.TreatmentPkt;
            this.MapIndex = index;
            try {
                this.pktSize = MemoryMap.GetPacketSize(buffer, index);
                if (buffer[index] != (Byte)PacketIds.TreatmentPkt) throw new Exception(String.Format(Language.s_PacketExected, Language.s_Treatment, buffer[index], index));
                this.PrevTestDate = BitConverter.ToInt32(buffer, index + 3);

                // The twelve one-byte codes follow at offsets 7 to 18. Each byte is cast to its
                // enum without a range check, so unknown values are kept as plain numbers.
                Int32 start = index + 7;

                ResultsChange = (PtDPNResultsChange)(buffer[start++]);
                DPNCheckResults = (PtDPNCheckupResults)(buffer[start++]);
                LowerA1c = (PtTreatmentGoal)(buffer[start++]);
                LowerTriglycerides = (PtTreatmentGoal)(buffer[start++]);
                LoseWeight = (PtTreatmentGoal)(buffer[start++]);
                LowerBP = (PtTreatmentGoal)(buffer[start++]);
                NoSmoking = (PtTreatmentGoal)(buffer[start++]);
                ProtectFeet = (PtTreatmentGoal)(buffer[start++]);
                CheckFeet = (PtTreatmentGoal)(buffer[start++]);
                Footwear = (PtTreatmentGoal)(buffer[start++]);
                CleanFeet = (PtTreatmentGoal)(buffer[start++]);
                SkinMoisterizer = (PtTreatmentGoal)(buffer[start++]);
                
                string medTheraphies;
                // Each call returns the field's byte count plus 2 for its prefix, which moves
                // start to the next field.
                Int32 length = GetStringField(buffer, start, out medTheraphies);
                AddMedicationTheraphiesFromString(medTheraphies);
                start += length;

                string referrals;
                length = GetStringField(buffer, start, out referrals);
                AddReferralsFromString(referrals);
                start += length;

                string other;
                // The length of the last field is not needed afterward; PacketSize comes from the
                // size field, not from this walk.
                length = GetStringField(buffer, start, out other);
                Other = other;
                
            } catch(Exception e) {
                // Keeps the inner exception and throws a new one carrying the Treatment label and
                // the record's offset.
                this.Exception = e;
                throw new Exception(String.Format(Language.s_PacketErrorIndex, Language.s_Treatment, index, e.Message));
            }
        }
       
        /// <summary>
        /// The text holds entries separated by '|', each with up to three '^'-separated parts:
        /// name, dose and directions. For example, "A^5mg^daily|B" gives two entries, the second
        /// with name B and an empty dose and directions. Null or empty text adds nothing, parts
        /// beyond the third are dropped, and entries are added to any already in the list.
        /// </summary>
        private void AddMedicationTheraphiesFromString(string medicationTheraphiesString) {
            if (!String.IsNullOrEmpty(medicationTheraphiesString)) {
                string[] oneMedication = medicationTheraphiesString.Split('|');
                foreach(string oneMed in oneMedication) {
                    string[] eachMedIngredient = oneMed.Split('^');
                    MedicationTheraphy medTheraphy = new MedicationTheraphy();
                    medTheraphy.Name = eachMedIngredient.Length > 0 ? eachMedIngredient[0] : String.Empty;
                    medTheraphy.Dose = eachMedIngredient.Length > 1 ? eachMedIngredient[1] : String.Empty;
                    medTheraphy.Directions = eachMedIngredient.Length > 2 ? eachMedIngredient[2] : String.Empty;
                    MedTheraphies.Add(medTheraphy);
                }
            }
        }
        /// <summary>
        /// Uses the same format with two parts, speciality then name. "Cardiology^" gives
        /// speciality Cardiology and an empty name, since Split keeps the empty trailing part.
        /// </summary>
        private void AddReferralsFromString(string referralsString) {
            if (!String.IsNullOrEmpty(referralsString)) {
                string[] oneRef = referralsString.Split('|');
                foreach (string eachReferral in oneRef) {
                    string[] eachRefMember = eachReferral.Split('^');
                    Referral referral = new Referral();
                    referral.Speciality = eachRefMember.Length > 0 ? eachRefMember[0] : String.Empty;
                    referral.Name = eachRefMember.Length > 1 ? eachRefMember[1] : String.Empty;
                    Referrals.Add(referral);
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Builds the text fields from the lists in the format the parsers above read back. A round
        /// trip gives the same entries as long as no name, dose, direction or speciality contains
        /// '|' or '^'.
        /// </summary>
        public byte[] Packet {
            get {
                // The 19 fixed bytes up to the end of the codes plus three 2-byte length prefixes
                // give 25; each text field's bytes are added below.
                UInt16 pktSizeComputed = 25; //minmum size is when all strings are empty they'll have length == 0 byte

                StringBuilder sbMedTh = new StringBuilder();
                if (MedTheraphies.Count > 0) {
                    bool isFirst = true;
                    foreach (MedicationTheraphy medicationTheraphy in MedTheraphies) {
                        // Each medication is always written with all three parts, so one with an
                        // empty dose and directions becomes "Name^^".
                        sbMedTh.AppendFormat("{0}{1}{2}{3}{2}{4}", (!isFirst ? "|" : String.Empty), medicationTheraphy.Name, '^', medicationTheraphy.Dose, medicationTheraphy.Directions);
                        isFirst = false;
                    }
                }
                StringBuilder sbRef = new StringBuilder();
                if (Referrals.Count > 0) {
                    bool isFirst = true;
                    foreach (Referral referral in Referrals) {
                        sbRef.Append((!isFirst ? "|" : String.Empty) + referral.Speciality + "^" + referral.Name);
                        isFirst = false;
                    }
                }
                string medTheraphies = sbMedTh.ToString();
                string referrals = sbRef.ToString();
                string other = Other;

                // A null result from ConvertStringField is treated as an empty field, both in the
                // size sum and in PopulateBuffer.
                byte[] medTheraphiesByte = MemoryMap.ConvertStringField(medTheraphies);
                byte[] referralsByte = MemoryMap.ConvertStringField(referrals);
                byte[] otherByte = MemoryMap.ConvertStringField(other);
                
                pktSizeComputed += (UInt16)((medTheraphiesByte != null ? medTheraphiesByte.Length : 0) +
                                            (referralsByte != null ? referralsByte.Length : 0) +
                                            (otherByte != null ? otherByte.Length : 0));

                return PopulateBuffer(pktSizeComputed, medTheraphiesByte, referralsByte, otherByte);
            }
        }
        /// <summary>
        /// Writes the record in the byte constructor's layout. The size argument is both the array
        /// length and the stored size field, so it must equal 25 plus the three field lengths;
        /// otherwise the writes run past the end or leave trailing zeros.
        /// </summary>
        private byte[] PopulateBuffer(UInt16 size, byte[] byteMT, byte[] byteRef, byte[] byteOth)
        {
            Byte[] buffer = new Byte[size];
            Int32 index = 0;

            buffer[index++] = (Byte)PacketIds.TreatmentPkt;
            Byte[] temp = BitConverter.GetBytes(size);
            buffer[index++] = temp[0];
            buffer[index++] = temp[1];

            temp = BitConverter.GetBytes(PrevTestDate);
            index += MemoryMap.CopyBytes(buffer, index, temp);

            buffer[index++] = (Byte)ResultsChange;
            buffer[index++] = (Byte)DPNCheckResults;
            buffer[index++] = (Byte)LowerA1c;
            buffer[index++] = (Byte)LowerTriglycerides;
            buffer[index++] = (Byte)LoseWeight;
            buffer[index++] = (Byte)LowerBP;
            buffer[index++] = (Byte)NoSmoking;
            buffer[index++] = (Byte)ProtectFeet;
            buffer[index++] = (Byte)CheckFeet;
            buffer[index++] = (Byte)Footwear;
            buffer[index++] = (Byte)CleanFeet;
            buffer[index++] = (Byte)SkinMoisterizer;

            // The prefix holds a byte count, not a character count. For GetStringField to read the
            // field back, the bytes must be 2 per character, so a field of n characters needs a
            // prefix of 2n.
            temp = BitConverter.GetBytes((UInt16)(byteMT != null ? byteMT.Length : 0));
            buffer[index++] = temp[0];
            buffer[index++] = temp[1];
            if (byteMT != null) index += MemoryMap.CopyBytes(buffer, index, byteMT);

            temp = BitConverter.GetBytes((UInt16)(byteRef != null ? byteRef.Length : 0));
            buffer[index++] = temp[0];
            buffer[index++] = temp[1];
            if (byteRef != null) index += MemoryMap.CopyBytes(buffer, index, byteRef);

            temp = BitConverter.GetBytes((UInt16)(byteOth != null ? byteOth.Length : 0));
            buffer[index++] = temp[0];
            buffer[index++] = temp[1];
            if (byteOth != null) index += MemoryMap.CopyBytes(buffer, index, byteOth);
            return buffer;
        }
        /// <summary>
        /// Reads one length-prefixed field at idxPos and returns the bytes consumed. The prefix is
        /// a byte count and each BitConverter.ToChar takes two bytes, so a prefix of 4 yields two
        /// characters and a return of 6. A prefix of 0 yields an empty string and a return of 2.
        /// </summary>
        private Int32 GetStringField(byte[] buffer, Int32 idxPos, out string value)
        {
            UInt16 length = BitConverter.ToUInt16(buffer, idxPos);
            string valueStr = string.Empty;
            if (length > 0)
            {
                if (idxPos + length > buffer.Length)
                {
                    throw new Exception(Language.s_TruncatedTreatmentPacketFieldSizeOverfloaws);
                }
                idxPos += 2;
                for (int i = idxPos; i < idxPos + length; i += 2)
                {
                    valueStr += BitConverter.ToChar(buffer, i);
                }
            }
            value = valueStr;
            return (length + 2);
        }
        #endregion
    }
}
