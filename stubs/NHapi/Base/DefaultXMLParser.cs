// Stands in for NHapi's NHapi.Base.Parser.DefaultXMLParser: encodes a message in the HL7 v2 XML form
// (<ORU_R01><MSH><MSH.1>|</MSH.1>...; groups as <ORU_R01.PATIENT_RESULT>; components as <CX.1>).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using NHapi.Base.Model;
using NHapi.Base.validation.impl;

namespace NHapi.Base.Parser
{
    /// <summary>
    /// Only Encode is imitated. NHapi's DefaultXMLParser also parses XML back into a message.
    /// </summary>
    public class DefaultXMLParser
    {
        private const string NS = "urn:hl7-org:v2xml";
        private DefaultValidation rules;

        public DefaultValidation ValidationContext { get; set; }

        public string Encode(IMessage message)
        {
            rules = ValidationContext ?? message.ValidationContext;
            var text = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                WriteGroup(w, (AbstractGroup)message, message.GetStructureName());
            return text.ToString();
        }

        private void WriteGroup(XmlWriter w, AbstractGroup group, string element)
        {
            w.WriteStartElement(element, NS);
            foreach (var (name, s) in group.Structures)
            {
                if (s is AbstractGroup g) WriteGroup(w, g, group.Message.GetStructureName() + "." + name);
                else
                {
                    var seg = (AbstractSegment)s;
                    w.WriteStartElement(seg.GetStructureName(), NS);
                    for (int n = 1; n <= seg.FieldCount; n++)
                        foreach (IType t in seg.GetField(n)) WriteType(w, seg.GetStructureName() + "." + n, t);
                    w.WriteEndElement();
                }
            }
            w.WriteEndElement();
        }

        private void WriteType(XmlWriter w, string element, IType type)
        {
            if (type is Varies v) type = v.Data;
            if (Walk.IsEmpty(type)) return;
            w.WriteStartElement(element, NS);
            if (type is AbstractPrimitive p)
            {
                rules?.Test(p, element);
                w.WriteString(p.Value);
            }
            else
            {
                var c = (AbstractComposite)type;
                for (int i = 0; i < c.Components.Count; i++) WriteType(w, c.GetType().Name + "." + (i + 1), c.Components[i]);
            }
            w.WriteEndElement();
        }
    }

    internal static class Walk
    {
        /// <summary>Every segment made so far under the group, in message order.</summary>
        public static IEnumerable<AbstractSegment> Segments(AbstractGroup group) =>
            group.Structures.SelectMany(s => s.Structure is AbstractGroup g ? Segments(g) : new[] { (AbstractSegment)s.Structure });

        public static bool IsEmpty(IType type) => type switch
        {
            Varies v => IsEmpty(v.Data),
            AbstractPrimitive p => string.IsNullOrEmpty(p.Value),
            AbstractComposite c => c.Components.All(IsEmpty),
            _ => true,
        };
    }
}
