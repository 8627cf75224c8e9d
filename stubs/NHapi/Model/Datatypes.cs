// Stands in for NHapi's NHapi.Model.V231.Datatype: the HL7 v2.3.1 data types 008 fills, with the
// components it names at their standard positions.
using System;
using NHapi.Base.Model;

namespace NHapi.Model.V231.Datatype
{
    public class ST : AbstractPrimitive { public ST(IMessage message, string description = null) : base(message, description) { } }
    public class ID : AbstractPrimitive { public ID(IMessage message, string description = null) : base(message, description) { } }
    public class IS : AbstractPrimitive { public IS(IMessage message, string description = null) : base(message, description) { } }
    public class SI : AbstractPrimitive { public SI(IMessage message, string description = null) : base(message, description) { } }
    public class NM : AbstractPrimitive { public NM(IMessage message, string description = null) : base(message, description) { } }
    public class FT : AbstractPrimitive { public FT(IMessage message, string description = null) : base(message, description) { } }

    /// <summary>Date/time value of a TS.</summary>
    public class DTM : AbstractPrimitive
    {
        public DTM(IMessage message, string description = null) : base(message, description) { }
        public void Set(DateTime value, string format) => Value = value.ToString(format);
    }

    /// <summary>
    /// TS and the other composites here make a component only when its property is first read, so
    /// Components runs only up to the highest one read and holds null in the gaps. The library's
    /// composites create every component in their constructor, so Components has the type's full
    /// count with no null entries.
    /// </summary>
    public class TS : AbstractComposite
    {
        public TS(IMessage message, string description = null) : base(message, description) { }
        public DTM TimeOfAnEvent => Component<DTM>(1);
    }

    public class HD : AbstractComposite
    {
        public HD(IMessage message, string description = null) : base(message, description) { }
        public IS NamespaceID => Component<IS>(1);
    }

    /// <summary>Message type (MSH-9).</summary>
    public class CM_MSG : AbstractComposite
    {
        public CM_MSG(IMessage message, string description = null) : base(message, description) { }
        public ID MessageType => Component<ID>(1);
        public ID TriggerEvent => Component<ID>(2);
        public ID MessageStructure => Component<ID>(3);
    }

    public class PT : AbstractComposite
    {
        public PT(IMessage message, string description = null) : base(message, description) { }
        public ID ProcessingID => Component<ID>(1);
    }

    public class VID : AbstractComposite
    {
        public VID(IMessage message, string description = null) : base(message, description) { }
        public ID VersionID => Component<ID>(1);
    }

    public class CX : AbstractComposite
    {
        public CX(IMessage message, string description = null) : base(message, description) { }
        public ST ID => Component<ST>(1);
        public IS IdentifierTypeCode => Component<IS>(5);
    }

    public class FN : AbstractComposite
    {
        public FN(IMessage message, string description = null) : base(message, description) { }
        public ST FamilyName => Component<ST>(1);
    }

    public class XPN : AbstractComposite
    {
        public XPN(IMessage message, string description = null) : base(message, description) { }
        public FN FamilyLastName => Component<FN>(1);
        public ST GivenName => Component<ST>(2);
        public ST MiddleInitialOrName => Component<ST>(3);
        public ST SuffixEgJRorIII => Component<ST>(4);
        public ST PrefixEgDR => Component<ST>(5);
    }

    public class XCN : AbstractComposite
    {
        public XCN(IMessage message, string description = null) : base(message, description) { }
        public ST IDNumber => Component<ST>(1);
        public FN FamilyLastName => Component<FN>(2);
        public IS IdentifierTypeCode => Component<IS>(13);
        public HD AssigningFacility => Component<HD>(14);
    }

    public class CN : AbstractComposite
    {
        public CN(IMessage message, string description = null) : base(message, description) { }
        public ST FamilyName => Component<ST>(2);
    }

    /// <summary>Technician (OBR-34): a name plus times and place.</summary>
    public class NDL : AbstractComposite
    {
        public NDL(IMessage message, string description = null) : base(message, description) { }
        public CN Name => Component<CN>(1);
    }

    public class CE : AbstractComposite
    {
        public CE(IMessage message, string description = null) : base(message, description) { }
        public ST Identifier => Component<ST>(1);
        public ST Text => Component<ST>(2);
        public ST NameOfCodingSystem => Component<ST>(3);
    }

    /// <summary>Encapsulated data (e.g. a Base64 PDF).</summary>
    public class ED : AbstractComposite
    {
        public ED(IMessage message, string description = null) : base(message, description) { }
        public HD SourceApplication => Component<HD>(1);
        public ID TypeOfData => Component<ID>(2);
        public ID DataSubtype => Component<ID>(3);
        public ID Encoding => Component<ID>(4);
        public ST Data => Component<ST>(5);
    }
}
