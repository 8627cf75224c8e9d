// Stands in for NHapi's NHapi.Model.V231.Message and NHapi.Model.V231.Group: the v2.3.1 ORU_R01,
// ADT_A01 and ACK structures 008 builds (only the groups and segments it uses).
using NHapi.Base.Model;
using NHapi.Model.V231.Group;
using NHapi.Model.V231.Segment;

namespace NHapi.Model.V231.Message
{
    public class ORU_R01 : AbstractMessage
    {
        public ORU_R01() : base("2.3.1")
        {
            Add("MSH", () => new MSH(this));
            Add("PATIENT_RESULT", () => new ORU_R01_PATIENT_RESULT(this));
            // The constructor fills MSH-1, MSH-2, MSH-9 and MSH-12 here. The library's message
            // constructors leave MSH empty until the caller sets those fields.
            MSH.Init("ORU", "R01", "ORU_R01");
        }
        public MSH MSH => Get<MSH>("MSH");
        public ORU_R01_PATIENT_RESULT GetPATIENT_RESULT(int rep) => Get<ORU_R01_PATIENT_RESULT>("PATIENT_RESULT", rep);
    }

    public class ADT_A01 : AbstractMessage
    {
        public ADT_A01() : base("2.3.1")
        {
            Add("MSH", () => new MSH(this));
            Add("PID", () => new PID(this));
            MSH.Init("ADT", "A01", "ADT_A01");
        }
        public MSH MSH => Get<MSH>("MSH");
        public PID PID => Get<PID>("PID");
    }

    public class ACK : AbstractMessage
    {
        public ACK() : base("2.3.1")
        {
            Add("MSH", () => new MSH(this));
            Add("MSA", () => new MSA(this));
            MSH.Init("ACK", null, "ACK");
        }
        public MSH MSH => Get<MSH>("MSH");
        public MSA MSA => Get<MSA>("MSA");
    }
}

namespace NHapi.Model.V231.Group
{
    public class ORU_R01_PATIENT_RESULT : AbstractGroup
    {
        public ORU_R01_PATIENT_RESULT(AbstractGroup parent) : base(parent)
        {
            Add("PATIENT", () => new ORU_R01_PATIENT(this));
            Add("ORDER_OBSERVATION", () => new ORU_R01_ORDER_OBSERVATION(this));
        }
        public ORU_R01_PATIENT PATIENT => Get<ORU_R01_PATIENT>("PATIENT");
        public ORU_R01_ORDER_OBSERVATION GetORDER_OBSERVATION(int rep) => Get<ORU_R01_ORDER_OBSERVATION>("ORDER_OBSERVATION", rep);
    }

    public class ORU_R01_PATIENT : AbstractGroup
    {
        public ORU_R01_PATIENT(AbstractGroup parent) : base(parent) { Add("PID", () => new PID(this)); }
        public PID PID => Get<PID>("PID");
    }

    public class ORU_R01_ORDER_OBSERVATION : AbstractGroup
    {
        public ORU_R01_ORDER_OBSERVATION(AbstractGroup parent) : base(parent)
        {
            Add("OBR", () => new OBR(this));
            Add("NTE", () => new NTE(this));
            Add("OBSERVATION", () => new ORU_R01_OBSERVATION(this));
        }
        public OBR OBR => Get<OBR>("OBR");
        public NTE GetNTE(int rep) => Get<NTE>("NTE", rep);
        public ORU_R01_OBSERVATION GetOBSERVATION(int rep) => Get<ORU_R01_OBSERVATION>("OBSERVATION", rep);
    }

    public class ORU_R01_OBSERVATION : AbstractGroup
    {
        public ORU_R01_OBSERVATION(AbstractGroup parent) : base(parent) { Add("OBX", () => new OBX(this)); }
        public OBX OBX => Get<OBX>("OBX");
    }
}
