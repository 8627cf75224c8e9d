/*
 * Builds export data for one patient with two legs and saves it through HL7MessageHandlerBase as a
 * v2.3.1 ORU^R01 message. It is written either as pipe text or as Base64-wrapped XML, and the file
 * is read back to check the segments. The remaining tests check that HL7VersionFactory refuses
 * other versions and event types, and that parsing an inbound ADT_A01 yields an accept
 * acknowledgement.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NHapi.Model.V231.Message;
using Renrerio.ClassLibrary.HL7MessageHandler;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.DataContracts;
using Xunit;

namespace DPNCheck.Tests
{
    public class HL7Tests
    {
        /// <summary>
        /// A fixed time, so the OBR and OBX timestamps read 20240102030405.
        /// </summary>
        private static readonly DateTime TestTime = new DateTime(2024, 1, 2, 3, 4, 5);

        private static EMRExportData.Observation Leg(Limb site, string amp, string cv) => new EMRExportData.Observation
        {
            Date = TestTime, Site = site, Performer = new EMRExportData.Source("Tech", "Clinic"),
            Amplitude = new EMRExportData.ParamResult("Amplitude", amp, "microvolts"),
            CV = new EMRExportData.ParamResult("ConductionVelocity", cv, "meters/second"),
        };

        private static string Save(OutputType type, bool encode)
        {
            var data = new EMRExportData(null, null, null, NormalLimitsType.Standard)
            {
                Id = "P-7", DOB = new DateTime(1950, 3, 4), Gender = Gender.Female, First = "Ann", Last = "Lee|Smith",
                AmpNormalLimit = 4, CVNormalLimit = 40, NormalLimitsType = NormalLimitsType.Standard, Interpretation = ClinicalInterpretation.MildDPN, Comments = "Check feet",
            };
            // Amplitude 3 is under the limit of 4 and is flagged; velocity 45 meets the limit of
            // 40.
            data.Observations.Add(Leg(Limb.Left, "3", "45"));
            // The right leg has amplitude 0 and velocity "N/A", which the comments report as
            // undetectable.
            data.Observations.Add(Leg(Limb.Right, "0", "N/A"));
            // A new folder that does not exist yet, so SaveFile has to create it.
            string path = Path.Combine(Path.GetTempPath(), "hl7-" + Guid.NewGuid().ToString("N"), "study.hl7");
            new HL7MessageHandlerBase(data, "report.pdf", "JVBERi0xLjQ=", type).SaveFile(path, encode);
            // The file is UTF-16. In encoded form it holds the Base64 of those UTF-16 bytes, so it
            // is decoded back into text.
            string text = File.ReadAllText(path, Encoding.Unicode);
            return encode ? Encoding.Unicode.GetString(Convert.FromBase64String(text)) : text;
        }

        [Fact]
        public void SaveFile_WritesOruR01WithPatientLegsCommentsAndPdf()
        {
            // Segments are separated by carriage returns.
            string[] segs = Save(OutputType.V231_PIPE, false).Split('\r');
            Assert.StartsWith("MSH|^~\\&|DPNCheck Reporter||||", segs[0]);
            Assert.Contains("|ORU^R01^ORU_R01||P|2.3.1|", segs[0]);
            // The pipe in the name comes out as the escape \F\, and the birth date as yyyyMMdd.
            Assert.Equal("PID|1||P-7^^^^MR||Lee\\F\\Smith^Ann||19500304|F", segs[1]);
            Assert.StartsWith("OBR|1||||||20240102030405|", segs[2]);
            Assert.Equal("NTE|1|L|DPNCheck sural nerve conduction test results. The left amplitude was outside normal limits."
                + " The left conduction velocity was normal. The right response was undetectable.", segs[3]);
            // The Standard limits type is written as "generic".
            Assert.Equal("NTE|2|L|Normal Limits Type: generic.", segs[4]);
            // segs[6] holds NTE 4; NTE 3, at segs[5], is not checked.
            Assert.Equal("NTE|4|L|Selected Interpretation: Mild peripheral neuropathy. Interpretation Notes: Check feet.", segs[6]);
            // The limits appear as ranges one below the limit: 4 becomes ">3" and 40 becomes
            // ">39". Values below their range carry the flag L. The right velocity of "N/A" gives
            // no row, so the PDF's ED row is the fourth.
            Assert.Equal(new[]
            {
                "OBX|1|NM|DPNCheck-Left^DPNCheck-Left^L||3|microvolts|>3|L|||F|||20240102030405",
                "OBX|2|NM|DPNCheck-Left^DPNCheck-Left^L||45|meters/second|>39||||F|||20240102030405",
                "OBX|3|NM|DPNCheck-Right^DPNCheck-Right^L||0|microvolts|>3|L|||F|||20240102030405",
                "OBX|4|ED|DPNCheck Report||DPNCheck Reporter^AP^PDF^Base64^JVBERi0xLjQ=",
            }, segs.Where(s => s.StartsWith("OBX")));
        }

        [Fact]
        public void SaveFile_XmlFormHoldsTheSameValues()
        {
            XNamespace ns = "urn:hl7-org:v2xml";
            // Saved with encode set, so Save decodes the Base64 before the XML is parsed.
            XElement root = XDocument.Parse(Save(OutputType.V231_XML, true)).Root;
            // Starts at the first descendant named path[0] and walks down one child element per
            // remaining name.
            string Get(params string[] path) => path.Skip(1).Aggregate(root.Descendants(ns + path[0]).First(), (e, n) => e.Element(ns + n)).Value;
            Assert.Equal("ORU_R01", root.Name.LocalName);
            Assert.Equal("P-7", Get("PID", "PID.3", "CX.1"));
            // In XML the pipe stays a literal character.
            Assert.Equal("Lee|Smith", Get("PID", "PID.5", "XPN.1", "FN.1"));
            Assert.Equal("19500304", Get("PID", "PID.7", "TS.1"));
            // OBX.3 and OBX.14 are left out, so rows compare without the identifier and timestamp.
            // Value joins nested components with no separator.
            var obx = root.Descendants(ns + "OBX").Select(o => string.Join(" ", o.Elements().Where(e => e.Name.LocalName != "OBX.3" && e.Name.LocalName != "OBX.14").Select(e => e.Value))).ToArray();
            Assert.Equal(new[] { "1 NM 3 microvolts >3 L F", "2 NM 45 meters/second >39 F", "3 NM 0 microvolts >3 L F",
                "4 ED DPNCheck ReporterAPPDFBase64JVBERi0xLjQ=" }, obx);
            // The fourth NTE.3 holds the interpretation notes.
            Assert.Contains("Check feet.", root.Descendants(ns + "NTE.3").Select(e => e.Value).ElementAt(3));
        }

        [Theory]
        [InlineData("2.5", "ORU_R01", "The specific HL7 version of this version is not supported!")]
        [InlineData("2.3.1", "ADT_A04", "The specific HL7 event is not supported!")]
        public void CreateHL7ParserMessage_RefusesOtherVersionsAndTypes(string version, string type, string message)
        {
            Assert.Equal(message, Assert.Throws<NotImplementedException>(() => HL7VersionFactory.CreateHL7ParserMessage(version, type, null)).Message);
        }

        [Fact]
        public void Parse_AnswersAcceptWithInboundControlId()
        {
            // The inbound message is built in memory with NHapi rather than parsed from text.
            var adt = new ADT_A01();
            adt.MSH.SendingApplication.NamespaceID.Value = "EHR";
            adt.MSH.MessageControlID.Value = "MSG00042";
            adt.PID.GetPatientName(0).GivenName.Value = "Ann";
            string ack = HL7VersionFactory.GetParserOnHl7Message(adt).Parse();
            // The acknowledgement takes its receiving application (EHR) from the inbound sender.
            // It has a 14-digit timestamp, type ACK^A01^ACK, a numeric control id and version
            // 2.3.1, and an MSA of AA that echoes the inbound control id.
            Assert.Matches(@"^MSH\|\^~\\&\|\|\|EHR\|\|\d{14}\|\|ACK\^A01\^ACK\|\d+\|\|2\.3\.1\rMSA\|AA\|MSG00042\r$", ack);

            // A patient name with no given name is answered too.
            var familyOnly = new ADT_A01();
            familyOnly.MSH.MessageControlID.Value = "MSG00043";
            familyOnly.PID.GetPatientName(0).FamilyLastName.FamilyName.Value = "Lee";
            Assert.Contains("MSA|AA|MSG00043", HL7VersionFactory.GetParserOnHl7Message(familyOnly).Parse());
        }
    }
}
