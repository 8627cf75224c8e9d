/*
 * Builds an electronic medical record for DPNCheck results, either from a MemoryMap plus
 * technician and physician files or by reading back a record file, and can save it as XML. The map
 * constructor keeps at most one test per leg and turns each usable test into an Observation. The
 * file constructor walks the MSH, PID, OBX and NTE children of DPNCheckRecord and fills the same
 * properties. Save turns those properties into an XML string and writes it to disk as Base64 text
 * of its UTF-16 bytes; the reader accepts that form or plain XML. Both constructors call
 * Initialize first, so strings and the observation list are never null when the parsing or export
 * steps run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class EMRExportData
    {
        /// <summary>
        /// A named result held as strings. Save uses Name as the XML element name, so every saved
        /// observation needs Amplitude and CV set; here they are named Amplitude or
        /// ConductionVelocity.
        /// </summary>
        public struct ParamResult
        {
            public string Name;
            public string Value;
            public string Units;

            public ParamResult(string name, string value, string units)
            {
                Name = name;
                Value = value;
                Units = units;
            }
        }

        /// <summary>
        /// The person who performed or reviewed a test. Email may be empty, or null when a
        /// technician lookup finds no match.
        /// </summary>
        public struct Source
        {
            public string Name;
            public string Email;
            public string Organization;

            public Source(string name, string email, string organization)
            {
                Name = name;
                Organization = organization;
                Email = email;
            }

            /// <summary>
            /// Sets Email to an empty string rather than leaving it null, so Save writes an empty
            /// Email attribute for this source.
            /// </summary>
            public Source(string name, string organization)
            {
                Name = name;
                Organization = organization;
                Email = string.Empty;
            }
        }

        /// <summary>
        /// One result for one leg. The map path fills every property; the file path fills only what
        /// the OBX element holds.
        /// </summary>
        public class Observation
        {
            public DateTime? Date { get; set; }
            public string Method { get; set; }
            public Limb Site { get; set; }
            public string Status { get; set; }
            public ParamResult Amplitude { get; set; }
            // ReSharper disable once InconsistentNaming
            public ParamResult CV { get; set; }
            public Source Performer { get; set; }
        }

        /// <summary>
        /// These are the element and attribute names shared by the reader and the writer. Renaming
        /// one changes the file format, and files already written would no longer be read.
        /// </summary>
        private const string DPNCHECK = "DPNCheck";
        private const string UNDETECTED = "Undetected";
        private const string AMPLITUDE = "Amplitude";
        private const string DETECTED = "Detected";
        private const string CONDUCTIONVELOCITY = "ConductionVelocity";
        private const string DPNCHECKRECORD = "DPNCheckRecord";
        private const string MSH = "MSH";
        private const string PID = "PID";
        private const string OBX = "OBX";
        private const string NTE = "NTE";
        private const string ATTACHED_FILES = "AttachedFiles";
        private const string FILE = "File";
        private const string DATE = "Date";
        private const string REVIEWER = "Reviewer";
        private const string NAME = "Name";
        private const string ORGANIZATION = "Organization";
        private const string INTERPRETATION = "Interpretation";
        private const string COMMENTS = "Comments";
        private const string STATUS = "Status";
        private const string SITE = "Site";
        /// <summary>
        /// These match what Save writes once lowercased: Limb.Left becomes "Left leg", and the
        /// reader lowercases it to "left leg".
        /// </summary>
        private const string LEFT_LEG = "left leg";
        private const string RIGHT_LEG = "right leg";
        private const string METHOD = "Method";
        private const string PERFORMER = "Performer";
        private const string UNITS = "Units";
        private const string VALUE = "Value";
        private const string ID = "ID";
        /// <summary>
        /// Written on the Reviewer element only when NPINumber is non-empty. The reader does not
        /// read it back.
        /// </summary>
        private const string NPINumberAttribute = "NPI";
        private const string DATE_OF_BIRTH = "Date-of-birth";
        private const string GENDER = "Gender";
        private const string MALE = "male";
        private const string FEMALE = "female";
        private const string FIRST = "First";
        private const string LAST = "Last";
        private const string MIDDLE = "Middle";
        private const string PREFIX = "Prefix";
        private const string SUFFIX = "Suffix";
        private const string MESSAGETYPE = "MessageType";
        private const string EMAIL = "Email";
        private const string USERSCOMPUTER = "UsersComputer";
        private const string SYSTEMNAME = "SystemName";
        private const string LOGGEDIN = "LoggedIn";
        private const string LOCALDOMAIN = "LocalDomain";
        private const string USERNAME = "UserName";
        /// <summary>
        /// The reader recognises this attribute but stores nothing from it.
        /// </summary>
        private const string NORMALLIMIT = "NormalLimit";

        /// <summary>
        /// Initialize sets this to the current time, and a parsed MSH Date replaces it. Save writes
        /// its own current time instead of this value.
        /// </summary>
        public DateTime ExportedOn { get; set; }

        public string Id { get; set; }

        public DateTime? DOB { get; set; }

        public Gender Gender { get; set; }

        public string First { get; set; }

        public string Middle { get; set; }

        public string Last { get; set; }

        public string Suffix { get; set; }

        public string Prefix { get; set; }

        public List<Observation> Observations { get; set; }

        public DateTime? ReviewedOn { get; set; }

        public ClinicalInterpretation Interpretation { get; set; }

        public string Comments { get; set; }

        public Source Reviewer { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Set only by the map constructor, and read by GetTechnicianSource. It stays null for
        /// objects read from a file.
        /// </summary>
        private readonly string pathTechnicians;
        /// <summary>
        /// Set only by the map constructor, so a record loaded from a file has no NPI and Save
        /// leaves the attribute out.
        /// </summary>
        public string NPINumber { get; }

        /// <summary>
        /// Save writes a normal-limit element only when the limit is greater than 0. The file
        /// constructor leaves both limits at 0, so saving a loaded record again drops those
        /// elements.
        /// </summary>
        public ushort AmpNormalLimit { get; set; }

        public ushort CVNormalLimit { get; set; }
        

        public NormalLimitsType NormalLimitsType { get; set; }

        /// <summary>
        /// With a null map only the Initialize defaults remain. Otherwise the constructor copies
        /// subject, settings and result fields, picks one test per leg and exports them into
        /// Observations.
        /// </summary>
        public EMRExportData(MemoryMap map, string pathTechnicians, string pathPhysicians, NormalLimitsType normalLimitsType)
        {
            Initialize();
            if (map != null)
            {
                Id = map.PktSubject.Id;
                DOB = map.PktSubject.DOB;
                Gender = (Gender)map.PktSubject.Gender;
                First = map.PktSubject.FirstName;
                Last = map.PktSubject.LastName;
                AmpNormalLimit = map.PktResults.AmpNormalLimit;
                CVNormalLimit = map.PktResults.CVNormalLimit;
                NormalLimitsType = normalLimitsType;
                // The review time is taken from the map file's last write time when a path is
                // present. With a blank path it is the current time.
                if(!string.IsNullOrEmpty(map.FilePath.Trim()))
                {
                    FileInfo f = new FileInfo(map.FilePath);
                    ReviewedOn = f.LastWriteTime;
                }
                else
                {
                    ReviewedOn = DateTime.Now;
                }
                Reviewer = new Source
                    (
                        map.PktSubject.Physician,
                        string.Empty,
                        map.PktSettings.PracticeName
                    );
                Interpretation = map.PktSubject.ClinicianInterCode;
                Comments = map.PktSubject.Notes;
                var test = new PktTest[]{ null, null }; // left, right
                // Only Right and Left tests are considered; any other limb value is skipped.
                foreach(var t in map)
                {
                    if (t.Limb == (byte)Limb.Right)
                    {
                        if(test[1] == null)
                        {
                            test[1] = t;
                        }
                        else if(test[1].TestDateTime < t.TestDateTime)
                        {
                            if(t.WaveResultStatus != WaveResultsStatus.NotValid || test[1].WaveResultStatus == WaveResultsStatus.NotValid)
                            {
                                test[1] = t;
                            }
                        }
                    }
                    else if(t.Limb == (byte)Limb.Left)
                    {
                        if(test[0] == null)
                        {
                            test[0] = t;
                        }
                        else if(test[0].TestDateTime < t.TestDateTime)
                        {
                            if (t.WaveResultStatus != WaveResultsStatus.NotValid || test[0].WaveResultStatus == WaveResultsStatus.NotValid)
                            {
                                test[0] = t;
                            }
                        }
                    }
                }
                // This must be assigned before ExportRecords, because GetTechnicianSource reads it
                // while each observation is built.
                this.pathTechnicians = pathTechnicians;
                NPINumber = map.PktSubject.NPINumber;
                ExportRecords(map, test);
            }
        }

        /// <summary>
        /// Loads the physician profiles from path and returns the NPI of the first profile whose
        /// name and practice match exactly (case-sensitive). Returns null when none matches.
        /// </summary>
        private static string GetNPINumber(string path, string name, string organization)
        {
            PhyProfile pro = new PhyProfiles(path).Where(x => string.Equals(x.Name, name) && string.Equals(x.PracticeName, organization)).FirstOrDefault();
            if (pro == null)
            {
                return null;
            }
            return pro.NPINumber;
        }

        /// <summary>
        /// Walks index 0 (left) then 1 (right), so Observations holds zero to two entries, left
        /// first. A leg with no test or only a NotValid test produces nothing.
        /// </summary>
        private void ExportRecords(MemoryMap map, PktTest [] test)
        {
            for (int i = 0; i < test.Length; i++)
            {
                if (test[i] != null && test[i].WaveResultStatus != WaveResultsStatus.NotValid)
                {
                    // The test time is converted with UnixUtcTime.ToLocalTime. The same conversion
                    // applies to every observation.
                    Observation observation = new Observation { Method = DPNCHECK, Site = (Limb)test[i].Limb, Date = UnixUtcTime.ToLocalTime(test[i].TestDateTime) };
                    // A not-detected (Absent) status reports an amplitude of 0 microvolts and no
                    // conduction velocity. The measured values are not read in this case.
                    if (test[i].WaveResultStatus == WaveResultsStatus.Absent)
                    {
                        observation.Status = UNDETECTED;
                        observation.Amplitude = new ParamResult(AMPLITUDE, 0.ToString("0"), @"microvolts");
                        observation.CV = new ParamResult(CONDUCTIONVELOCITY, "N/A", string.Empty);
                    }
                    else
                    {
                        observation.Status = DETECTED;
                        // Format "0" writes a whole number with no decimals; a value of 7.6 would
                        // be written as 8.
                        observation.Amplitude = new ParamResult(AMPLITUDE, test[i].PktSwResults.AmpPkToPk.ToString("0"), @"microvolts");
                        if(test[i].TestStatus == TestStatus.OkAmplitudeOnly)
                        {
                            // return N/A for incomclusive test type
                            observation.CV = new ParamResult(CONDUCTIONVELOCITY, "N/A", string.Empty);
                        }
                        else
                        {
                            // Conduction velocity is rounded the same way and given meters/second
                            // units. The N/A cases above leave the units empty.
                            observation.CV = new ParamResult(CONDUCTIONVELOCITY, test[i].PktSwResults.CV.ToString("0"), @"meters/second");
                        }
                    }
                    observation.Performer = new Source();
                    // The performer depends only on the subject, so both legs get the same
                    // performer. With no technician, the physician and practice are used;
                    // otherwise the technician's email is looked up.
                    if(string.IsNullOrEmpty(map.PktSubject.Technician))
                    {
                        observation.Performer = new Source(map.PktSubject.Physician, map.PktSettings.PracticeName);
                    }
                    else
                    {
                        observation.Performer = GetTechnicianSource(map.PktSubject.Technician, map.PktSettings.PracticeName);
                    }

                    Observations.Add(observation);
                }
            }
        }

        /// <summary>
        /// Reads the technicians file again on each call, once per exported leg. Sorting by name
        /// and then by whether Email is empty puts an entry with an email ahead of a same-named
        /// entry without one, because false sorts before true. With no path or an empty list the
        /// source has an empty email; with a list but no exact, case-sensitive name match the email
        /// is null.
        /// </summary>
        private Source GetTechnicianSource(string technician, string practiceName)
        {
            if (!string.IsNullOrEmpty(pathTechnicians))
            {
                Technicians technicians = new Technicians(pathTechnicians);
                if (technicians.Count > 0)
                {
                    string email = technicians
                        .OrderBy(i => i.Name)
                        .ThenBy(i => string.IsNullOrEmpty(i.Email))
                        .FirstOrDefault(t => t.Name == technician)?.Email;
                    return new Source(technician, email, practiceName);
                }
            }
            return new Source(technician, practiceName);
        }

        /// <summary>
        /// Loads a saved record. FilePath keeps the source path, and anything absent from the file
        /// keeps its Initialize default.
        /// </summary>
        public EMRExportData(string xmlFilePath)
        {
            Initialize();
            FilePath = xmlFilePath;
            ReadXMLData(xmlFilePath);
        }

        /// <summary>
        /// Resets every field that the reader and writer touch to a non-null default. ReviewedOn is
        /// not set here and stays null until something assigns it.
        /// </summary>
        private void Initialize()
        {
            ExportedOn = DateTime.Now;
            First = Middle = Last = Suffix = Prefix = Id = string.Empty;
            DOB = null;
            Gender = Gender.Unspecified;
            Observations = new List<Observation>();
            Interpretation = ClinicalInterpretation.Null;
            Comments = string.Empty;
            Reviewer = new Source();
        }

        /// <summary>
        /// Accepts the Base64 form written by Save or a plain XML file. Missing elements or
        /// attributes leave the defaults from Initialize.
        /// </summary>
        private void ReadXMLData(string path)
        {
            // These locals are scratch storage for the node helpers. Most are passed by value, so
            // nothing written into them comes back here.
            string units = string.Empty, value = string.Empty, name = string.Empty, email = string.Empty, org = string.Empty;
            // When FileHelper.CheckFileExists returns false, nothing is read and the object keeps
            // its defaults.
            if (FileHelper.CheckFileExists(path))
            {
                XmlDocument xmlDoc = new XmlDocument();
                string content = File.ReadAllText(path).Trim();
                // After trimming, text that starts with '<' is loaded as plain XML. Anything else
                // is decoded from Base64 and then from UTF-16, the reverse of WriteXMLData. Text
                // that is not valid Base64 makes Convert.FromBase64String throw a FormatException.
                if (content.StartsWith("<"))
                {
                    xmlDoc.Load(path);
                }
                else
                {
                    xmlDoc.LoadXml(Encoding.Unicode.GetString(Convert.FromBase64String(content)));
                }
                
                // GetElementsByTagName searches the whole document at any depth. If several
                // DPNCheckRecord elements exist, later ones overwrite the scalar properties and
                // add more observations.
                XmlNodeList dpnCheckRecord = xmlDoc.GetElementsByTagName(DPNCHECKRECORD);
                for (int i = 0; i < dpnCheckRecord.Count; i++)
                {
                    if (dpnCheckRecord[i].Name == DPNCHECKRECORD)
                    {
                        XmlNodeList dpnCheckChildNodes = dpnCheckRecord[i].ChildNodes;
                        for (int j = 0; j < dpnCheckChildNodes.Count; j++)
                        {
                            XmlNodeList msgTypeNodes = dpnCheckChildNodes[j].ChildNodes;
                            XmlNode itemNode = dpnCheckChildNodes[j];
                            // Children with other names, such as AttachedFiles, are ignored.
                            switch (itemNode.Name)
                            {
                                case MSH:
                                    NodeNameMSH(itemNode);
                                    break;

                                case PID:
                                    NodeNamePID(itemNode);
                                    break;

                                case OBX:
                                    NodeNameOBX(itemNode, units, value, name, email, org);
                                    break;

                                case NTE:
                                    NodeNameNTE(itemNode, name, email, ref org);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-blank Date that DateTime.TryParse accepts in the current culture sets ReviewedOn.
        /// Save writes it with the current culture too, so a round trip relies on matching culture
        /// settings.
        /// </summary>
        private void NodeNameNTE(XmlNode itemNode, string name, string email, ref string org)
        {
            for (int i = 0; i < itemNode.Attributes.Count; i++)
            {
                if (itemNode.Attributes[i].Name == DATE)
                {
                    DateTime dt;
                    if (!string.IsNullOrEmpty(itemNode.Attributes[i].Value.Trim()))
                    {

                        if (DateTime.TryParse(itemNode.Attributes[i].Value, out dt))
                        {
                            ReviewedOn = dt;
                        }
                    }
                }
            }
                        
            if (itemNode.ChildNodes.Count > 0)
            {
                // Save writes three NTE elements. Only the first has a Date and the Reviewer,
                // Interpretation and Comments children; the UsersComputer and LoggedIn ones match
                // no case and change nothing.
                ReadNteChildNodes(itemNode, name, email, org);
            }
        }

        /// <summary>
        /// Each Reviewer child builds a new Reviewer from its Name, Email and Organization
        /// attributes, with missing ones left empty. The last Reviewer in the file wins.
        /// </summary>
        private void ReadNteChildNodes(XmlNode itemNode, string name, string email, string org)
        {
            foreach (XmlNode childNode in itemNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case REVIEWER:
                        email = org = name = string.Empty;
                        for (int i = 0; i < childNode.Attributes.Count; i++)
                        {
                            switch (childNode.Attributes[i].Name)
                            {
                                case NAME:
                                    name = childNode.Attributes[i].Value;
                                    break;

                                case EMAIL:
                                    email = childNode.Attributes[i].Value;
                                    break;

                                case ORGANIZATION:
                                    org = childNode.Attributes[i].Value;
                                    break;
                            }
                        }
                        Reviewer = new Source(name, email, org);
                        break;

                    case INTERPRETATION:
                        if(childNode.InnerText != null)
                        {
                            string parse = childNode.InnerText.Trim();
                            if(!string.IsNullOrEmpty(parse))
                            {
                                // The text must equal an enum member name exactly, case included,
                                // as Interpretation.ToString() writes it. Unknown text leaves the
                                // value unchanged. Enum.GetNames and Enum.GetValues return members
                                // in the same order, so index j pairs a name with its value.
                                string[] names = Enum.GetNames(typeof(ClinicalInterpretation));
                                ClinicalInterpretation[] interpretations = (ClinicalInterpretation[])(Enum.GetValues(typeof(ClinicalInterpretation)));
                                for (int j = 0; j < names.Length; j++)
                                {
                                    if (names[j] == parse)
                                    {
                                        Interpretation = interpretations[j];
                                        break;
                                    }
                                }
                            }
                                
                        }
                        break;

                    case COMMENTS:
                        if(childNode.InnerText != null)
                        {
                            // Comments keeps the inner text untrimmed.
                            Comments = childNode.InnerText;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each OBX element adds exactly one Observation, even when its attributes or children are
        /// missing. Status and Method are stored verbatim; a Site other than left leg or right leg
        /// leaves Site at its default.
        /// </summary>
        private void NodeNameOBX(XmlNode itemNode, string units, string value, string name, string email, string org)
        {
            Observation obx = new Observation();
            for (int i = 0; i < itemNode.Attributes.Count; i++)
            {
                switch (itemNode.Attributes[i].Name)
                {
                    case STATUS:
                        obx.Status = itemNode.Attributes[i].Value;
                        break;

                    case SITE:
                        string site = itemNode.Attributes[i].Value.Trim().ToLower();
                        if(site == LEFT_LEG)
                        {
                            obx.Site = Limb.Left;
                        }
                        else if(site == RIGHT_LEG)
                        {
                            obx.Site = Limb.Right;
                        }
                        break;

                    case DATE:
                        DateTime dt;
                        if(string.IsNullOrEmpty(itemNode.Attributes[i].Value.Trim()))
                        {
                            // Inside the switch, continue moves on to the next attribute, which
                            // has the same effect as break here.
                            continue;
                        }
                        if(DateTime.TryParse(itemNode.Attributes[i].Value, out dt))
                        {
                            obx.Date = dt;   
                        }
                        break;

                    case METHOD:
                        obx.Method = itemNode.Attributes[i].Value;
                        break;
                }
            }
            ReadObxChildNodes(itemNode, obx, units, value, name, email, org);

            Observations.Add(obx);
        }

        /// <summary>
        /// Only Amplitude, ConductionVelocity and Performer children are read. The
        /// AmplitudeNormalLimit and ConductionVelocityNormalLimit elements that Save writes match
        /// no case and are skipped.
        /// </summary>
        private void ReadObxChildNodes(XmlNode itemNode, Observation obx, string units, string value, string name, string email, string org)
        {
            if (itemNode.ChildNodes.Count > 0)
            {
                foreach (XmlNode childNode in itemNode.ChildNodes)
                {
                    switch(childNode.Name)
                    {
                        case AMPLITUDE:

                            // units and value are shared between the Amplitude and
                            // ConductionVelocity cases. ObxChildNodeName clears them first, so one
                            // element's values never carry into the next.
                            ObxChildNodeName(ref units, ref value, childNode);
                            obx.Amplitude = new ParamResult(childNode.Name, value, units);
                            break;

                        case CONDUCTIONVELOCITY:
                            
                            ObxChildNodeName(ref units, ref value, childNode);
                            obx.CV = new ParamResult(childNode.Name, value, units);
                            break;

                        case PERFORMER:
                            name = email = org = string.Empty;
                            for (int i = 0; i < childNode.Attributes.Count; i++)
                            {
                                switch (childNode.Attributes[i].Name)
                                {
                                    case NAME:
                                        name = childNode.Attributes[i].Value;
                                        break;

                                    case EMAIL:
                                        email = childNode.Attributes[i].Value;
                                        break;

                                    case ORGANIZATION:
                                        org = childNode.Attributes[i].Value;
                                        break;
                                }
                            }
                            // A Performer without some attributes gets empty strings for them,
                            // never values from an earlier OBX.
                            obx.Performer = new Source(name, email, org);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills units and value from a result element's Units and Value attributes. Both become
        /// empty when an attribute is absent.
        /// </summary>
        private void ObxChildNodeName(ref string units, ref string value, XmlNode obxChildNode)
        {
            Debug.Assert(obxChildNode != null);
            value = units = string.Empty;
            for (int i = 0; i < obxChildNode.Attributes.Count; i++)
            {
                switch (obxChildNode.Attributes[i].Name)
                {
                    case UNITS:
                        units = obxChildNode.Attributes[i].Value;
                        break;

                    case VALUE:
                        value = obxChildNode.Attributes[i].Value;
                        break;
                    case NORMALLIMIT:
                        // since normal limit is not a part of memmap, this value will be ignored
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the patient ID, date of birth and gender from the PID attributes, then the name.
        /// Gender is lowercased before comparing: "Male" as written by Save maps to Gender.Male,
        /// while "Unspecified" or unknown text leaves Gender unchanged. A blank or unparseable date
        /// of birth leaves DOB null.
        /// </summary>
        private void NodeNamePID(XmlNode itemNode)
        {
            for (int i = 0; i < itemNode.Attributes.Count; i++)
            {
                switch (itemNode.Attributes[i].Name)
                {
                    case ID:
                        Id = itemNode.Attributes[i].Value;
                        break;

                    case DATE_OF_BIRTH:
                        DateTime dt;
                        if(string.IsNullOrEmpty(itemNode.Attributes[i].Value.Trim()))
                        {
                            continue;
                        }
                        if(DateTime.TryParse(itemNode.Attributes[i].Value, out dt))
                        {
                            DOB = dt;    
                        }
                        break;

                    case GENDER:
                        string val = itemNode.Attributes[i].Value.Trim().ToLower();
                        if(string.IsNullOrEmpty(val))
                        {
                            continue;
                        }
                        else if(val == MALE)
                        {
                            Gender = Gender.Male;
                        }
                        else if(val == FEMALE)
                        {
                            Gender = Gender.Female;
                        }
                        break;
                }
            }
            ReadPatientName(itemNode);
        }

        /// <summary>
        /// Only the first Name child is read, because the loop stops after it; missing name parts
        /// stay empty.
        /// </summary>
        private void ReadPatientName(XmlNode itemNode)
        {
            if (itemNode.ChildNodes.Count > 0)
            {
                foreach (XmlNode childNode in itemNode.ChildNodes)
                {
                    if (childNode.Name == NAME)
                    {
                        for (int k = 0; k < childNode.Attributes.Count; k++)
                        {
                            switch (childNode.Attributes[k].Name)
                            {
                                case FIRST:
                                    First = childNode.Attributes[k].Value;
                                    break;

                                case LAST:
                                    Last = childNode.Attributes[k].Value;
                                    break;

                                case MIDDLE:
                                    Middle = childNode.Attributes[k].Value;
                                    break;

                                case PREFIX:
                                    Prefix = childNode.Attributes[k].Value;
                                    break;

                                case SUFFIX:
                                    Suffix = childNode.Attributes[k].Value;
                                    break;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first Date attribute only. When it does not parse, ExportedOn keeps the time
        /// set by Initialize.
        /// </summary>
        private void NodeNameMSH(XmlNode itemNode)
        {
            for (int i = 0; i < itemNode.Attributes.Count; i++)
            {
                if (itemNode.Attributes[i].Name == DATE)
                {
                    DateTime exportedTime;
                    if (DateTime.TryParse(itemNode.Attributes[i].Value, out exportedTime))
                    {
                        ExportedOn = exportedTime;
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Overwrites the file at filePath. Each entry of files becomes a File element, with the
        /// key as its Name attribute and the value as its text. files must not be null, because the
        /// writer loops over it; an empty dictionary gives an empty AttachedFiles element.
        /// </summary>
        public void Save(string filePath, Dictionary<string, string> files)
        {
            FilePath = filePath;
            WriteXMLData(filePath, files);
        }

        private void WriteXMLData(string path, Dictionary<string, string> files)
        {
            // The XML is built in a StringWriter and only turned into UTF-16 bytes at the end.
            // Those bytes match the reader's Encoding.Unicode decoding.
            XmlWriterSettings xws = new XmlWriterSettings();

            xws.Indent = true;
            xws.OmitXmlDeclaration = false;
            xws.Encoding = Encoding.Unicode;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriter xw = XmlWriter.Create(sw, xws);
                // Passing true writes standalone="yes" in the XML declaration.
                xw.WriteStartDocument(true);
                xw.WriteComment("This xml file is a representation of a DPN check electronic medical record");

                xw.WriteStartElement(DPNCHECKRECORD);

                // The header's Date is the moment of saving, not ExportedOn. Its three MessageType
                // children list the sections that follow.
                xw.WriteStartElement(MSH);

                xw.WriteStartAttribute(DATE);
                xw.WriteValue(DateTime.Now.ToString());
                xw.WriteEndAttribute();

                xw.WriteStartElement(MESSAGETYPE);
                xw.WriteValue(PID);
                xw.WriteEndElement();

                xw.WriteStartElement(MESSAGETYPE);
                xw.WriteValue(OBX);
                xw.WriteEndElement();

                xw.WriteStartElement(MESSAGETYPE);
                xw.WriteValue(NTE);
                xw.WriteEndElement();

                xw.WriteEndElement();

                xw.WriteStartElement(PID);

                // A null DOB is written as an empty attribute, which the reader skips.
                xw.WriteStartAttribute(DATE_OF_BIRTH);
                if (DOB.HasValue)
                {
                    xw.WriteValue(DOB.Value.ToShortDateString());
                }
                else
                {
                    xw.WriteValue(string.Empty);
                }
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(GENDER);
                xw.WriteValue(Gender.ToString());
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(ID);
                xw.WriteValue(Id);
                xw.WriteEndAttribute();

                xw.WriteStartElement(NAME);

                xw.WriteStartAttribute(PREFIX);
                xw.WriteValue(Prefix);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(SUFFIX);
                xw.WriteValue(Suffix);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(LAST);
                xw.WriteValue(Last);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(MIDDLE);
                xw.WriteValue(Middle);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(FIRST);
                xw.WriteValue(First);
                xw.WriteEndAttribute();

                xw.WriteEndElement();

                xw.WriteEndElement();

                // Writes one OBX per observation in list order. Amplitude and CV element names
                // come from each ParamResult's Name.
                foreach (Observation observation in Observations)
                {
                    xw.WriteStartElement(OBX);

                    xw.WriteStartAttribute(STATUS);
                    xw.WriteValue(observation.Status);
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(SITE);
                    // Left and Right get " leg" appended, giving "Left leg" or "Right leg" for the
                    // reader's lowercase comparison. Any other site is written as its bare enum
                    // name, which the reader does not map back.
                    if(observation.Site == Limb.Left || observation.Site == Limb.Right)
                    {
                        xw.WriteValue(observation.Site + @" leg");
                    }
                    else
                    {
                        xw.WriteValue(observation.Site.ToString());
                    }
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(METHOD);
                    xw.WriteValue(observation.Method);
                    xw.WriteEndAttribute();
                    
                    xw.WriteStartAttribute(DATE);
                    // A null Date is written as an empty string, which the reader skips.
                    xw.WriteValue(observation.Date.ToString());
                    xw.WriteEndAttribute();

                    xw.WriteStartElement(observation.Amplitude.Name);

                    xw.WriteStartAttribute(UNITS);
                    xw.WriteValue(observation.Amplitude.Units);
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(VALUE);
                    xw.WriteValue(observation.Amplitude.Value);
                    xw.WriteEndAttribute();

                    xw.WriteEndElement();
                    
                    // The same class-level limit is repeated under every observation, using that
                    // observation's amplitude units.
                    if (AmpNormalLimit > 0)
                    {
                        xw.WriteStartElement("AmplitudeNormalLimit");

                        xw.WriteStartAttribute(UNITS);
                        xw.WriteValue(observation.Amplitude.Units);
                        xw.WriteEndAttribute();

                        xw.WriteStartAttribute(VALUE);
                        xw.WriteValue((int)AmpNormalLimit);
                        xw.WriteEndAttribute();

                        xw.WriteEndElement();
                    }

                    xw.WriteStartElement(observation.CV.Name);

                    xw.WriteStartAttribute(UNITS);
                    xw.WriteValue(observation.CV.Units);
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(VALUE);
                    xw.WriteValue(observation.CV.Value);
                    xw.WriteEndAttribute();

                    xw.WriteEndElement();

                    // Uses the CV units of the observation, which are empty when CV is N/A.
                    if (CVNormalLimit > 0)
                    {
                        xw.WriteStartElement("ConductionVelocityNormalLimit");

                        xw.WriteStartAttribute(UNITS);
                        xw.WriteValue(observation.CV.Units);
                        xw.WriteEndAttribute();

                        xw.WriteStartAttribute(VALUE);
                        xw.WriteValue((int)CVNormalLimit);
                        xw.WriteEndAttribute();

                        xw.WriteEndElement();
                    }

                    xw.WriteStartElement(PERFORMER);
                    
                    xw.WriteStartAttribute(ORGANIZATION);
                    xw.WriteValue(observation.Performer.Organization);
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(EMAIL);
                    xw.WriteValue(observation.Performer.Email);
                    xw.WriteEndAttribute();

                    xw.WriteStartAttribute(NAME);
                    xw.WriteValue(observation.Performer.Name);
                    xw.WriteEndAttribute();

                    xw.WriteEndElement();
                    
                    xw.WriteEndElement();
                }

                // The first NTE holds the review data. A null ReviewedOn is written as an empty
                // Date attribute, which the reader ignores.
                xw.WriteStartElement(NTE);

                xw.WriteStartAttribute(DATE);
                xw.WriteValue(ReviewedOn.ToString());
                xw.WriteEndAttribute();

                // The reviewer's Email is not written, so a reloaded record has an empty reviewer
                // email.
                xw.WriteStartElement(REVIEWER);



                xw.WriteStartAttribute(ORGANIZATION);
                xw.WriteValue(Reviewer.Organization);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(NAME);
                xw.WriteValue(Reviewer.Name);
                xw.WriteEndAttribute();

                if (!string.IsNullOrEmpty(NPINumber))
                {
                    xw.WriteStartAttribute(NPINumberAttribute);
                    xw.WriteValue(NPINumber);
                    xw.WriteEndAttribute();
                }

                xw.WriteEndElement();
                
                xw.WriteStartElement(INTERPRETATION);
                // For ClinicalInterpretation.Null the element is left empty, and the reader then
                // keeps its Null default.
                if(Interpretation != ClinicalInterpretation.Null)
                {
                    xw.WriteValue(Interpretation.ToString());
                }
                
                xw.WriteEndElement();

                xw.WriteStartElement(COMMENTS);
                xw.WriteValue(Comments);
                xw.WriteEndElement();
                
                xw.WriteEndElement();

                // These two NTE elements record the machine name and the Windows domain and user
                // name at save time. The reader does not restore them.
                xw.WriteStartElement(NTE);
                xw.WriteStartElement(USERSCOMPUTER);

                xw.WriteStartAttribute(SYSTEMNAME);
                xw.WriteValue(Environment.MachineName);
                xw.WriteEndAttribute();

                xw.WriteEndElement();
                xw.WriteEndElement();

                xw.WriteStartElement(NTE);
                xw.WriteStartElement(LOGGEDIN);

                xw.WriteStartAttribute(LOCALDOMAIN);
                xw.WriteValue(Environment.UserDomainName);
                xw.WriteEndAttribute();

                xw.WriteStartAttribute(USERNAME);
                xw.WriteValue(Environment.UserName);
                xw.WriteEndAttribute();

                xw.WriteEndElement();
                xw.WriteEndElement();

                xw.WriteStartElement(ATTACHED_FILES);

                foreach (KeyValuePair<string, string> f in files)
                {
                    xw.WriteStartElement(FILE);

                    xw.WriteStartAttribute(NAME);
                    xw.WriteValue(f.Key);
                    xw.WriteEndAttribute();

                    xw.WriteValue(f.Value);
                    xw.WriteEndElement();
                }

                xw.WriteEndElement();


                xw.WriteEndElement();

                xw.WriteEndDocument();

                // Flush pushes the buffered XML into the StringWriter; without it sw.ToString()
                // could return incomplete text.
                xw.Flush();
                
                // The XML is turned into UTF-16 bytes and then into Base64 text. The output starts
                // with the bytes of "<?", which encode as "PAA/", so the file never begins with
                // '<' and the reader takes its Base64 branch.
                using (var output = new StreamWriter(path, false, Encoding.Unicode))
                {
                    output.Write(Convert.ToBase64String(Encoding.Unicode.GetBytes(sw.ToString()))); 
                }

            }
        }
    }
}
