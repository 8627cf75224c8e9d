using System;
using System.IO;
using System.Xml;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// The login lock's store: a hidden XML file GARVOTIASecure.config under
    /// LocalApplicationData\Renrerio,_Inc\DPNCheckReporter holding
    /// &lt;setting name="TryToLoginCount"&gt;&lt;value&gt;N&lt;/value&gt;&lt;/setting&gt; and
    /// IsUserSecurityOn in the same form; the unlock tool resets the counter in that file.
    /// </summary>
    public class SecuritySettings
    {
        private const string CFILENAME = "GARVOTIASecure.config";
        private const string TRY_TO_LOGIN_COUNT = "TryToLoginCount";
        private const string IS_USER_SECURITY_ON = "IsUserSecurityOn";
        private static SecuritySettings instance;

        public static SecuritySettings GetInstance()
        {
            return instance ?? (instance = new SecuritySettings());
        }

        /// <summary>
        /// Reads the file at once; a missing or unreadable file leaves the count 0 and security off.
        /// </summary>
        public SecuritySettings()
        {
            CurrentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renrerio,_Inc", "DPNCheckReporter", CFILENAME);
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(CurrentPath);
                TryToLoginCount = uint.TryParse(Read(document, TRY_TO_LOGIN_COUNT), out uint count) ? count : 0;
                IsUserSecurityOn = bool.TryParse(Read(document, IS_USER_SECURITY_ON), out bool isOn) && isOn;
            }
            catch (Exception) { }
        }

        public uint TryToLoginCount { get; set; }

        public bool IsUserSecurityOn { get; set; }

        public string CurrentPath { get; }

        private static string Read(XmlDocument document, string name) =>
            document.SelectSingleNode("//setting[@name='" + name + "']/value")?.InnerText;

        /// <summary>
        /// Makes the folder when it is missing. The hidden flag is cleared before writing (a hidden file cannot be
        /// overwritten on .NET Framework) and set again afterwards.
        /// </summary>
        public void Save()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement settings = document.CreateElement("settings");
            document.AppendChild(settings);
            foreach (var (name, value) in new[] { (TRY_TO_LOGIN_COUNT, TryToLoginCount.ToString()), (IS_USER_SECURITY_ON, IsUserSecurityOn.ToString()) })
            {
                XmlElement setting = document.CreateElement("setting");
                setting.SetAttribute("name", name);
                setting.AppendChild(document.CreateElement("value")).InnerText = value;
                settings.AppendChild(setting);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(CurrentPath));
            if (File.Exists(CurrentPath))
                File.SetAttributes(CurrentPath, File.GetAttributes(CurrentPath) & ~FileAttributes.Hidden);
            document.Save(CurrentPath);
            File.SetAttributes(CurrentPath, File.GetAttributes(CurrentPath) | FileAttributes.Hidden);
        }
    }
}
