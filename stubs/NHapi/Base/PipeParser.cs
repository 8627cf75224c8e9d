// Stands in for NHapi's NHapi.Base.Parser.PipeParser: encodes a message as pipe-delimited HL7 v2 text
// (segments ended by CR; field |, component ^, repetition ~, escape \, subcomponent & as MSH-1/MSH-2 name them).
using System.Linq;
using System.Text;
using NHapi.Base.Model;
using NHapi.Base.validation.impl;

namespace NHapi.Base.Parser
{
    public class PipeParser
    {
        private char fs, cs, rs, es, ss;
        private DefaultValidation rules;

        public DefaultValidation ValidationContext { get; set; }

        public string Encode(IMessage message)
        {
            rules = ValidationContext ?? message.ValidationContext;
            var msh = (AbstractSegment)message.GetStructure("MSH");
            // If MSH-1 or MSH-2 has no value (null), this stub falls back to | and ^~\&. The
            // library refuses to encode such a message and throws HL7Exception.
            string sep = Value(msh, 1) ?? "|", enc = Value(msh, 2) ?? "^~\\&";
            fs = sep[0]; cs = enc[0]; rs = enc[1]; es = enc[2]; ss = enc[3];
            var text = new StringBuilder();
            foreach (AbstractSegment seg in Walk.Segments((AbstractGroup)message))
            {
                bool isMsh = seg.GetStructureName() == "MSH";
                var parts = Enumerable.Range(isMsh ? 3 : 1, seg.FieldCount - (isMsh ? 2 : 0))
                    .Select(n => string.Join(rs.ToString(), seg.GetField(n).Select(t => Encode(t, 0, seg.GetStructureName() + "-" + n))));
                text.Append(string.Join(fs.ToString(), new[] { seg.GetStructureName() }.Concat(isMsh ? new[] { enc } : new string[0]).Concat(parts)).TrimEnd(fs)).Append('\r');
            }
            return text.ToString();
        }

        private static string Value(AbstractSegment seg, int n) => (seg.GetField(n).FirstOrDefault() as AbstractPrimitive)?.Value;

        private string Encode(IType type, int level, string location)
        {
            switch (type)
            {
                case Varies v: return Encode(v.Data, level, location);
                case AbstractPrimitive p:
                    rules?.Test(p, location);
                    return Escape(p.Value);
                case AbstractComposite c:
                    char sep = level == 0 ? cs : ss;
                    return string.Join(sep.ToString(), c.Components.Select(x => Encode(x, level + 1, location))).TrimEnd(sep);
                default: return "";
            }
        }

        private string Escape(string value)
        {
            var text = new StringBuilder();
            foreach (char c in value ?? "")
            {
                string code = c == fs ? "F" : c == cs ? "S" : c == rs ? "R" : c == es ? "E" : c == ss ? "T" : c == '\r' ? "X0D" : c == '\n' ? "X0A" : null;
                if (code == null) text.Append(c); else text.Append(es).Append(code).Append(es);
            }
            return text.ToString();
        }
    }
}
