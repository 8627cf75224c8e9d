using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text;
using System.Globalization;
using Microsoft.Win32;
using Renrerio.DataContracts;
using Renrerio.ClassLibrary.SLDataStore.Resources.Localization;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Maintains settings for DPNCheck.
    /// </summary>
    public class Settings
    {
        #region private string constants
        /// <summary>
        /// Flag values are kept as these lowercase tokens both in memory and in the file. The
        /// shared-folder getters compare exactly against CYES, and the loaders lowercase attribute
        /// values before storing them, so "YES" in the file still reads as true while anything
        /// else, such as "true", reads as false.
        /// </summary>
        private const string CNO = "no";
        private const string CYES = "yes";
        /// <summary>
        /// The key lookups lowercase the element name and the first attribute's name before
        /// comparing them with CKEY and CNAME, so these two constants must stay lowercase for any
        /// key to be found.
        /// </summary>
        private const string CNAME = "name";
        private const string CKEY = "key";
        private const string CSHARE = "share";

        /// <summary>
        /// Relative default download locations that Initialize stores in dwnlDevice and
        /// dwnlApplication. A downloads section in the file with non-empty device or communicator
        /// text replaces them. The separator is a hard-coded backslash, matching the Windows paths
        /// used elsewhere.
        /// </summary>
        private const string CRELPATHDEVDOWNLOADS = "downloads" + "\\" + "device";
        private const string CRELPATHCOMMDOWNLOADS = "downloads" + "\\" + "communicator";

        /// <summary>
        /// Default file names that Initialize places in the ds* fields. They are not rooted, so the
        /// path properties join them to a folder: with a private folder of D:\Data and normal
        /// limits not shared, PathNormalLimits yields D:\Data\LowerLimitsNormal.xml.
        /// </summary>
        private const string CFILENAMEINTERPRETATIONLIB = "DPNCheckReporterNotes.xml";
        private const string CFILENAMENORMALLIMITS      = "LowerLimitsNormal.xml";
        private const string CFILEPHYPROFILES           = "phyprofiles.xml";
        private const string CFILETECHNICIANS = "technicians.xml";

        /// <summary>
        /// The fixed date pattern for history dates written to the file. Through the culture built
        /// in Initialize it is also the short date pattern used when parsing stored dates,
        /// regardless of the machine's own culture. CAPPTIMEFORMAT uses hh, a 12-hour clock, and
        /// appears only in that culture's long date pattern.
        /// </summary>
        private const string CAPPDATEFORMAT = "MM/dd/yyyy";
        private const string CAPPTIMEFORMAT = "hh:mm:ss";
        #endregion

        #region Public string Constants
        /// <summary>
        /// Registry value names and values shared with callers. GetRegistryKeysCurrentUser returns
        /// a dictionary keyed by INSTALL, FIRST_START_OF_APP and SETTINGS_LOCKED, and Initialize
        /// compares the INSTALL entry with REMOTE to set isSecureRemoteInstall.
        /// </summary>
        public const string INSTALL = "Install";
        public const string LOCAL = "Local";
        public const string REMOTE = "Remote";
        public const string FIRST_START_OF_APP = "FirstStartOfApp";
        public const string SETTINGS_LOCKED = "SettingsLocked";
        public const string NUMBER = "Number";
        public const string TRUE = "True";
        public const string FALSE = "False";
        #endregion

        /// <summary>
        /// Static, so one value serves every instance. Initialize copies it into privateFolder, so
        /// a change affects only instances constructed afterwards. The archive, queue and reports
        /// loaders also use it to recognise stored absolute paths that sit under the default
        /// folder.
        /// </summary>
        public static string DefaultPrivateFolder { get; set; } = @"C:\DPNCheck";

        #region local variables
        #region local variables with setter and Getter
        /// <summary>
        /// These fields hold settings in the text form they take in the XML file. The public
        /// properties parse or format them on each access, so a stored value round-trips through
        /// Save even when a typed property cannot represent it.
        /// </summary>
        private string shareFolder;
        private string privateFolder;
        private string dateformat;
        private string timeformat;
        private string measure;
        private string language;
        private string swparams;
        private string uVperdiv;
        private string uVsep;
        private string dsQueue;
        private string dsUploads;
        private string dsInterpretationLib;
        private string dsPhyProfiles;
        private string dsTechnicians;
        private string dsNormalLimits;
        private string reportOptionSelected;
        private string lastDPNCheck;
        private string lastOrdinal;
        private string transfers;
        private string transfererrors;
        private string historyPeriod;
        private string historyFrom;
        private string historyTo;
        private string exportsShared;
        private string dsExports;
        private string dwnlDevice;
        private string dwnlApplication;
        private string clinician;
        private string practice;
        private string address1;
        private string address2;
        private string address3;
        /// <summary>
        /// Initialize sets -1. GetReportProperties replaces it with Int32.Parse of the phyprofileid
        /// key, which throws for non-numeric text and so aborts construction from that file.
        /// </summary>
        private int phyId;
        private string npi;
        private bool isTechnicianIncluded;
        private bool isWeightEnabled;
        private bool isPracticeEnabled;
        /// <summary>
        /// Unlike the three bool fields above, these flags stay as "yes"/"no" text and are written
        /// back to the file exactly as held.
        /// </summary>
        private string isTemperatureCompensationOn;
        private string exportDestination;
        private string ipAddress;
        private string portNumber;
        private string exportFormat;
        private string autoExport;
        private string isSecureRemoteInstall;
        private string isLockLocalUser;
        private string isCloudUpload;
        private string customerId;
        private string siteName;
        private string parentGroupName;
        private string grandparentGroupName;
        #endregion

        #region local Semi vars
        /// <summary>
        /// The file passed to the path constructor. Save() with no argument writes back to it, and
        /// Copy hands it to the target. It stays empty for an instance made with the parameterless
        /// constructor, so such an instance has to be saved with Save(path).
        /// </summary>
        private string path = string.Empty;

        /// <summary>
        /// Built in Initialize. cultureInfo carries appDTFormat, so lastDPNCheck and the history
        /// dates are parsed with the MM/dd/yyyy pattern instead of the current thread culture,
        /// which GetDeviceProperties may alter.
        /// </summary>
        private System.Globalization.DateTimeFormatInfo appDTFormat;
        private System.Globalization.CultureInfo cultureInfo;

        /// <summary>
        /// Physician profile share flag kept as "yes"/"no"; unlike the other share flags it has no
        /// public string property.
        /// </summary>
        private string isProfilesShared;
        #endregion

        #region local BindingVars
        /// <summary>
        /// Backs SelectLanguage only. It is neither loaded from nor saved to the file, and is
        /// independent of the language field that LocaleId uses.
        /// </summary>
        string selectedLanguage;
        /// <summary>
        /// Created lazily by the NormalLimits getter the first time it is read, and recreated on
        /// the next read if set to null.
        /// </summary>
        NormalLimits normalLimits;

        /// <summary>
        /// Share flags held as "yes"/"no" text. The loaders copy the lowercased share attribute
        /// here and the Is*Shared properties compare it with CYES. Outside the class they can only
        /// be read, so callers change them through the bool properties, which apply the
        /// share-folder checks.
        /// </summary>
        public string ArchiveShared { get; private set; }

        public string ReportsShared { get; private set; }

        public string InterpretShared { get; private set; }

        public string TechniciansShared { get; private set; }

        public string NormalLimitsShared { get; private set; }

        /// <summary>
        /// Stored archive and reports locations, either rooted or relative; PathArchive and
        /// PathReports decide how to resolve them.
        /// </summary>
        public string DsArchive { get; private set; }

        public string DsReports { get; private set; }

        /// <summary>
        /// Read-only view of the file path the instance was loaded from.
        /// </summary>
        public string CurrentPath => path;
        #endregion

        #endregion

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        #region private const strings
        /// <summary>
        /// Built from the machine name, so each computer keeps its own archive, queue, reports and
        /// exports folders: on a machine named PC1, cRelPathQueue is "PC1.datastore\queue". As
        /// instance field initializers they are set before the constructor body runs, so Initialize
        /// can copy them into the ds* fields.
        /// </summary>
        private string cRelPathArchive = System.Environment.MachineName + ".datastore" + "\\" + "archive";
        private string cRelPathQueue = System.Environment.MachineName + ".datastore" + "\\" + "queue";
        private string cRelPathReports = System.Environment.MachineName + ".datastore" + "\\" + "reports";
        private string cFileExports = System.Environment.MachineName + ".datastore" + "\\" + "exports";
        #endregion

        #region Static Resource Map
        /// <summary>
        /// Maps numeric locale ids to the lowercase language codes stored in the language key.
        /// LocaleId reads by reverse lookup on the code and writes through this indexer, so only
        /// ids listed here can be set.
        /// </summary>
        private static readonly Dictionary<int, string> LanguageRbs = new Dictionary<int, string>
        {
            { 2058, "es-mx" },
            { 1040, "it"    },
            { 1031, "de"    },
            { 1036, "fr"    },
            { 1043, "nl"    },
            { 1030, "da"    },
            { 3081, "en-au" },
            { 2057, "en-uk" },
            { 1033, "en-us" }
        };

        /// <summary>
        /// Tokens accepted in the params key. The string.Empty entry maps an empty token to None,
        /// so an empty params value, which Split turns into one empty token, parses without a
        /// KeyNotFoundException. The "cv" token is handled separately by SensoryParams.
        /// </summary>
        private static readonly Dictionary<string, AdvSensoryParamOptions> SensoryParamsRbs = new Dictionary<string, AdvSensoryParamOptions>
        {
            { "onset latency", AdvSensoryParamOptions.OnsetLatency },
            { "peak latency", AdvSensoryParamOptions.PeakLatency },
            { "amp pk-pk", AdvSensoryParamOptions.PkToPkAmp },
            { "amp base-pk", AdvSensoryParamOptions.BasetoPkAmp },
            { "duration", AdvSensoryParamOptions.SnapDur },
            { string.Empty, AdvSensoryParamOptions.None}
        };

        /// <summary>
        /// Values of the span attribute on the historyperiod key. The "all" key equals
        /// HistoryPeriod.All.ToString().ToLower(), which Initialize and the loader use as the
        /// fallback, so that fallback resolves in the HistoryPeriod getter.
        /// </summary>
        private static readonly Dictionary < string, HistoryPeriod > HistoryPeriodRbs = new Dictionary < string, HistoryPeriod>
        {
            { "10", HistoryPeriod.Last10Days },
            { "30", HistoryPeriod.Last30Days },
            { "all", HistoryPeriod.All }
        };
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public Settings()
        {
            // Sets every default before anything reads the file. It also calls
            // GetRegistryKeysCurrentUser, so each construction reads, and may create, the
            // current-user registry values.
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="path"></param>
        public Settings(string path)
            : this() //chain it with default constructor
        {
            // The path is stored before loading so it is kept for Save(). XmlDocument.Load throws
            // on a missing or malformed file, in which case construction fails rather than falling
            // back to defaults.
            this.path = path;
            GetSettings(path);
        }
        #endregion

        #region Load Physician Profiles
        /// <summary>
        /// Loads default physician profile.
        /// </summary>
        public void LoadDefaultPhyProfileData()
        {
            // Builds PhyProfiles from PathPhysicianProfiles, so the share flag and folders must
            // already be loaded, and takes the first profile flagged as default.
            var phyProfile = new PhyProfiles(PathPhysicianProfiles).FirstOrDefault(_ => _.IsDefault);
            
            // Fields are assigned directly, so no PropertyChanged is raised. With no default
            // profile the current clinician and address values are left unchanged.
            if (phyProfile != null)
            {
                clinician = phyProfile.Name;
                npi = phyProfile.NPINumber;
                practice = phyProfile.PracticeName;
                address1 = phyProfile.Addr1;
                address2 = phyProfile.Addr2;
                address3 = phyProfile.Addr3;
                phyId = phyProfile.Id;
            }
        }
        #endregion

        #region Local properties (specific to remote settings)
        /// <summary>
        /// Loads normal limits.
        /// </summary>
        public NormalLimits NormalLimits
        {
            get
            {
                // Created with the temperature compensation flag as it stands at first read. Later
                // changes to that flag are pushed into the existing object by the
                // IsTemperatureCompensationEnabled setter.
                normalLimits = normalLimits ?? new NormalLimits(PathNormalLimits, IsTemperatureCompensationEnabled);
                return normalLimits;
            }
            set
            {
                normalLimits = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether user has enabled temperature compensation.
        /// </summary>
        public bool IsTemperatureCompensationEnabled
        {
            // Compared case-insensitively against "yes". GetAdvancedProperties turns every loaded
            // value into "yes" unless it is "no" in some letter case, so a missing
            // temperaturecompensation key reads as enabled.
            get { return this.isTemperatureCompensationOn.ToLower() == CYES; }
            set
            {
                // The comparison is with the canonical lowercase token, so a stored "No" differs
                // from "no" and a set to false still rewrites it. Reading NormalLimits here
                // creates the limits object if it does not exist yet, using the old flag, before
                // the new value is pushed into it.
                if (this.isTemperatureCompensationOn != (value ? CYES : CNO))
                {
                    if (this.NormalLimits != null)
                        this.NormalLimits.IsTemperateCompensationEnabled = value;

                    this.isTemperatureCompensationOn = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsTemperatureCompensationEnabled"));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating where the reports will be created by Auto-Exporter.
        /// </summary>
        public ExportDestination ExportDestination
        {
            get
            {
                // An exact, case-sensitive match on the enum name "ToEHR"; any other stored text,
                // including empty, reads as ToFile.
                if (this.exportDestination == ExportDestination.ToEHR.ToString())
                {
                    return ExportDestination.ToEHR;
                }
                return ExportDestination.ToFile;
            }
            set
            {
                if (this.exportDestination != value.ToString())
                {
                    this.exportDestination = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("ExportDestination"));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating IP address of the remote install server for Auto-Exporter.
        /// </summary>
        public string IpAddress
        {
            get { return this.ipAddress; }
            set 
            {
                if (this.ipAddress != value)
                {
                    this.ipAddress = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ipAddress"));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating port number of the remote install server for Auto-Exporter.
        /// </summary>
        public string PortNumber
        {
            get { return this.portNumber; }
            set 
            {
                if (this.portNumber != value)
                {
                    this.portNumber = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("portNumber"));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating data format of the report data from Auto-Exporter.
        /// </summary>
        public ExportFormat ExportFormat
        {
            get
            {
                return ExportFormat.HL7;
            }
            set
            {
                if (this.exportFormat.ToUpper() != value.ToString())
                {
                    this.exportFormat = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("ExportFormat"));
                }
            }
        }

        /// <summary>
        /// Holds value indicating whether automatic export is enabled.
        /// </summary>
        public bool IsAutoExportEnabled
        {
            // Compared case-insensitively against "yes"; the loader stores only "yes" or "no".
            get { return this.autoExport.ToLower() == CYES; }
            set 
            {
                if (this.autoExport != (value ? CYES : CNO))
                {
                    this.autoExport = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("isAutoExport"));
                }
            }
        }
        
        /// <summary>
        /// Gets or Sets Is Secure Remote Install.
        /// </summary>
        public bool IsSecureRemoteInstall
        {
            // Set in Initialize from the registry INSTALL value, "yes" when it equals REMOTE.
            // There is no key for it in the file, so neither GetSettings nor Save touches it.
            get { return this.isSecureRemoteInstall.ToLower() == CYES; }
            set
            {
                if (this.isSecureRemoteInstall != (value ? CYES : CNO))
                {
                    this.isSecureRemoteInstall = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("isSecureRemoteInstall"));
                }
            }
        }

        /// <summary>
        /// Gets or sets Is Lock Local User.
        /// </summary>
        public bool IsLockLocalUser
        {
            // Loaded from the locklocaluser key of the security section and written back there by
            // Save.
            get { return this.isLockLocalUser.ToLower() == CYES; }
            set
            {
                if (this.isLockLocalUser != (value ? CYES : CNO))
                {
                    this.isLockLocalUser = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("isLockLocalUser"));
                }
            }
        }

        /// <summary>
        /// Gets or sets Is Cloud Upload.
        /// </summary>
        public bool IsCloudUpload
        {
            // Loaded from the iscloudupload key of the cloud section; any value other than "yes"
            // in some letter case is stored as "no".
            get { return this.isCloudUpload.ToLower() == CYES; }
            set
            {
                if (this.isCloudUpload != (value ? CYES : CNO))
                {
                    this.isCloudUpload = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("isCloudUpload"));
                }
            }
        }

        /// <summary>
        /// Gets or sets customer id.
        /// </summary>
        public string CustomerId
        {
            get { return this.customerId; }
            set
            {
                if (this.customerId != value)
                {
                    this.customerId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("customerId"));
                }
            }
        }

        /// <summary>
        /// Gets or sets site name.
        /// </summary>
        public string SiteName
        {
            get { return this.siteName; }
            set
            {
                if (this.siteName != value)
                {
                    this.siteName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("siteName"));
                }
            }
        }

        /// <summary>
        /// Gets or sets parent name.
        /// </summary>
        public string ParentGroupName
        {
            get { return this.parentGroupName; }
            set
            {
                if (this.parentGroupName != value)
                {
                    this.parentGroupName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("parentGroupName"));
                }
            }
        }

        /// <summary>
        /// Gets or sets grandparent name.
        /// </summary>
        public string GrandparentGroupName
        {
            get { return this.grandparentGroupName; }
            set
            {
                if (this.grandparentGroupName != value)
                {
                    this.grandparentGroupName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("grandparentGroupName"));
                }
            }
        }
        #endregion

        #region Properties - local device settings
        /// <summary>
        /// Date Format to use in the app.
        /// </summary>
        public string DateFormat
        {
            get { return dateformat; }
            set
            {
                if (dateformat != value)
                {
                    dateformat = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DateFormat"));
                }
            }
        }
        /// <summary>
        /// The time format to use in the app.
        /// </summary>
        public string TimeFormat
        {
            get { return timeformat; }
            set
            {
                if (timeformat != value)
                {
                    timeformat = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("TimeFormat"));
                }
            }
        }
        /// <summary>
        /// Measure units.
        /// </summary>
        public MeasureUnits MeasurementUnits
        {
            get
            {
                // Case-insensitive, so "metric" written by the setter and "Metric" or "US"
                // produced by the enum names in GetDeviceProperties or a saved file all parse. Any
                // other text, including empty, yields MeasureUnits.Null.
                return measure.ToLower() == "metric" ? MeasureUnits.Metric : measure.ToLower() == "us" ? MeasureUnits.US : MeasureUnits.Null;
            }
            set
            {
                // Only Metric and US are stored; setting Null changes nothing and raises no event.
                if (value != MeasurementUnits)
                {
                    if (value == MeasureUnits.Metric)
                    {
                        measure = "metric";
                        OnPropertyChanged(new PropertyChangedEventArgs("MeasurementUnits"));
                    }
                    else if (value == MeasureUnits.US)
                    {
                        measure = "us";
                        OnPropertyChanged(new PropertyChangedEventArgs("MeasurementUnits"));
                    }
                }
            }
        }

        public int LocaleId
        {
            // Reverse lookup on the lowercased language code: "de" gives 1031. A code missing from
            // the table yields the default pair, so the result is 0.
            get { return LanguageRbs.FirstOrDefault(d => d.Value == language.ToLower()).Key; }
            set
            {
                if (value != LocaleId)
                {
                    // The indexer throws KeyNotFoundException for an id absent from LanguageRbs,
                    // including 0 whenever the current value is not 0.
                    language = LanguageRbs[value];
                    OnPropertyChanged(new PropertyChangedEventArgs("LocaleId"));
                }
            }
        }

        /// <summary>
        /// Sensory parameters to use.
        /// </summary>
        public AdvSensoryParamOptions SensoryParams
        {
            get
            {
                AdvSensoryParamOptions options = AdvSensoryParamOptions.None;
                // Each token is trimmed and lowercased, and every token other than "cv" must be a
                // key of SensoryParamsRbs or the indexer throws KeyNotFoundException. For "onset
                // latency|amp pk-pk|cv" the flags become OnsetLatency and PkToPkAmp, and the cv
                // token then adds OnsetCV.
                string[] words = swparams.Split('|');
                if (words != null)
                {
                    bool hasCv = false;
                    for (int i = 0; i < words.Length; i++)
                    {
                        if (words[i].Trim().ToLower() == "cv")
                        {
                            hasCv = true;
                        }
                        else
                        {
                            options |= SensoryParamsRbs[words[i].Trim().ToLower()];
                        }
                    }

                    // The cv token is attached to onset latency when that flag is set, otherwise
                    // to peak latency; with neither latency flag it adds nothing.
                    if (hasCv)
                    {
                        if ((options & AdvSensoryParamOptions.OnsetLatency) == AdvSensoryParamOptions.OnsetLatency)
                        {
                            options |= AdvSensoryParamOptions.OnsetCV;
                        }
                        else if((options & AdvSensoryParamOptions.PeakLatency) == AdvSensoryParamOptions.PeakLatency)
                        {
                            options |= AdvSensoryParamOptions.PeakCV;
                        }
                    }
                }
                return options;
            }
            set
            {
                // Rebuilds the string in a fixed order regardless of the old token order.
                // OnsetLatency with SnapDur gives "onset latency|duration|", which the
                // trailing-pipe trim below turns into "onset latency|duration".
                if (value != SensoryParams)
                {
                    if ((value & AdvSensoryParamOptions.OnsetLatency) == AdvSensoryParamOptions.OnsetLatency)
                    {
                        // This first branch assigns rather than appends, so it also discards the
                        // previous string before the other flags are appended.
                        swparams = "onset latency" + '|';
                    }
                    else
                    {
                        swparams = string.Empty;
                    }
                    if ((value & AdvSensoryParamOptions.PeakLatency) == AdvSensoryParamOptions.PeakLatency)
                    {
                        swparams += "peak latency" + '|';
                    }
                    if ((value & AdvSensoryParamOptions.PkToPkAmp) == AdvSensoryParamOptions.PkToPkAmp)
                    {
                        swparams += "amp pk-pk" + '|';
                    }
                    if ((value & AdvSensoryParamOptions.BasetoPkAmp) == AdvSensoryParamOptions.BasetoPkAmp)
                    {
                        swparams += "amp base-pk" + '|';
                    }
                    if ((value & AdvSensoryParamOptions.SnapDur) == AdvSensoryParamOptions.SnapDur)
                    {
                        swparams += "duration" + '|';
                    }
                    // Either CV flag writes the single "cv" token, last and without a separator,
                    // since the getter decides which latency it belongs to.
                    if (((value & AdvSensoryParamOptions.OnsetCV) == AdvSensoryParamOptions.OnsetCV) || ((value & AdvSensoryParamOptions.PeakCV) == AdvSensoryParamOptions.PeakCV))
                    {
                        swparams += "cv";
                    }

                    // Strips the separator left by the last flag when no cv token followed; an
                    // empty result stays empty.
                    if ((this.swparams.Length > 0) && (this.swparams[this.swparams.Length - 1] == '|'))
                    {
                        swparams = this.swparams.Substring(0, this.swparams.Length - 1);
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs("SensoryParams"));
                }
            }
        }
        /// <summary>
        /// UVolts per division to give us the vertical scaling of waveforms on the reports graph.
        /// </summary>
        public float VoltsPerDiv
        {
            get
            {
                // On failure float.TryParse sets rc to 0, so empty or unparsable text reads as 0
                // rather than NaN. Parsing and the setter's ToString both use the current culture.
                float rc = float.NaN;
                float.TryParse(uVperdiv, out rc);
                return rc;
            }
            set
            {
                // The comparison is with the parsed value, so setting 0 on an empty field raises
                // nothing and leaves the field empty.
                if (value != VoltsPerDiv)
                {
                    uVperdiv = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("VoltsPerDiv"));
                }
            }
        }
        /// <summary>
        /// The number of UVolts to separate the individual action potentials traces that are graphed in the reports.
        /// </summary>
        public float TraceSeparation
        {
            get
            {
                float rc = float.NaN;
                // Same parse rule as VoltsPerDiv: empty or unparsable text reads as 0.
                float.TryParse(uVsep, out rc);
                return rc;
            }
            set
            {
                if (value != TraceSeparation)
                {
                    uVsep = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("TraceSeparation"));
                }
            }
        }
        #endregion
        
        #region Properties - Share servers
        /// <summary>
        /// This flag indicates whether to share reading archive folder from the server.
        /// </summary>
        public bool IsArchiveShared
        {
            get
            {
                // Exact comparison with "yes". The loader lowercases the share attribute, and the
                // setter writes only "yes" or "no".
                return ArchiveShared == CYES;
            }
            set
            {
                if (value != IsArchiveShared)
                {
                    // Sharing can only be turned on once PathShareFolder is non-empty, so callers
                    // must set the share folder first. Turning it off has no such check.
                    if (value && string.IsNullOrEmpty(shareFolder))
                    {
                        throw new Exception(Language.s_CannotSetShareArchive);
                    }
                    ArchiveShared = (value ? CYES : CNO);
                    // Any change of the flag resets DsArchive to the machine-relative default. A
                    // rooted archive path then stops taking precedence, and PathArchive resolves
                    // under the share or private folder.
                    DsArchive = cRelPathArchive;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsArchiveShared"));
                }
            }
        }
        /// <summary>
        /// This flag indicates whether to share reading reports folder from the server.
        /// </summary>
        public bool IsReportsShared
        {
            get
            {
                return ReportsShared == CYES;
            }

            set
            {
                if (value != IsReportsShared)
                {
                    if (value && string.IsNullOrEmpty(shareFolder))
                    {
                        // Mirrors IsArchiveShared: a share folder is required to turn sharing on,
                        // and DsReports is reset to the relative default on any change.
                        throw new Exception(Language.s_CannotSetShareReports);
                    }

                    ReportsShared = value ? CYES : CNO;
                    DsReports = cRelPathReports;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsReportsShared"));
                }
            }
        }
        /// <summary>
        /// This flag indicates whether to share the reading interpretlib folder from the server.
        /// </summary>
        public bool IsInterpretShared
        {
            get
            {
                return InterpretShared == CYES;
            }

            set
            {
                if (value != IsInterpretShared)
                {
                    // No share-folder check here, unlike archive and reports.
                    InterpretShared = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsInterpretShared"));
                }
            }
        }
        /// <summary>
        /// This flag indicates whether to share normal limits from the server.
        /// </summary>
        public bool IsNormalLimitsShared
        {
            get
            {
                return NormalLimitsShared==CYES;
            }
            set
            {
                if (value != IsNormalLimitsShared)
                {
                    NormalLimitsShared = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsNormalLimitsShared"));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets index of the ReportChartOption selected.
        /// </summary>
        public ReportChartOption ReportChartOptionSelected
        {
            get
            {
                // Matches the stored text against each enum name lowercased, so "severitychart"
                // maps to SeverityChart; text matching no name returns ReportChartOption.None.
                string[] names = Enum.GetNames(typeof(ReportChartOption));
                ReportChartOption[] values = (ReportChartOption[])Enum.GetValues(typeof(ReportChartOption));
                
                for (int x=0; x < names.Length; x++)
                {
                    if (names[x].ToLower() == reportOptionSelected)
                    {
                        return values[x];
                    }
                }
                return ReportChartOption.None;
            }
            set
            {
                if (value != ReportChartOptionSelected)
                {
                    // Stored lowercased, the form both the getter and the file use.
                    reportOptionSelected = value.ToString().ToLower();
                    OnPropertyChanged(new PropertyChangedEventArgs("ReportChartOptionSelected"));
                }
            }
        }

        public bool IsPhyProfilesShared
        {
            get
            {
                return isProfilesShared == CYES;
            }
            set
            {
                if (value != IsPhyProfilesShared)
                {
                    isProfilesShared = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsPhyProfilesShared"));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating what selection
        /// </summary>
        public string SelectLanguage
        {
            get { return selectedLanguage; }
            set
            {
                if (value != selectedLanguage)
                {
                    selectedLanguage = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectLanguage"));
                }
            }
        }
        /// <summary>
        /// This flag indicates whether to share technicians from the server.
        /// </summary>
        public bool IsTechniciansShared
        {
            get
            {
                return TechniciansShared == CYES;
            }
            set
            {
                if (value != IsTechniciansShared)
                {
                    TechniciansShared = (value ? CYES : CNO);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsTechniciansShared"));
                }
            }
        }

        /// <summary>
        /// Holds value indicatiing whther exports is shared.
        /// </summary>
        public bool IsExportsShared
        {
            get
            {
                return exportsShared == CYES;
            }
            set
            {
                // The comparison is with the token, so the first set from Initialize, made while
                // exportsShared is still null, counts as a change.
                if (exportsShared != (value ? CYES : CNO))
                {
                    exportsShared = (value ? CYES : CNO);

                    // Fills in the default relative exports path only if none is set; an existing
                    // path is kept.
                    if (string.IsNullOrEmpty(dsExports))
                        dsExports = cFileExports;

                    OnPropertyChanged(new PropertyChangedEventArgs("IsExportsShared"));
                }
            }
        }
        /// <summary>
        /// Gets or sets the share folder.
        /// </summary>
        public string PathShareFolder
        {
            get { return shareFolder; }
            set
            {
                if (value != shareFolder)
                {
                    // A blank path is accepted only while archive, reports, interpret, physician
                    // profile and technician sharing are all off, since those would otherwise
                    // resolve against no folder.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (IsArchiveShared || IsReportsShared || IsInterpretShared || IsPhyProfilesShared || IsTechniciansShared)
                        {
                            throw new Exception(Language.s_CannotClearSharePath);
                        }
                        shareFolder = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("PathDatastoreShare"));
                    }
                    else if (Path.IsPathRooted(value))
                    {
                        shareFolder = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("PathDatastoreShare"));
                    }
                    else
                    {
                        throw new Exception(Language.s_ShareFolderPathMustBeRooted);
                    }                    
                }
            }
        }
        /// <summary>
        /// Gets or sets the root local folder that app uses for local storage.
        /// </summary>
        public string PathPrivateFolder
        {
            get { return privateFolder; }
            set
            {
                if (value != privateFolder)
                {
                    // The private folder cannot be blanked because unshared paths are built from
                    // it; a non-rooted path is also refused.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        throw new Exception(Language.s_CannotClearPatch);
                    }
                    else if (Path.IsPathRooted(value))
                    {
                        privateFolder = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("PathPrivateFolder"));
                    }
                    else
                    {
                        throw new Exception(Language.s_PrivateFolderPathMustBeRooted);
                    }                    
                }
            }
        }
        /// <summary>
        /// Gets or sets the archive folder.
        /// </summary>
        public string PathArchive
        {
            get
            {
                // A rooted DsArchive is returned as is. Otherwise a shared archive joins the share
                // folder with DsArchive, while an unshared one ignores DsArchive and uses the
                // machine default: with private folder D:\Data on PC1 the result is
                // D:\Data\PC1.datastore\archive.
                if (Path.IsPathRooted(DsArchive))
                {
                    return DsArchive;
                }
                else
                {
                    if (IsArchiveShared)
                    {
                        return Path.Combine(shareFolder, DsArchive);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, cRelPathArchive);
                    }
                }
            }
            // Stores the text unchanged and raises no event; a rooted value takes effect
            // immediately in the getter.
            set
            {                
                DsArchive = value;
            }
        }
        /// <summary>
        /// Gets or sets the queue folder.
        /// </summary>
        public string PathQueue
        {
            get
            {
                // The queue has no share flag, so a relative queue value resolves to the private
                // folder plus the machine default queue path.
                if (Path.IsPathRooted(dsQueue))
                {
                    return dsQueue;
                }
                else
                {
                    return Path.Combine(privateFolder, cRelPathQueue);
                }
            }
            set
            {                
                dsQueue = value;
            }
        }
        /// <summary>
        /// Gets the reports folder.
        /// </summary>
        public string PathReports
        {
            get
            {
                // Same resolution as PathArchive, using the reports share flag and the machine
                // default reports path.
                if (Path.IsPathRooted(DsReports))
                {
                    return DsReports;
                }
                else
                {
                    if (IsReportsShared)
                    {
                        return Path.Combine(shareFolder, DsReports);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, cRelPathReports);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the interpretation lib folder.
        /// </summary>
        public string PathInterpretationLib
        {
            get
            {
                // Unlike archive and reports, a relative value here is itself joined to the chosen
                // folder, so the file name from the datastore section is used whether or not the
                // item is shared.
                if (Path.IsPathRooted(dsInterpretationLib))
                {
                    return dsInterpretationLib;
                }
                else
                {
                    if (IsInterpretShared)
                    {
                        return Path.Combine(shareFolder, dsInterpretationLib);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, dsInterpretationLib);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the current normal limits file path.
        /// </summary>
        public string PathNormalLimits
        {
            get
            {
                if (Path.IsPathRooted(dsNormalLimits))
                {
                    return dsNormalLimits;
                }
                else
                {
                    // Same rule as PathInterpretationLib, with the normal limits share flag; this
                    // is the path the NormalLimits getter loads from.
                    if (IsNormalLimitsShared)
                    {
                        return Path.Combine(shareFolder, dsNormalLimits);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, dsNormalLimits);
                    }
                }
            }
        }

        /// <summary>
        /// Resolved like the other file paths, using the physician profile share flag;
        /// LoadDefaultPhyProfileData reads profiles from here.
        /// </summary>
        public string PathPhysicianProfiles
        {
            get
            {
                if (Path.IsPathRooted(dsPhyProfiles))
                {
                    return dsPhyProfiles;
                }
                else
                {
                    if (IsPhyProfilesShared)
                    {
                        return Path.Combine(shareFolder, dsPhyProfiles);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, dsPhyProfiles);
                    }
                }
            }

            set
            {
                // Stored unchanged without an event; the next get resolves it.
                dsPhyProfiles = value;
            }
        }

        /// <summary>
        /// Gets the technicians folder.
        /// </summary>
        public string PathTechnicians
        {
            get
            {
                if (Path.IsPathRooted(dsTechnicians))
                {
                    return dsTechnicians;
                }
                else
                {
                    // Resolved with the technicians share flag in the same way as the
                    // interpretation library.
                    if (IsTechniciansShared)
                    {
                        return Path.Combine(shareFolder, dsTechnicians);
                    }
                    else
                    {
                        return Path.Combine(privateFolder, dsTechnicians);
                    }
                }
            }
        }

        /// <summary>
        /// Gets value indicating path to the exports folder.
        /// </summary>
        public string PathExports
        {
            get
            {
                if (Path.IsPathRooted(this.dsExports))
                {
                    return this.dsExports;
                }
                else
                {
                    // A shared relative value joins the share folder to dsExports, whereas an
                    // unshared one ignores dsExports and uses the private folder plus the machine
                    // default exports path.
                    if (this.IsExportsShared)
                    {
                        return Path.Combine(this.shareFolder, this.dsExports);
                    }
                    return Path.Combine(privateFolder, this.cFileExports);
                }
            }
        }
        #endregion

        #region Properties - DPNCheck Report Profile
        /// <summary>
        /// The last current DPN check.
        /// </summary>
        public DateTime LastDPNCheck
        {
            get
            {
                DateTime dt;
                // Parses with the app culture (MM/dd/yyyy). When the text is empty or unparsable,
                // the current time is written back through the setter, so reading this property
                // can change the stored value and raise PropertyChanged.
                if (DateTime.TryParse(this.lastDPNCheck, cultureInfo, DateTimeStyles.None, out dt)==false)
                {
                    dt = DateTime.Now;
                    this.LastDPNCheck = dt;
                }
                return dt;
            }
            set
            {
                // Formatted with a 24-hour clock, unlike CAPPTIMEFORMAT. Because the comparison is
                // on the formatted string, setting a time within the same second raises nothing.
                string _lastDPNCheck = value.ToString("MM/dd/yyyy HH:mm:ss");
                if (_lastDPNCheck != lastDPNCheck)
                {
                    lastDPNCheck = _lastDPNCheck;
                    OnPropertyChanged(new PropertyChangedEventArgs("LastDPNCheck"));
                }
            }
        }

        /// <summary>
        /// Last Ordinal.
        /// </summary>
        public UInt16 LastOrdinal
        {
            get 
            {
                UInt16 ls;
                // Unparsable or missing text, including values above 65535, yields 0, which is
                // then stored through the setter, so this get can also raise PropertyChanged.
                if (UInt16.TryParse(lastOrdinal, out ls) == false)
                {
                    ls = 0;
                    this.LastOrdinal = ls;
                }
                return ls;   
            }
            set
            {
                if (value.ToString() != lastOrdinal)
                {
                    lastOrdinal = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("LastOrdinal"));
                }
            } 
        }

        /// <summary>
        /// Transfers.
        /// </summary>
        public UInt16 Transfers
        {
            get 
            {
                UInt16 tr;
                // Initialize does not set transfers, so without a file the field is null. TryParse
                // then fails, and the first read stores "0" and raises PropertyChanged.
                if (UInt16.TryParse(transfers, out tr) == false)
                {
                    tr = 0;
                    this.Transfers = tr;
                }
                return tr;   
            }
            set
            {
                if (value.ToString() != transfers)
                {
                    transfers = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("Transfers"));
                }
            } 
        }
        /// <summary>
        /// Transfer errors.
        /// </summary>
        public UInt16 TransferErrors
        {
            get
            {
                UInt16 te;
                // Same fallback as Transfers: null, empty or out-of-range text reads as 0 and is
                // written back.
                if (UInt16.TryParse(transfererrors, out te) == false)
                {
                    te = 0;
                    this.TransferErrors = te;
                }
                return te;
            }
            set
            {
                if (value.ToString() != transfererrors)
                {
                    transfererrors = value.ToString();
                    OnPropertyChanged(new PropertyChangedEventArgs("TransferErrors"));
                }
            } 
        }
        /// <summary>
        /// The frequency period that has been used to filter the data in archive folder.
        /// </summary>
        public HistoryPeriod HistoryPeriod
        {
            get
            {
                // Indexes the map directly, so the stored text must be one of its keys. Initialize
                // sets "all", and the loader accepts only known spans.
                return HistoryPeriodRbs[historyPeriod];
            }
            set
            {
                // Reverse lookup of the enum value; an enum value with no entry in the map yields
                // a null key.
                string _historyPeriod = HistoryPeriodRbs.FirstOrDefault(d => d.Value == value).Key;

                if (historyPeriod != _historyPeriod)
                {
                    historyPeriod = _historyPeriod;
                    OnPropertyChanged(new PropertyChangedEventArgs("HistoryPeriod"));
                }
            }
        }
        /// <summary>
        /// The from date that has been used to filter the data in archive folder.
        /// </summary>
        public DateTime HistoryFromDate
        {
            get
            {
                // Empty text gives a date ten days before now. On a parse failure TryParse sets
                // initDate to DateTime.MinValue, so unparsable stored text reads as the minimum
                // date rather than the default.
                DateTime initDate = DateTime.Now.AddDays(-10);
                if (!string.IsNullOrWhiteSpace(historyFrom))
                {
                    DateTime.TryParse(historyFrom, cultureInfo, DateTimeStyles.None, out initDate);
                }
                return initDate;
            }
            set
            {
                // Drops the time of day, so two values on the same day compare equal and raise
                // nothing. The stored text is written with CAPPDATEFORMAT.
                DateTime dt = new DateTime(value.Year, value.Month, value.Day);
                if (HistoryFromDate.Date != dt.Date)
                {
                    historyFrom = dt.ToString(CAPPDATEFORMAT);
                    OnPropertyChanged(new PropertyChangedEventArgs("HistoryFromDate"));
                }
            }
        }
        /// <summary>
        /// The to date that has been used to filter the data in archive folder.
        /// </summary>
        public DateTime HistoryToDate
        {
            get
            {
                DateTime initDate = DateTime.Now;
                // Empty text or the literal "today" reads as the current date and time. Other text
                // is parsed with the app culture, and a failure yields DateTime.MinValue.
                if (!string.IsNullOrWhiteSpace(historyTo) && historyTo != "today")
                {
                    DateTime.TryParse(historyTo, cultureInfo, DateTimeStyles.None, out initDate);
                }
                return initDate;
            }
            set
            {
                DateTime dt = new DateTime(value.Year, value.Month, value.Day);
                // Stores only the date part, so the getter then returns midnight of that day.
                if (HistoryToDate.Date != dt.Date)
                {
                    historyTo = dt.ToString(CAPPDATEFORMAT);
                    OnPropertyChanged(new PropertyChangedEventArgs("HistoryToDate"));
                }
            }
        }
        #endregion

        #region Properties - Device Downloads
        /// <summary>
        /// The path to full file name to download from the recorder.
        /// </summary>
        public string PathDeviceDownloads
        {
            // Holds the stored text, which Initialize sets to a relative path; this property does
            // not resolve it against any folder.
            get { return dwnlDevice; }
            set
            {
                if (value != dwnlDevice)
                {
                    dwnlDevice = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PathDeviceDownloads"));
                }
            }
        }
        /// <summary>
        /// The full path to the new App install file name to downaload.
        /// </summary>
        public string PathAppDownloads
        {
            get { return dwnlApplication; }
            set
            {
                if (value != dwnlApplication)
                {
                    dwnlApplication = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PathAppDownloads"));
                }
            }
        }
        #endregion
        
        #region Properties PhyciansProfiles
        /// <summary>
        /// The Name of the clinician in the report.
        /// </summary>
        public string Clinician
        {
            get { return clinician; }
            set
            {
                if (value != clinician)
                {
                    clinician = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Clinician"));
                }
            }
        }
        /// <summary>
        /// The name of the Practice name to use in a report.
        /// </summary>
        public string Practice
        {
            get { return practice; }
            set
            {
                if (value != practice)
                {
                    practice = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Practice"));
                }
            }
        }
        /// <summary>
        /// The address1 of the Practice name to use in a report.
        /// </summary>
        public string Address1
        {
            get { return address1; }
            set
            {
                if (value != address1)
                {
                    address1 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(Language.s_AddressOne));
                }
            }
        }
        /// <summary>
        /// The address2 of the Practice name to use in a report.
        /// </summary>
        public string Address2
        {
            get { return address2; }
            set
            {
                if (value != address2)
                {
                    address2 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(Language.s_AddressTwo));
                }
            }
        }
        /// <summary>
        /// The address3 of the Practice name to use in a report.
        /// </summary>
        public string Address3
        {
            get { return address3; }
            set
            {
                if (value != address3)
                {
                    address3 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(Language.s_AddressThree));
                }
            }
        }
        /// <summary>
        /// The phy Id for the physician selected.
        /// </summary>
        public int PhyProfileId
        {
            // Holds -1, the value Initialize sets, until a profile id is loaded or assigned.
            get { return phyId; }
            set
            {
                if (value != phyId)
                {
                    phyId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PhyProfileId"));
                }
            }
        }
        /// <summary>
        /// Gets or sets value indicating NPI Number.
        /// </summary>
        public string NPINumber
        {
            get
            {
                return this.npi;
            }
            set
            {
                if (this.npi != value)
                {
                    this.npi = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("NPINumber"));
                }
            }
        }
        /// <summary>
        /// Gets or sets value indicating whether technician is being included.
        /// </summary>
        public bool IsTechnicianIncluded
        {
            get
            {
                return this.isTechnicianIncluded;
            }
            set
            {
                if (value != this.isTechnicianIncluded)
                {
                    this.isTechnicianIncluded = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsTechnicianIncluded"));
                }
            }
        }
        /// <summary>
        /// Gets or sets value indicating whether weight is being included.
        /// </summary>
        public bool IsWeightEnabled
        {
            get
            {
                return this.isWeightEnabled;
            }
            set
            {
                if (value != this.isWeightEnabled)
                {
                    this.isWeightEnabled = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsWeightEnabled"));
                }
            }
        }
        /// <summary>
        /// Gets or sets value indicating whether practice is being included.
        /// </summary>
        public bool IsPracticeEnabled
        {
            get
            {
                return this.isPracticeEnabled;
            }
            set
            {
                if (value != this.isPracticeEnabled)
                {
                    this.isPracticeEnabled = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsPracticeEnabled"));
                }
            }
        }
        #endregion

        #region Private helper functions
        /// <summary>
        /// Property changed event.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Public and virtual, so subclasses can override how notifications are raised; with no
            // subscribers nothing happens.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// Finds the child node by it's name.
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="childNodes"></param>
        /// <returns>returns the XmlNode child node.</returns>
        private XmlNode FindChildNode(string nodeName, XmlNodeList childNodes)
        {
            // Searches only the direct children given and returns the first whose name matches
            // exactly (case-sensitive), or null.
            XmlNode found = null;

            for (int x = 0; x < childNodes.Count; x++)
            {
                XmlNodeList children = childNodes[x].ChildNodes;
                if (childNodes[x].Name == nodeName)
                {
                    found = childNodes[x];
                    break;
                }
            }

            return found;
        }
        /// <summary>
        /// Loads the application settings from file.
        /// </summary>
        /// <param name="path"></param>
        private void GetSettings(string path)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external references in the document, such as DTDs and external
            // entities, are not fetched while loading.
            doc.XmlResolver = null;
            doc.Load(path);
            // GetElementsByTagName finds settings elements at any depth, so the root name is not
            // checked. Each one found is processed in document order, and a later one can
            // overwrite values loaded from an earlier one.
            XmlNodeList profiles = doc.GetElementsByTagName("settings");

            for (int x = 0; x < profiles.Count; x++)
            {
                if (profiles[x].Name == "settings")
                {
                    XmlNodeList settings = profiles[x].ChildNodes;

                    // Every section is optional, and a missing one leaves the Initialize defaults
                    // in place. Sections are found by exact, case-sensitive element name.
                    XmlNode nodeDevice = FindChildNode("device", settings);
                    if (nodeDevice != null)
                    {
                        GetDeviceProperties(nodeDevice);
                    }

                    XmlNode nodeDataStore = FindChildNode("datastore", settings);
                    if (nodeDataStore != null)
                    {
                        GetDataStoreProperties(nodeDataStore);
                    }

                    XmlNode nodeDownloads = FindChildNode("downloads", settings);
                    if (nodeDownloads != null)
                    {
                        GetDownloadsProperties(nodeDownloads);
                    }

                    XmlNode dpnReportProfile = FindChildNode("dpn_report_profile", settings);
                    if (dpnReportProfile != null)
                    {
                        GetReportProperties(dpnReportProfile);
                    }

                    XmlNode advancedSettings = FindChildNode("advanced", settings);
                    if (advancedSettings != null)
                    {
                        GetAdvancedProperties(advancedSettings);
                    }
                    XmlNode securitySettings = FindChildNode("security", settings);
                    if (securitySettings != null)
                    {
                        GetSecurityProperties(securitySettings);
                    }
                    XmlNode cloudSettings = FindChildNode("cloud", settings);
                    if (cloudSettings != null)
                    {
                        GetCloudProperties(cloudSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the key element whose name attribute matches the given name.
        /// </summary>
        /// <param name="nodeList"></param>
        /// <param name="attrName"></param>
        /// <returns>returns the matching element or null.</returns>
        private XmlElement GetDocKeyNameElement(XmlNodeList nodeList, string attrName)
        {
            for (int x = 0; x < nodeList.Count; x++)
            {
                XmlNode node = nodeList[x];
                // Matches a key element (name in any case) whose first attribute is name (in any
                // case) with a case-sensitive value. Attribute order matters, so <key share="yes"
                // name="archive"> is not found.
                if (node.NodeType == XmlNodeType.Element && node.Name.ToLower() == CKEY && node.Attributes.Count > 0
                    && node.Attributes[0].Name.ToLower() == CNAME && node.Attributes[0].Value == attrName)
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the trimmed text of the key whose name attribute matches the given name.
        /// </summary>
        /// <param name="nodeList"></param>
        /// <param name="attrName"></param>
        /// <returns>returns the value or an empty string.</returns>
        private string GetKeyNameValue(XmlNodeList nodeList, string attrName)
        {
            for (int x = 0; x < nodeList.Count; x++)
            {
                XmlNode node = nodeList[x];
                // Returns the first matching key's text, trimmed. A missing key and an empty one
                // both give an empty string, so callers cannot tell them apart.
                if (node.Name.ToLower() == CKEY && node.Attributes[0].Name.ToLower() == CNAME && node.Attributes[0].Value == attrName)
                {
                    return node.InnerText.Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the attributes of the key whose name attribute matches the given name.
        /// </summary>
        /// <param name="nodeList"></param>
        /// <param name="attrName"></param>
        /// <returns>returns the attributes or null.</returns>
        private XmlAttributeCollection GetKeyAttributes(XmlNodeList nodeList, string attrName)
        {
            for (int x = 0; x < nodeList.Count; x++)
            {
                XmlNode node = nodeList[x];
                // Returns the matching key's whole attribute collection, including the name
                // attribute itself, for GetKeyAttributeValue to search.
                if (node.Name.ToLower() == CKEY && node.Attributes[0].Name.ToLower() == CNAME && node.Attributes[0].Value == attrName)
                {
                    return node.Attributes;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the trimmed value of the named attribute.
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="attrName"></param>
        /// <returns>returns the value or an empty string.</returns>
        private string GetKeyAttributeValue(XmlAttributeCollection attributes, string attrName)
        {
            for (int x = 0; x < attributes.Count; x++)
            {
                // Case-sensitive attribute name match; the value is trimmed, and a missing
                // attribute gives an empty string.
                if (attributes[x].Name == attrName)
                {
                    return attributes[x].Value.Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Fallback short date pattern, used when the file has no date format or one starting with
        /// a lowercase d.
        /// </summary>
        private readonly string M_D_YYYY = "M/d/yyyy";
        /// <summary>
        /// Retrieves the device properties to the application memory.
        /// </summary>
        /// <param name="device"></param>
        private void GetDeviceProperties(XmlNode device)
        {
            XmlNodeList settings = device.ChildNodes;
            CultureInfo current = System.Globalization.CultureInfo.CurrentCulture;

            // An empty value, or one starting with lowercase "d", is replaced by M/d/yyyy through
            // the property, which raises PropertyChanged. For example, "dd/MM/yyyy" becomes
            // "M/d/yyyy" while "MM/dd/yyyy" is kept.
            dateformat = GetKeyNameValue(settings, "dateformat");
            if (string.IsNullOrEmpty(dateformat.Trim()))
            {
                this.DateFormat = M_D_YYYY;
            }
            else if (dateformat.Substring(0, 1) == "d")
            {
                this.DateFormat = M_D_YYYY;
            }
            try
            {

                // Applies the format as the short date pattern of the current culture. When that
                // culture object is read-only the assignment throws, and the catch clones it,
                // since a clone is writable, then installs the clone on the current thread. Either
                // way, loading changes culture-dependent date output for this thread.
                System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern = dateformat;
            }
            catch
            {
                System.Globalization.CultureInfo modCI = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                modCI.DateTimeFormat.ShortDatePattern = dateformat;
                System.Threading.Thread.CurrentThread.CurrentCulture = modCI;
            }
            // An empty time format falls back to the short time pattern of the culture captured at
            // the start of this method.
            timeformat = GetKeyNameValue(settings, "timeformat");
            if (string.IsNullOrEmpty(timeformat.Trim()))
            {
                TimeFormat = current.DateTimeFormat.ShortTimePattern;
            }
            measure = GetKeyNameValue(settings, "measure");
            // With no measure key, en-US defaults to US units and every other culture to metric.
            // The enum names stored here are matched case-insensitively by MeasurementUnits.
            if (measure.Trim() == string.Empty)
            {
                // measure not specified so us locale
                if (current.Name == "en-US")
                {
                    measure = MeasureUnits.US.ToString();
                }
                else
                {
                    measure = MeasureUnits.Metric.ToString();
                }
            }
            // Copied as found, empty when absent. An empty language makes LocaleId return 0, and
            // empty params make SensoryParams return None.
            language = GetKeyNameValue(settings, "language");
            swparams = GetKeyNameValue(settings, "params");
            uVperdiv = GetKeyNameValue(settings, "uVperdiv");
            uVsep = GetKeyNameValue(settings, "uVsep");
        }
        /// <summary>
        /// Retrieves the datastore properties to the application memory.
        /// </summary>
        /// <param name="datastore"></param>
        private void GetDataStoreProperties(XmlNode datastore)
        {
            XmlNodeList dsNodes = datastore.ChildNodes;

            // Empty values keep the Initialize defaults, an empty share folder and
            // DefaultPrivateFolder. These fields are written directly, so the rooted-path check in
            // the property setters does not apply to file values.
            string _shareFolder = GetKeyNameValue(dsNodes, "sharefolder");
            if (!string.IsNullOrEmpty(_shareFolder))
            {
                shareFolder = _shareFolder;
            }

            string _privateFolder = GetKeyNameValue(dsNodes, "privatefolder");
            if (!string.IsNullOrEmpty(_privateFolder))
            {
                privateFolder = _privateFolder;
            }

            // Each loader looks up its own key and leaves the Initialize defaults when that key is
            // absent.
            LoadArchiveFolderSettings(dsNodes);
            LoadReportFolderSettings(dsNodes);
            LoadQueueFolderSettings(dsNodes);
            LoadInterpretlibFolderSettings(dsNodes);
            LoadNormallimitsFolderSettings(dsNodes);
            LoadPhyprofilesFolderSettings(dsNodes);
            LoadTechniciansFolderSettings(dsNodes);

            
            // The lastdpncheckdate key carries the date as element text and the counters as
            // attributes. Missing attributes become empty strings, which the getters read as 0.
            lastDPNCheck = GetKeyNameValue(dsNodes, "lastdpncheckdate");
            XmlAttributeCollection chkAttributes = GetKeyAttributes(dsNodes, "lastdpncheckdate");
            if (chkAttributes != null)
            {
                lastOrdinal = GetKeyAttributeValue(chkAttributes, "ordinal");
                transfers = GetKeyAttributeValue(chkAttributes, "transfers");
                transfererrors = GetKeyAttributeValue(chkAttributes, "transfererrors");
            }

            chkAttributes = GetKeyAttributes(dsNodes, "historyperiod");
            if (chkAttributes != null)
            {
                string _historyPeriod = GetKeyAttributeValue(chkAttributes, "span");
                // Only a span listed in HistoryPeriodRbs keeps its from and to dates; any other
                // span resets the filter to all with no dates. A missing historyperiod key leaves
                // the defaults untouched.
                if (!string.IsNullOrEmpty(_historyPeriod) && HistoryPeriodRbs.ContainsKey(_historyPeriod))
                {
                    historyPeriod = _historyPeriod;
                    historyFrom = GetKeyAttributeValue(chkAttributes, "from");
                    historyTo = GetKeyAttributeValue(chkAttributes, "to");
                }
                else
                {
                    historyPeriod = HistoryPeriod.All.ToString().ToLower();
                    historyFrom = string.Empty;
                    historyTo = string.Empty;
                }
            }

            // Loaded after the other datastore keys. Exports has no path stripping, so its text is
            // used as stored.
            LoadExportsFolderSettings(dsNodes);
        }

        /// <summary>
        /// Loads value of the archives setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadArchiveFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "archive");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    // Only non-empty text replaces the default, but the share attribute is read
                    // even when the text is empty.
                    DsArchive = element.InnerText;
                }

                // we need to roll private folder back from archive and the code further down will
                // concatenate it back to the same absolute archive folder path if we leave this alone.
                bool noShareAttr = true;
                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() == "share")
                    {
                        // Stored lowercased so that the exact CYES comparison in IsArchiveShared
                        // accepts "Yes" or "YES".
                        ArchiveShared = attr.Value.ToLower();
                        noShareAttr = false;
                        break;
                    }
                }

                if (noShareAttr)
                {
                    // attribute not present want to remove private folder section from path if
                    // it is there because we get the leading part from the private folder setting.
                    if (Path.IsPathRooted(DsArchive) && (-1 != DsArchive.ToLower().Trim().IndexOf((DefaultPrivateFolder + "\\" + cRelPathArchive).ToLower())))
                    {
                        DsArchive = cRelPathArchive;
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the technicians setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadTechniciansFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "technicians");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    // Unlike archive, reports and queue, a rooted technicians path is kept as
                    // written, with no stripping.
                    dsTechnicians = element.InnerText;
                }

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() == "share")
                    {
                        TechniciansShared = attr.Value.ToLower();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the phyprofiles setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadPhyprofilesFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "phyprofiles");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    dsPhyProfiles = element.InnerText;
                }

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() == "share")
                    {
                        isProfilesShared = attr.Value.ToLower();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the normallimits setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadNormallimitsFolderSettings(XmlNodeList dsNodes)
        {
            // Loaded like technicians: the text replaces the default file name when non-empty, and
            // the lowercased share attribute sets the flag.
            XmlElement element = GetDocKeyNameElement(dsNodes, "normallimits");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    dsNormalLimits = element.InnerText;
                }

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() == "share")
                    {
                        NormalLimitsShared = attr.Value.ToLower();
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the interpretlib setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadInterpretlibFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "interpretlib");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    dsInterpretationLib = element.InnerText;
                }

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() == "share")
                    {
                        InterpretShared = attr.Value.ToLower();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the queue setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadQueueFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "queue");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    dsQueue = element.InnerText;
                }

                bool noShareAttr = true;
                // Only the presence of a share attribute matters here; its value is not stored
                // because the queue has no share flag.
                foreach (var attr in element.Attributes)
                {
                    if ((attr as XmlAttribute).Name.ToLower() == "share")
                    {
                        noShareAttr = false;
                        break;
                    }
                }

                if (noShareAttr)
                {
                    // attribute not present want to remove private folder section from path if
                    // it is there because we get the leading part from the private folder setting.
                    if (Path.IsPathRooted(dsQueue) && (-1 != dsQueue.ToLower().Trim().IndexOf((DefaultPrivateFolder + "\\" + cRelPathQueue).ToLower())))
                    {
                        dsQueue = cRelPathQueue;
                    }
                }
            }
        }
        /// <summary>
        /// Loads value of the reports setting.
        /// </summary>
        /// <param name="dsNodes"></param>
        private void LoadReportFolderSettings(XmlNodeList dsNodes)
        {
            XmlElement element = GetDocKeyNameElement(dsNodes, "reports");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    DsReports = element.InnerText;
                }

                bool noShareAttr = true;
                foreach (XmlAttribute attr in element.Attributes)
                {
                    // Attributes are handled in document order, so when several of severityscale,
                    // chartoption and reportoptionselected select an option, the last one wins.
                    // Chart option names are compared lowercased, and an unknown name leaves the
                    // current option unchanged.
                    if (attr.Name.ToLower() == "share")
                    {
                        ReportsShared = attr.Value.ToLower();
                        noShareAttr = false;
                    }
                    else if (attr.Name.ToLower() == "severityscale")
                    {
                        if (attr.Value.ToLower() == "yes")
                        {
                            // Only "yes" selects the severity chart; any other value leaves the
                            // option alone rather than clearing it.
                            ReportChartOptionSelected = ReportChartOption.SeverityChart;
                        }
                    }
                    else if (attr.Name.ToLower() == "chartoption")
                    {
                        string[] names = Enum.GetNames(typeof(ReportChartOption));
                        ReportChartOption[] values = (ReportChartOption[])Enum.GetValues(typeof(ReportChartOption));
                        string _value = attr.Value.ToLower();
                        for (int x=0; x < names.Length; x++)
                        {
                            if (names[x].ToLower() == _value)
                            {
                                // Goes through the property setter, so PropertyChanged is raised
                                // while the file is still loading.
                                ReportChartOptionSelected = values[x];
                                break;
                            }
                        }
                    }
                    else if (attr.Name.ToLower() == "reportoptionselected")
                    {
                        string[] names = Enum.GetNames(typeof(ReportChartOption));
                        ReportChartOption[] values = (ReportChartOption[])Enum.GetValues(typeof(ReportChartOption));
                        string _value = attr.Value.ToLower();
                        for (int x = 0; x < names.Length; x++)
                        {
                            if (names[x].ToLower() == _value)
                            {
                                ReportChartOptionSelected = values[x];
                                break;
                            }
                        }
                    }
                }

                // Runs once all attributes have been read, so it knows whether a share attribute
                // appeared anywhere on the element.
                ReduceDefaultReportsPath(noShareAttr);                
            }
        }
        /// <summary>
        /// Loads value of the exports setting.
        /// </summary>
        /// <param name="nodes"></param>
        private void LoadExportsFolderSettings(XmlNodeList nodes)
        {
            XmlElement element = GetDocKeyNameElement(nodes, "exports");
            if (element != null)
            {
                if (!string.IsNullOrEmpty(element.InnerText))
                {
                    dsExports = element.InnerText;
                }
                foreach (var attr in element.Attributes)
                {
                    if ((attr as XmlAttribute).Name.ToLower() == "share")
                    {
                        exportsShared = (attr as XmlAttribute).Value.ToLower();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Removes private folder section path if the share attribute is not present to ensure we get default values.
        /// </summary>
        private void ReduceDefaultReportsPath(bool noShareAttr)
        {
            if (noShareAttr)
            {
                // Case-insensitive substring test against DefaultPrivateFolder plus the machine
                // default reports path. A match is replaced by the relative default, which
                // PathReports rebuilds under the private folder.
                if (Path.IsPathRooted(DsReports) && (-1 != DsReports.ToLower().Trim().IndexOf((DefaultPrivateFolder + "\\" + cRelPathReports).ToLower())))
                {
                    DsReports = cRelPathReports;
                }
            }
        }

        /// <summary>
        /// Retrieves the datastore downloads to the application memory.
        /// </summary>
        /// <param name="downloads"></param>
        private void GetDownloadsProperties(XmlNode downloads)
        {
            XmlNodeList dwnl = downloads.ChildNodes;

            // Only non-empty values replace the relative defaults from Initialize.
            if (!string.IsNullOrEmpty(GetKeyNameValue(dwnl, "device")))
            {
                dwnlDevice = GetKeyNameValue(dwnl, "device");
            }
            if (!string.IsNullOrEmpty(GetKeyNameValue(dwnl, "communicator")))
            {
                dwnlApplication = GetKeyNameValue(dwnl, "communicator");
            }
        }
        /// <summary>
        /// Retrieves the report properties to the application memory.
        /// </summary>
        /// <param name="report"></param>
        private void GetReportProperties(XmlNode report)
        {
            XmlNodeList repSettings = report.ChildNodes;

            string phyProfId = GetKeyNameValue(repSettings, "phyprofileid");
            // Key names are looked up in lowercase, the form Save writes them in, because
            // GetKeyNameValue compares the name value case-sensitively.
            string isTechnician = GetKeyNameValue(repSettings, "IsTechnicianIncluded".ToLower());
            if (!string.IsNullOrEmpty(isTechnician))
            {
                // bool.TryParse writes straight into the field and sets it to false on failure, so
                // text such as "abc" turns off a flag whose default is true. The strings Save
                // writes, "True" and "False", parse back correctly.
                bool.TryParse(isTechnician, out this.isTechnicianIncluded);
            }
            string isWeight = GetKeyNameValue(repSettings, "IsWeightEnabled".ToLower());
            if (!string.IsNullOrEmpty(isWeight))
            {
                bool.TryParse(isWeight, out this.isWeightEnabled);
            }
            string isPractice = GetKeyNameValue(repSettings, "IsPracticeEnabled".ToLower());
            if (!string.IsNullOrEmpty(isPractice))
            {
                bool.TryParse(isPractice, out this.isPracticeEnabled);
            }

            if (!string.IsNullOrEmpty(phyProfId))
            {
                // Int32.Parse throws FormatException or OverflowException for text that is not a
                // 32-bit integer.
                phyId = Int32.Parse(phyProfId);
            }
        }

        /// <summary>
        /// Gets advanced properties.
        /// </summary>
        /// <param name="advanced"></param>
        private void GetAdvancedProperties(XmlNode advanced)
        {
            XmlNodeList repSettings = advanced.ChildNodes;
            this.isTemperatureCompensationOn = GetKeyNameValue(repSettings, "temperaturecompensation");
            // Anything other than "no" in some letter case, including a missing key, is normalised
            // to "yes".
            if (this.isTemperatureCompensationOn.ToLower() != "no")
            {
                this.isTemperatureCompensationOn = CYES;
            }
            this.exportDestination = GetKeyNameValue(repSettings, "exportdestination");
            // Only the exact enum name "ToEHR" is kept; everything else becomes "ToFile".
            if (this.exportDestination != ExportDestination.ToEHR.ToString())
            {
                this.exportDestination = ExportDestination.ToFile.ToString();
            }
            // These two key names are camel-cased and matched case-sensitively, so the file must
            // use exactly these spellings, as Save does.
            this.ipAddress = GetKeyNameValue(repSettings, "ipAddress");
            this.portNumber = GetKeyNameValue(repSettings, "portNumber");
            // The export format is set to HL7 whatever the file says; the file's exportformat key
            // is not read.
            this.exportFormat = ExportFormat.HL7.ToString();
            // Only "yes" in some letter case enables auto export; missing or other text is stored
            // as "no".
            this.autoExport = GetKeyNameValue(repSettings, "autoexport").ToLower() == "yes" ? CYES : CNO;
        }

        /// <summary>
        /// Gets security properties.
        /// </summary>
        /// <param name="security"></param>
        private void GetSecurityProperties(XmlNode security)
        {
            XmlNodeList repSettings = security.ChildNodes;
            // Stored as "yes" only when the key's text is "yes" in some letter case; a missing key
            // gives "no".
            this.isLockLocalUser = GetKeyNameValue(repSettings, "locklocaluser").ToLower() == CYES ? CYES : CNO;
        }

        /// <summary>
        /// Gets cloud properties.
        /// </summary>
        /// <param name="cloud"></param>
        private void GetCloudProperties(XmlNode cloud)
        {
            XmlNodeList repSettings = cloud.ChildNodes;
            this.isCloudUpload = GetKeyNameValue(repSettings, "iscloudupload").ToLower() == CYES ? CYES : CNO;
            // Copied as trimmed text, empty when absent; Save trims them again before writing.
            this.customerId = GetKeyNameValue(repSettings, "customerid");
            this.siteName = GetKeyNameValue(repSettings, "sitename");
            this.parentGroupName = GetKeyNameValue(repSettings, "parentgroupname");
            this.grandparentGroupName = GetKeyNameValue(repSettings, "grandparentgroupname");
        }

        /// <summary>
        /// Gets registry current user key details.
        /// </summary>
        /// <returns>Returns a <see cref="Dictionary<string, string>"/> value.</returns>
        public static Dictionary<string, string> GetRegistryKeysCurrentUser()
        {
            // Static. It reads the current-user settings key and the machine key from
            // GetRegistryKeyLocalMachine, creates or resets the user values when needed, and
            // returns the install type plus the first-start and locked flags as strings.
            RegistryKey currentUserKey = Registry.CurrentUser;
            RegistryKey softwareRenrerio = currentUserKey.OpenSubKey(@"Software\RenreRio,_Inc");
            RegistryKey localMachine = GetRegistryKeyLocalMachine();

            // The user values are rewritten when the user key is missing, or when the machine key
            // exists and its Number value differs from the user's. A changed machine Number
            // therefore resets the per-user first-start and locked flags.
            if (softwareRenrerio == null || (localMachine.OpenSubKey(@"Software\RenreRio,_Inc") != null && softwareRenrerio.GetValue(Settings.NUMBER).ToString() != localMachine.OpenSubKey(@"Software\RenreRio,_Inc").GetValue(Settings.NUMBER).ToString()))
            {
                currentUserKey.CreateSubKey("Software\\RenreRio,_Inc", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(Settings.FIRST_START_OF_APP, "True");
                currentUserKey.CreateSubKey("Software\\RenreRio,_Inc", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(Settings.SETTINGS_LOCKED, "False");
                // Copies the machine Number into the user key so that later calls find the two
                // equal and skip this reset.
                currentUserKey.CreateSubKey("Software\\RenreRio,_Inc", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(Settings.NUMBER, localMachine.OpenSubKey(@"Software\RenreRio,_Inc") == null ? Guid.Empty.ToString() : localMachine.OpenSubKey(@"Software\RenreRio,_Inc").GetValue(Settings.NUMBER));
                // Reopened after writing so the returned dictionary reads the values just stored;
                // this handle is read-only.
                softwareRenrerio = currentUserKey.OpenSubKey(@"Software\RenreRio,_Inc");
            }

            // A missing machine key reports the install type as LOCAL.
            return new Dictionary<string, string>()
            {
                { Settings.INSTALL, (localMachine.OpenSubKey(@"Software\RenreRio,_Inc") != null ? localMachine.OpenSubKey(@"Software\RenreRio,_Inc").GetValue(Settings.INSTALL).ToString() : Settings.LOCAL) },
                { Settings.FIRST_START_OF_APP, softwareRenrerio.GetValue(Settings.FIRST_START_OF_APP).ToString() },
                { Settings.SETTINGS_LOCKED, softwareRenrerio.GetValue(Settings.SETTINGS_LOCKED).ToString() }
            };
        }

        /// <summary>
        /// Gets registry local machine key.
        /// </summary>
        /// <returns>Returns a <see cref="RegistryKey"/> value.</returns>
        private static RegistryKey GetRegistryKeyLocalMachine()
        {
            // Choosing the 64-bit view on a 64-bit OS makes a 32-bit process read the same machine
            // hive a 64-bit process sees, instead of the WOW6432Node redirected view.
            if (Environment.Is64BitOperatingSystem)
            {
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }
        }

        /// <summary>
        /// Adds or updates current user key.
        /// </summary>
        /// <param name="key"><see cref="string"/> key to add.</param>
        /// <param name="value"><see cref="string"/> value to save.</param>
        public static void AddRegistryKeyCurrentUser(string key, string value)
        {
            // CreateSubKey opens the key or creates it, so this works even before
            // GetRegistryKeysCurrentUser has run; an existing value of the same name is
            // overwritten.
            Registry.CurrentUser.CreateSubKey(@"Software\RenreRio,_Inc", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue(key, value);
        }
        #endregion

        #region Saving Local XML File
        /// <summary>
        /// Saves the settings to the original location of the file.
        /// </summary>
        public virtual void Save()
        {
            // Writes back to the file the instance was loaded from.
            Save(this.path);
        }

        /// <summary>
        /// Saves the settings to the given file.
        /// </summary>
        /// <param name="path">The path to save the settings file to.</param>
        public virtual void Save(string path)
        {
            // The custom history dates are cleared before writing, so the file keeps only the
            // span. Afterwards, HistoryFromDate reads as ten days ago and HistoryToDate as now in
            // this instance too.
            this.historyFrom = string.Empty;
            this.historyTo = string.Empty;
            // The file is written as UTF-16 with an XML declaration, which
            // WriteStartDocument(true) marks standalone; XmlDocument.Load detects the encoding
            // when reading it back.
            var xmlSettings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = false,
                Encoding = Encoding.Unicode
            };
            // FileMode.Create truncates an existing file or creates a new one.
            var fs = new FileStream(path, FileMode.Create);
            XmlWriter writer = XmlWriter.Create(fs, xmlSettings);
            writer.WriteStartDocument(true);
            writer.WriteComment("This xml file is a representation of your DPNCheckReporter settings.");

            // Sections are written under profile/settings in the order GetSettings reads them,
            // although reading finds each section by name and does not depend on order.
            writer.WriteStartElement("profile");
            writer.WriteStartElement("settings");

            // add device settings
            WriteDeviceSettings(writer);
            
            // add datastore
            WriteDatastoreSettings(writer);
            
            // add downloads
            WriteDownloadSettings(writer);

            // add dpncheck report profiles
            WriteReportProfileSettings(writer);
            
            //advanced
            WriteAdvanceSettings(writer);

            //security
            WriteSecuritySettings(writer);

            //cloud
            WriteCloudSettings(writer);

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndDocument();
            // The XmlWriter is not closed, so this flush is what moves its buffered output into
            // the stream before the stream is closed.
            writer.Flush();
            fs.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Writes device settings.
        /// </summary>
        private void WriteDeviceSettings(XmlWriter writer)
        {
            writer.WriteStartElement("device");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "dateformat");
            writer.WriteValue(this.DateFormat);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "timeformat");
            writer.WriteValue(this.TimeFormat);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "measure");
            // Written via the enum name, so the file holds "Metric" or "US", which the getter
            // matches case-insensitively on reload.
            writer.WriteValue(this.MeasurementUnits.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "language");
            // The raw language code, the form LocaleId looks up.
            writer.WriteValue(this.language);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "params");
            writer.WriteValue(this.swparams);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "uVperdiv");
            writer.WriteValue(this.uVperdiv);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "uVsep");
            writer.WriteValue(this.uVsep);
            writer.WriteEndElement();

            writer.WriteEndElement();

        }
        /// <summary>
        /// Write datastore.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteDatastoreSettings(XmlWriter writer)
        {
            writer.WriteStartElement("datastore");

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "sharefolder");
            writer.WriteValue(shareFolder);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "privatefolder");
            writer.WriteValue(privateFolder);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "archive");
            // Every datastore folder key gets a share attribute, and its presence keeps the
            // loaders from stripping default absolute paths on reload.
            WriteAttribute(writer, "share", this.ArchiveShared);
            // The text is written as stored. For example, on a machine named PC1,
            // "PC1.datastore\archive" is written as "PC1.datastore\archive".
            writer.WriteValue(DsArchive);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "queue");
            WriteAttribute(writer, "share", "no");
            // When the queue text contains the machine name, its first MachineName.Length + 1
            // characters are dropped: on PC1 the default "PC1.datastore\queue" is written as
            // "datastore\queue". Other text is written unchanged.
            writer.WriteValue(dsQueue.IndexOf(System.Environment.MachineName) >= 0 ? dsQueue.Substring(System.Environment.MachineName.Length + 1) : dsQueue);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "reports");
            WriteAttribute(writer, "share", this.ReportsShared);
            // Written as the lowercased enum name, which the reports loader maps back by name.
            WriteAttribute(writer, "reportoptionselected", reportOptionSelected);
            writer.WriteValue(DsReports);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "interpretlib");
            WriteAttribute(writer, "share", this.InterpretShared);
            writer.WriteValue(dsInterpretationLib);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "normallimits");
            WriteAttribute(writer, "share", this.NormalLimitsShared);
            writer.WriteValue(dsNormalLimits);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "phyprofiles");
            WriteAttribute(writer, "share", this.isProfilesShared);
            writer.WriteValue(dsPhyProfiles);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "technicians");
            WriteAttribute(writer, "share", this.TechniciansShared);
            writer.WriteValue(dsTechnicians);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "lastdpncheckdate");
            // The counters are written as attributes in their stored text form, and the date as
            // element text, matching what GetDataStoreProperties reads.
            WriteAttribute(writer, "ordinal", this.lastOrdinal);
            WriteAttribute(writer, "transfers", this.transfers);
            WriteAttribute(writer, "transfererrors", this.transfererrors);
            writer.WriteValue(lastDPNCheck);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "historyperiod");
            // from and to are empty here because Save cleared them first.
            WriteAttribute(writer, "span", historyPeriod);
            WriteAttribute(writer, "from", historyFrom);
            WriteAttribute(writer, "to", historyTo);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "exports");
            WriteAttribute(writer, "share", this.exportsShared);
            writer.WriteValue(dsExports);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        /// <summary>
        /// Write Download setting.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteDownloadSettings(XmlWriter writer)
        {
            writer.WriteStartElement("downloads");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "device");
            writer.WriteValue(dwnlDevice);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "communicator");
            writer.WriteValue(dwnlApplication);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Write DPNReporter Profile settings.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteReportProfileSettings(XmlWriter writer)
        {
            writer.WriteStartElement("dpn_report_profile");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "clinician");
            writer.WriteValue(clinician);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "practice");
            writer.WriteValue(practice);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "address1");
            writer.WriteValue(address1);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "address2");
            writer.WriteValue(address2);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "address3");
            writer.WriteValue(address3);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "phyprofileid");
            // Written as decimal text that GetReportProperties parses back with Int32.Parse.
            writer.WriteValue(phyId.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "IsTechnicianIncluded".ToLower());
            // bool.ToString gives "True" or "False", which bool.TryParse accepts on reload.
            writer.WriteValue(IsTechnicianIncluded.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "IsWeightEnabled".ToLower());
            writer.WriteValue(IsWeightEnabled.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "IsPracticeEnabled".ToLower());
            writer.WriteValue(IsPracticeEnabled.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes advance settings.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteAdvanceSettings(XmlWriter writer)
        {
            writer.WriteStartElement("advanced");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "temperaturecompensation");
            // Written as the stored token, so a loaded "No" is written back as "No".
            writer.WriteValue(this.isTemperatureCompensationOn);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "exportdestination");
            writer.WriteValue(this.exportDestination);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "ipAddress");
            writer.WriteValue((this.ipAddress == null) ? null : this.ipAddress.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "portNumber");
            writer.WriteValue((this.portNumber == null) ? null : this.portNumber.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "exportformat");
            // Written from the field, which the loader resets to HL7.
            writer.WriteValue(this.exportFormat);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "autoexport");
            writer.WriteValue(this.autoExport);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes security settings.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteSecuritySettings(XmlWriter writer)
        {
            writer.WriteStartElement("security");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "locklocaluser");
            // The stored "yes"/"no" token.
            writer.WriteValue(this.isLockLocalUser);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes cloud settings.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteCloudSettings(XmlWriter writer)
        {
            writer.WriteStartElement("cloud");
            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "iscloudupload");
            writer.WriteValue(this.isCloudUpload);
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "customerid");
            writer.WriteValue((this.customerId == null) ? null : this.customerId.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "sitename");
            writer.WriteValue((this.siteName == null) ? null : this.siteName.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "parentgroupname");
            writer.WriteValue((this.parentGroupName == null) ? null : this.parentGroupName.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("key");
            WriteAttribute(writer, "name", "grandparentgroupname");
            writer.WriteValue((this.grandparentGroupName == null) ? null : this.grandparentGroupName.Trim());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an attribute to the xml profiles file.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="attName"></param>
        /// <param name="value"></param>
        private void WriteAttribute(XmlWriter writer, string attName, string value)
        {
            // Writes one attribute on the element currently open, so it must be called after
            // WriteStartElement and before any element content is written.
            writer.WriteStartAttribute(attName);
            writer.WriteValue(value);
            writer.WriteEndAttribute();
        }
        #endregion

        #region Initializations
        /// <summary>
        /// Initializes local variables.
        /// </summary>
        private void Initialize()
        {
            //Page 1
            dateformat = string.Empty;
            // Empty strings rather than null, so the ToLower and Split calls in the device getters
            // work before any file is loaded.
            timeformat = string.Empty;
            measure = string.Empty;
            language = string.Empty;
            swparams = string.Empty;
            uVperdiv = string.Empty;
            uVsep = string.Empty;
            //Page 2
            shareFolder = string.Empty;
            // Copies the static default at construction time.
            privateFolder = DefaultPrivateFolder;
            ArchiveShared = CNO;
            // Machine-relative defaults, so PathArchive, PathQueue and PathReports resolve under
            // the private folder until a file or setter changes them.
            DsArchive = cRelPathArchive;
            dsQueue = cRelPathQueue;
            ReportsShared = CNO;
            
            // The default chart option, stored lowercased like every other value of this field.
            reportOptionSelected = ReportChartOption.InterpretationGuide.ToString().ToLower();
            DsReports = cRelPathReports;

            InterpretShared = CNO;
            dsInterpretationLib = CFILENAMEINTERPRETATIONLIB;

            NormalLimitsShared = CNO;
            dsNormalLimits = CFILENAMENORMALLIMITS;

            isProfilesShared = CNO;
            dsPhyProfiles = CFILEPHYPROFILES;

            TechniciansShared = CNO;
            dsTechnicians = CFILETECHNICIANS;

            lastDPNCheck = string.Empty;
            lastOrdinal = string.Empty;
            // The all span, which HistoryPeriodRbs maps to HistoryPeriod.All, with no custom
            // dates.
            historyPeriod = HistoryPeriod.All.ToString().ToLower();
            historyFrom = string.Empty;
            historyTo = string.Empty;

            // Set through the property. Because exportsShared is still null, the setter stores
            // "no" and fills dsExports; the next line then sets the same default explicitly.
            IsExportsShared = false;
            dsExports = cFileExports;

            //Device Downloads
            dwnlDevice = CRELPATHDEVDOWNLOADS;
            dwnlApplication = CRELPATHCOMMDOWNLOADS;

            //Report Profiles
            clinician = string.Empty;
            practice = string.Empty;
            address1 = string.Empty;
            address2 = string.Empty;
            address3 = string.Empty;
            isTechnicianIncluded = false;
            // Weight and practice default to included and technician to excluded; a report profile
            // section in the file can override each.
            isWeightEnabled = true;
            isPracticeEnabled = true;
            phyId = -1;

            // Temperature compensation defaults to on, matching the loader, which treats a missing
            // key as "yes".
            this.isTemperatureCompensationOn = CYES;
            this.exportDestination = ExportDestination.ToFile.ToString();
            // These go through the property setters, which see null fields and so store the values
            // and raise PropertyChanged, though nothing can have subscribed yet during
            // construction.
            this.IpAddress = string.Empty;
            this.PortNumber = string.Empty;
            this.exportFormat = ExportFormat.HL7.ToString();
            this.IsAutoExportEnabled = false;
            // The registry is read on every construction, and the remote install flag comes only
            // from here.
            this.isSecureRemoteInstall = GetRegistryKeysCurrentUser()[Settings.INSTALL] == Settings.REMOTE ? CYES : CNO;
            this.IsLockLocalUser = false;
            this.IsCloudUpload = false;
            this.CustomerId = string.Empty;
            this.SiteName = string.Empty;
            this.ParentGroupName = string.Empty;
            this.GrandparentGroupName = string.Empty;
            // A fresh DateTimeFormatInfo with the app patterns is attached to an en-US culture.
            // This gives a parser for stored dates that does not depend on the machine culture.
            appDTFormat = new DateTimeFormatInfo();
            appDTFormat.ShortDatePattern = CAPPDATEFORMAT;
            appDTFormat.LongDatePattern = CAPPDATEFORMAT + " " + CAPPTIMEFORMAT;
            cultureInfo = new CultureInfo("en-US", true);
            cultureInfo.DateTimeFormat = appDTFormat;
        }
        #endregion

        /// <summary>
        /// Copies the member variables to the target.
        /// </summary>
        /// <param name="target"></param>
        public void Copy(Settings target)
        {
            // Typed values go through the target's setters, which convert them and raise the
            // target's PropertyChanged. Most folder and share-flag fields are copied directly,
            // skipping the share-folder and rooted-path checks.
            target.DateFormat = DateFormat;
            target.TimeFormat = TimeFormat;
            // A source value of MeasureUnits.Null leaves the target's units unchanged.
            target.MeasurementUnits = MeasurementUnits;
            // The target setter looks the id up in LanguageRbs. A source whose language is not in
            // the table yields 0, which throws there unless the target also reads 0.
            target.LocaleId = LocaleId;
            // Passes through the getter and setter, so the target's params text is rebuilt in
            // canonical order rather than copied verbatim.
            target.SensoryParams = SensoryParams;
            target.VoltsPerDiv = VoltsPerDiv;
            target.TraceSeparation = TraceSeparation;

            // The share folder is copied directly and before the share flags, so the flags arrive
            // with their folder already in place.
            target.shareFolder = shareFolder;
            target.privateFolder = privateFolder;
            target.ArchiveShared = ArchiveShared;
            target.ReportsShared = ReportsShared;
            target.reportOptionSelected = reportOptionSelected;
            target.InterpretShared = InterpretShared;
            target.IsPhyProfilesShared = IsPhyProfilesShared;
            target.TechniciansShared = TechniciansShared;
            target.DsArchive = DsArchive;
            target.dsQueue = dsQueue;
            target.dsUploads = dsUploads;
            target.DsReports = DsReports;
            target.dsInterpretationLib = dsInterpretationLib;
            target.IsExportsShared = IsExportsShared;
            target.dsExports = dsExports;
            target.dsNormalLimits = dsNormalLimits;
            target.NormalLimitsShared = NormalLimitsShared;
            target.dsPhyProfiles = dsPhyProfiles;
            target.dsTechnicians = dsTechnicians;
            // Dates pass through the target setters and keep only their day; where the source has
            // no stored dates, its getters supply the fallback dates.
            target.HistoryPeriod = this.HistoryPeriod;
            target.HistoryFromDate = HistoryFromDate;
            target.HistoryToDate = HistoryToDate;
            target.PathDeviceDownloads = PathDeviceDownloads;
            target.PathAppDownloads = PathAppDownloads;
            target.Clinician = Clinician;
            target.Practice = Practice;
            target.Address1 = Address1;
            target.Address2 = Address2;
            target.Address3 = Address3;
            target.IsTechnicianIncluded = IsTechnicianIncluded;
            target.IsWeightEnabled = IsWeightEnabled;
            target.IsPracticeEnabled = IsPracticeEnabled;

            // The target now saves to the same file as the source.
            target.path = path;

            target.SelectLanguage = SelectLanguage;
            // If the flag changes, the target's setter creates or updates the target's
            // NormalLimits object.
            target.IsTemperatureCompensationEnabled = IsTemperatureCompensationEnabled;

            target.ExportDestination = this.ExportDestination;
            target.IpAddress = IpAddress;
            target.PortNumber = PortNumber;
            target.ExportFormat = this.ExportFormat;
            target.IsAutoExportEnabled = IsAutoExportEnabled;

            // Copied even though its value comes from the registry rather than the file.
            target.IsSecureRemoteInstall = IsSecureRemoteInstall;

            target.IsLockLocalUser = IsLockLocalUser;

            target.IsCloudUpload = IsCloudUpload;
            target.CustomerId = CustomerId;
            target.SiteName = SiteName;
            target.ParentGroupName = ParentGroupName;
            target.GrandparentGroupName = GrandparentGroupName;
        }
    }
}
