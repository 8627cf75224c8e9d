// Stands in for NHapi's NHapi.Model.V231.Segment: the HL7 v2.3.1 segments 008 fills, with the fields
// it names at their standard positions (fields not named stay empty).
using NHapi.Base.Model;
using NHapi.Model.V231.Datatype;

namespace NHapi.Model.V231.Segment
{
    /// <summary>
    /// In this stub a field exists only after its property is first read, so FieldCount and both
    /// encoders stop at the highest field read. The library's segments declare all their fields in
    /// the constructor, and NumFields is fixed by the HL7 definition.
    /// </summary>
    public class MSH : AbstractSegment
    {
        public MSH(AbstractGroup parent) : base(parent) { }
        public ST FieldSeparator => Field<ST>(1);
        public ST EncodingCharacters => Field<ST>(2);
        public HD SendingApplication => Field<HD>(3);
        public HD SendingFacility => Field<HD>(4);
        public HD ReceivingApplication => Field<HD>(5);
        public HD ReceivingFacility => Field<HD>(6);
        public TS DateTimeOfMessage => Field<TS>(7);
        public CM_MSG MessageType => Field<CM_MSG>(9);
        public ST MessageControlID => Field<ST>(10);
        public PT ProcessingID => Field<PT>(11);
        public VID VersionID => Field<VID>(12);
        public ID GetCharacterSet(int rep) => Field<ID>(18, rep);

        /// <summary>Fills the separators, message type (MSH-9) and version (MSH-12) of a new message.</summary>
        internal void Init(string type, string trigger, string structure)
        {
            FieldSeparator.Value = "|";
            EncodingCharacters.Value = "^~\\&";
            MessageType.MessageType.Value = type;
            MessageType.TriggerEvent.Value = trigger;
            MessageType.MessageStructure.Value = structure;
            VersionID.VersionID.Value = Message.Version;
        }
    }

    public class MSA : AbstractSegment
    {
        public MSA(AbstractGroup parent) : base(parent) { }
        public ID AcknowledgementCode => Field<ID>(1);
        public ST MessageControlID => Field<ST>(2);
    }

    public class PID : AbstractSegment
    {
        public PID(AbstractGroup parent) : base(parent) { }
        public SI SetIDPID => Field<SI>(1);
        public CX GetPatientIdentifierList(int rep) => Field<CX>(3, rep);
        public XPN GetPatientName(int rep) => Field<XPN>(5, rep);
        public XPN[] GetPatientName() => Fields<XPN>(5);
        public TS DateTimeOfBirth => Field<TS>(7);
        public IS Sex => Field<IS>(8);
    }

    public class OBR : AbstractSegment
    {
        public OBR(AbstractGroup parent) : base(parent) { }
        public SI SetIDOBR => Field<SI>(1);
        public TS ObservationDateTime => Field<TS>(7);
        public XCN GetOrderingProvider(int rep) => Field<XCN>(16, rep);
        public ID ResultStatus => Field<ID>(25);
        public NDL GetTechnician(int rep) => Field<NDL>(34, rep);
    }

    public class NTE : AbstractSegment
    {
        public NTE(AbstractGroup parent) : base(parent) { }
        public SI SetIDNTE => Field<SI>(1);
        public ID SourceOfComment => Field<ID>(2);
        public FT GetComment(int rep) => Field<FT>(3, rep);
    }

    public class OBX : AbstractSegment
    {
        public OBX(AbstractGroup parent) : base(parent) { }
        public SI SetIDOBX => Field<SI>(1);
        public ID ValueType => Field<ID>(2);
        public CE ObservationIdentifier => Field<CE>(3);
        public Varies GetObservationValue(int rep) => Field<Varies>(5, rep);
        public CE Units => Field<CE>(6);
        public ST ReferencesRange => Field<ST>(7);
        public ID GetAbnormalFlags(int rep) => Field<ID>(8, rep);
        public ID ObservationResultStatus => Field<ID>(11);
        public TS DateTimeOfTheObservation => Field<TS>(14);
    }
}
