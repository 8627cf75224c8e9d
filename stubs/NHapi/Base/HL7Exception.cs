// Stands in for NHapi's NHapi.Base.HL7Exception: an HL7 failure that can name the segment and field.
using System;

namespace NHapi.Base
{
    public class HL7Exception : Exception
    {
        public HL7Exception(string message, Exception inner) : base(message, inner) { }

        public string SegmentName { get; set; }
        public int FieldPosition { get; set; }
    }
}
