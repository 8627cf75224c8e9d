/*
 * Installer custom actions that the .NET install framework finds through RunInstaller and runs as
 * its Install, Commit, Rollback and Uninstall steps. Install puts the shipped config in place,
 * resets the USB enumeration registry permissions, copies the runtime DLL and runs the driver
 * installer for the detected bitness, prepares the shared data folders and renamed XML files, then
 * records install values under HKLM. Uninstall removes the driver, restores enumeration and
 * deletes those values; Rollback restores enumeration and deletes the install folder. Each public
 * step writes any exception to both log files and rethrows it, so the framework still sees the
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Xml;
using Microsoft.Win32;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using Renrerio.AppLib.SLReporter;

namespace Renrerio.ClassLibrary.InstallerCustomAction {
    [RunInstaller(true)]
    public class CustomActions : Installer {
        /// <summary>
        /// Name of the vendor/product child key under HKLM\SYSTEM\CurrentControlSet\Enum\USB whose
        /// permissions and subkeys the two enumeration methods change.
        /// </summary>
        private const string SILABS_PARENT_KEY = @"Vid_10c4&Pid_ea60";

        private const string PLEASE_RESTART_YOUR_COMPUTER_TO_FINISH_INSTALLING_THIS_SOFTWARE =
            "Please restart your computer to finish installing this software.";

        private const string SETUP_MESSAGE_BOX_CAPTION = "Setup";
        private const string DPNCHECK_PRIVATE_FOLDER_PATH = @"C:\DPNCheck";
        private const string PROGRAM_DATA_FOLDER_PATH = @"C:\ProgramData\RenreRio";
        private const string UNABLE_TO_FIND_SI_LABS_DRIVERS_TO_INSTALL = "Unable to find SI Labs drivers to install.";
        private const string SOFTWARE_RENRERIO_INC = @"Software\RenreRio,_Inc";

        private const string LOG_FILE_PATH =        @"C:\DPNCheck\DPNCheckLogfile.txt";
        private const string SAFE_LOG_FILE_PATH =   @"C:\DPNCheck\DPNCheckSafeLogfile.txt";

        private const string LOCAL_KEY = "Local";
        private const string XML_FILE_SETTINGS = "SLReporterStng.xml";
        private const string XML_FILE_SETTINGS_OLD = "SLCommunicatorStng.xml";
        private const string XML_FILE_NOTES = "DPNCheckReporterNotes.xml";
        private const string XML_FILE_NOTES_OLD = "DPNCheckCommunicatorNotes.xml";
        /// <summary>
        /// XPath to the settings key element whose name attribute is interpretlib;
        /// UpdateFileSettings rewrites its text when it still names the old notes file.
        /// </summary>
        private const string XML_FILE_PATH_NOTE = "//profile/settings/datastore/key[@name='interpretlib']";

        private IContainer components;

        /// <summary>
        /// Both loggers get the same messages, and GetInstance keeps one instance per path, so the
        /// two constants give two separate files.
        /// </summary>
        static readonly Logger UnsafeLogger =  Logger.GetInstance(path: LOG_FILE_PATH);
        static readonly Logger SafeLogger = Logger.GetInstance(path : SAFE_LOG_FILE_PATH);


        public CustomActions() {
            InitializeComponent();
        }

        /// <summary>
        /// base.Rollback runs first and outside the try, so its own failures are not logged here.
        /// The folder to delete is the running assembly's directory unless a name parameter is
        /// supplied, in which case that value wins; a folder that does not exist is left alone,
        /// otherwise it is removed with everything in it.
        /// </summary>
        public override void Rollback(IDictionary savedState) {
            base.Rollback(savedState);

            try {
                TurnOnSerialEnumeration();

                string strPath = Path.GetDirectoryName(Context.Parameters["assemblyPath"]);

                if (Context.Parameters.ContainsKey("name"))
                    strPath = Context.Parameters["name"];

                if (FileHelper.CheckDirectoryExists(strPath))
                    Directory.Delete(strPath, true);

            } catch (Exception exp) {
                UnsafeLogger.Info(exp.Message);
                SafeLogger.Info(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// The restart warning is shown only when the saved state holds PROMPTRESTART set to true;
        /// a value there that is not a bool makes the cast throw, which is logged and rethrown.
        /// </summary>
        public override void Commit(IDictionary savedState) {
            base.Commit(savedState);

            try {
                if (savedState.Contains("PROMPTRESTART")) {
                    if ((bool) savedState["PROMPTRESTART"] == true) {
                        PopupInformation promptRestart = new PopupInformation(
                            PLEASE_RESTART_YOUR_COMPUTER_TO_FINISH_INSTALLING_THIS_SOFTWARE, SETUP_MESSAGE_BOX_CAPTION,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        promptRestart.ShowDialog();
                    }
                }

            } catch (Exception exp) {
                UnsafeLogger.Info(exp.Message);
                SafeLogger.Info(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Bitness comes only from OsHelperTools here, while Install also honours the Is64
        /// parameter. UninstallSILabsDriver does nothing unless both the installer and the inf file
        /// are found in this folder.
        /// </summary>
        public override void Uninstall(IDictionary savedState) {
            base.Uninstall(savedState);
            try {
                string strPath = Path.GetDirectoryName(Context.Parameters["assemblyPath"]);
                bool is64Bit = OsHelperTools.IsWin64BitOs();
                // The callees append file names directly, so the folder needs a trailing
                // backslash: C:\App becomes C:\App\, which leads to C:\App\Drivers\slabvcp.inf.
                if (!strPath.EndsWith(@"\"))
                    strPath = strPath + @"\";

                UninstallSILabsDriver(strPath, is64Bit);

                TurnOnSerialEnumeration();

                DeleteRegistryKeys();

            } catch (Exception exp) {
                UnsafeLogger.Info(exp.Message);
                SafeLogger.Info(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Any existing exe config is deleted first because File.Move throws when the destination
        /// exists. If App.config is absent, the old config is still deleted and nothing takes its
        /// place. NAME reads the same entry as name elsewhere, since the parameter dictionary is a
        /// case-insensitive StringDictionary.
        /// </summary>
        private void OverrideConfigFile() {
            string strTargetDir = Context.Parameters["NAME"];
            string configFilePath = Path.Combine(strTargetDir, "App.config");
            string strDestFile = Path.Combine(strTargetDir, "DPNCheckReporter.exe.config");

            if (File.Exists(strDestFile))
                File.Delete(strDestFile);

            if (File.Exists(configFilePath))
                File.Move(configFilePath, strDestFile);
        }

        /// <summary>
        /// Steps run in a fixed order, and the first exception stops the rest; only the app-setting
        /// write has its own catch. The config is replaced first so that the later
        /// OpenExeConfiguration call edits the file just moved into place.
        /// </summary>
        public override void Install(IDictionary stateSaver) {
            base.Install(stateSaver);

            try {
                OverrideConfigFile();

                // Calling TurnOn before TurnOff clears any earlier lock and the device entries
                // under the vendor/product key, so TurnOff then applies its lock to an emptied
                // key.
                TurnOnSerialEnumeration();

                TurnOffSerialEnumeration();

                // Pars Silabs driver values
                bool is64Bit = Context.Parameters["Is64"].Length != 0;
                if (is64Bit == false) {
                    if (OsHelperTools.IsWin64BitOs())
                        is64Bit = true;
                }

                // GetFullPath normalises the target folder; once the backslash is added, file
                // names can be appended directly, e.g. C:\App\ plus CP210xRuntime.dll.
                string strPath = Path.GetFullPath(Context.Parameters["name"]);

                if (!strPath.EndsWith(@"\"))
                    strPath = strPath + @"\";

                string strUserAppFolder = Path.GetFullPath(Context.Parameters["AppFldr"]);

                if (!strUserAppFolder.EndsWith(@"\"))
                    strUserAppFolder = strUserAppFolder + @"\";

                MoveRuntimeDllToMainFolder(is64Bit, strUserAppFolder, strPath);

                // Create working directories
                FileHelper.CreateDirectoryIfNotExists(@"C:\DPNCheck\" + Environment.MachineName + ".datastore\\reports");

                // ConfigurePrivateFolderPermissions reads the folder's ACL, which throws if the
                // folder does not exist; the reports path created just above sits under
                // DPNCHECK_PRIVATE_FOLDER_PATH.
                ConfigurePrivateFolderPermissions(DPNCHECK_PRIVATE_FOLDER_PATH);

                // create public directory, and set permissions
                FileHelper.CreateDirectoryIfNotExists(PROGRAM_DATA_FOLDER_PATH);
                ConfigurePrivateFolderPermissions(PROGRAM_DATA_FOLDER_PATH);

                // Renaming has to come before UpdateFileSettings, which looks for the settings
                // file only under its new name; a file still carrying the old name would be
                // skipped.
                UpdateFilesName();

                UpdateFileSettings();

                // Silabs driver install
                InstallSILabsDriver(strPath, new Process(), is64Bit);

                // A failure here is logged but swallowed, so the install still succeeds without
                // the AuthorizeRecommendedNormalLimits setting.
                try {
                    // Passing the exe path opens the .config file beside it, which is the file
                    // OverrideConfigFile produced.
                    Configuration slReporterConfig = ConfigurationManager.OpenExeConfiguration($"{strPath}DPNCheckReporter.exe");
                    slReporterConfig.AppSettings.Settings.Add(key: "AuthorizeRecommendedNormalLimits", value: $"{NormalLimitsOption.UseMonographs}");
                    slReporterConfig.Save();
                    UnsafeLogger.Info($"Normal Limits set to UseMonographs in DPNCheckReporter.exe.config");
                    SafeLogger.Info($"Normal Limits set to UseMonographs in DPNCheckReporter.exe.config");
                } catch {
                    UnsafeLogger.Info($"Normal Limits not set in DPNCheckReporter.exe.config");
                    SafeLogger.Info($"Normal Limits not set in DPNCheckReporter.exe.config");
                }

                // Runs last, so the HKLM values are written only when every earlier step has
                // succeeded.
                AddLocalMachineSettings(LOCAL_KEY);
            } catch (Exception exp) {
                UnsafeLogger.Info(exp.Message);
                SafeLogger.Info(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Grants the built-in Users group read, write, execute and delete rights on the folder,
        /// inherited by every subfolder and file, but not the right to change permissions or take
        /// ownership. SetAccessRule replaces any existing allow rule for that group instead of
        /// adding another, so repeated installs leave one rule.
        /// </summary>
        private static void ConfigurePrivateFolderPermissions(string dirPath) {
            DirectorySecurity dirSecurity = Directory.GetAccessControl(dirPath);
            FileSystemAccessRule accessRule = new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),

                // Permissions
                FileSystemRights.ReadData
                | FileSystemRights.WriteData
                | FileSystemRights.AppendData
                | FileSystemRights.ReadExtendedAttributes
                | FileSystemRights.WriteExtendedAttributes
                | FileSystemRights.ExecuteFile
                | FileSystemRights.DeleteSubdirectoriesAndFiles
                | FileSystemRights.ReadAttributes
                | FileSystemRights.WriteAttributes
                | FileSystemRights.Delete
                | FileSystemRights.ReadPermissions,

                // Inheritance
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);

            dirSecurity.SetAccessRule(accessRule);
            Directory.SetAccessControl(dirPath, dirSecurity);
        }

        /// <summary>
        /// Copies, rather than moves, CP210xRuntime.dll from the x86 or x64 subfolder of the
        /// application folder into the install folder, overwriting any copy there. The two branches
        /// are exclusive, and a missing source file is skipped without error.
        /// </summary>
        private static void MoveRuntimeDllToMainFolder(bool is64Bit, string strUserAppFolder, string strPath) {
            if (is64Bit == false) {
                if (FileHelper.CheckFileExists(strUserAppFolder + @"x86\CP210xRuntime.dll"))
                    File.Copy(strUserAppFolder + @"x86\CP210xRuntime.dll", strPath + "CP210xRuntime.dll", true);
            }

            if (is64Bit) {
                if (FileHelper.CheckFileExists(strUserAppFolder + @"x64\CP210xRuntime.dll"))
                    File.Copy(strUserAppFolder + @"x64\CP210xRuntime.dll", strPath + "CP210xRuntime.dll", true);
            }
        }

        /// <summary>
        /// Starts the installer matching the bitness from the Drivers subfolder with no arguments
        /// and waits for it to exit. A missing installer throws, which Install logs and rethrows.
        /// </summary>
        private static void InstallSILabsDriver(string strPath, Process procDriverInstall, bool is64Bit) {
            string strInstallPath = strPath;

            if (is64Bit)
                strInstallPath = strInstallPath + @"Drivers\CP210xVCPInstaller_x64.exe";
            else
                strInstallPath = strInstallPath + @"Drivers\CP210xVCPInstaller_x86.exe";

            if (FileHelper.CheckFileExists(strInstallPath)) {
                string strArgument = string.Empty;
                procDriverInstall.StartInfo = new ProcessStartInfo(strInstallPath, strArgument);
                procDriverInstall.Start();

                procDriverInstall.WaitForExit();
            } else {
                throw new Exception(UNABLE_TO_FIND_SI_LABS_DRIVERS_TO_INSTALL);
            }
        }

        /// <summary>
        /// Runs the installer matching the bitness against Drivers\slabvcp.inf only when both files
        /// exist, and ignores any failure so uninstall continues. With strPath C:\App\ the
        /// arguments become /U "C:\App\Drivers\slabvcp.inf" /Q; the quotes keep a path with spaces
        /// as one argument.
        /// </summary>
        private static void UninstallSILabsDriver(string strPath, bool is64Bit) {
            Process procDriverInstall = new Process();

            string strUninstallPath = strPath;
            string infFilePath = strPath + @"Drivers\slabvcp.inf";

            if (is64Bit)
                strUninstallPath = strUninstallPath + @"Drivers\CP210xVCPInstaller_x64.exe";
            else
                strUninstallPath = strUninstallPath + @"Drivers\CP210xVCPInstaller_x86.exe";

            if (FileHelper.CheckFileExists(strUninstallPath)) {
                if (FileHelper.CheckFileExists(infFilePath)) {
                    try {
                        string strArgument = "/U " + '"' + infFilePath + '"' + " /Q";
                        procDriverInstall.StartInfo = new ProcessStartInfo(strUninstallPath, strArgument);
                        procDriverInstall.Start();
                        procDriverInstall.WaitForExit();
                    } catch {
                        ;
                    }
                }
            }
        }

        /// <summary>
        /// Grants Everyone temporary inherit-only full control over the children of Enum\USB. It
        /// then removes the Everyone WriteKey rule that TurnOffSerialEnumeration puts on the
        /// vendor/product key, deletes every device subkey under that key, and withdraws the
        /// temporary grant. The granted flag records whether the grant is still live, so the catch
        /// can withdraw it before rethrowing.
        /// </summary>
        static void TurnOnSerialEnumeration() {
            RegistryKey rootHklm = Registry.LocalMachine;
            RegistryKey subKey = null;
            RegistryKey subsubKey = null;
            RegistrySecurity mySecurity = null;
            RegistryAccessRule myRule = null;
            bool modified;
            bool granted = false;
            // Resolved from the World SID rather than from a literal name, so the account name
            // matches the system language.
            NTAccount everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null).
                Translate(typeof(NTAccount)) as NTAccount;

            try {
                subKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                mySecurity = subKey.GetAccessControl();

                // ContainerInherit with InheritOnly applies full control to the child keys but not
                // to Enum\USB itself; Set replaces any existing Everyone allow rule instead of
                // adding to it.
                myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                mySecurity.ModifyAccessRule(AccessControlModification.Set, myRule, out modified);

                subKey.SetAccessControl(mySecurity);
                granted = true;

                // Create SI Labs VID/PID registry key if it doesn't exist
                subsubKey = subKey.OpenSubKey(SILABS_PARENT_KEY);
                if (subsubKey == null)
                    subsubKey = subKey.CreateSubKey(SILABS_PARENT_KEY);

                if (subsubKey != null)
                    subsubKey.Close();

                //Windows requires us to lock the parent Vendor_Product key before it will re-enumerate
                subsubKey = subKey.OpenSubKey(SILABS_PARENT_KEY,
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                mySecurity = subsubKey.GetAccessControl();

                myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.WriteKey,
                    InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                modified = false;
                // Removing the Everyone WriteKey inherit-only rule undoes the lock that
                // TurnOffSerialEnumeration sets on this key.
                mySecurity.ModifyAccessRule(AccessControlModification.Remove, myRule, out modified);

                subsubKey.SetAccessControl(mySecurity);

                if (subsubKey != null)
                    subsubKey.Close();


                //Remove all entries below the key
                subsubKey = subKey.OpenSubKey(SILABS_PARENT_KEY,
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);

                // GetSubKeyNames returns the names as an array before the loop starts, so deleting
                // each child tree does not disturb the iteration.
                foreach (string keyName in subsubKey.GetSubKeyNames()) {
                    subsubKey.DeleteSubKeyTree(keyName);
                }

                if (subsubKey != null)
                    subsubKey.Close();

                if (subKey != null)
                    subKey.Close();

                // Reopened because subKey was closed above; the temporary full-control grant is
                // removed and granted is cleared, so the catch will not try to remove it again.
                subKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                mySecurity = subKey.GetAccessControl();

                myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                modified = false;
                mySecurity.ModifyAccessRule(AccessControlModification.Remove, myRule, out modified);

                subKey.SetAccessControl(mySecurity);
                granted = false;
            } catch {
                // Reached only after the grant was applied and before it was withdrawn; the same
                // rule is rebuilt and removed, then the original exception is rethrown.
                if (granted) {
                    RegistryKey usbKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                        RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                    RegistrySecurity usbSecurity = usbKey.GetAccessControl();
                    usbSecurity.ModifyAccessRule(AccessControlModification.Remove,
                        new RegistryAccessRule(everyone.ToString(), RegistryRights.FullControl,
                            InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow),
                        out modified);
                    usbKey.SetAccessControl(usbSecurity);
                    usbKey.Close();
                }
                throw;
            }

            finally {
                if (rootHklm != null)
                    rootHklm.Close();

                if (subsubKey != null)
                    subsubKey.Close();

                if (subKey != null)
                    subKey.Close();
            }
        }

        /// <summary>
        /// Grants Everyone temporary CreateSubKey on Enum\USB itself and makes sure the
        /// vendor/product key exists. It then sets an inherit-only Everyone WriteKey rule on that
        /// key and withdraws the temporary grant. If something fails after the grant, the catch
        /// removes it and rethrows; every key is closed in finally.
        /// </summary>
        private static void TurnOffSerialEnumeration() {
            RegistryKey rootHklm = Registry.LocalMachine;
            RegistryKey subKey = null;
            RegistryKey subsubKey = null;
            bool granted = false;
            NTAccount everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null).
                Translate(typeof(NTAccount)) as NTAccount;

            try {
                // Turn off serial enumeration
                subKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                RegistrySecurity mySecurity = subKey.GetAccessControl();

                // InheritanceFlags.None with PropagationFlags.None limits this grant to Enum\USB
                // itself, the key under which the vendor/product key may need to be created.
                RegistryAccessRule myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.CreateSubKey,
                    InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                bool modified;
                mySecurity.ModifyAccessRule(AccessControlModification.Set, myRule, out modified);

                subKey.SetAccessControl(mySecurity);
                granted = true;

                // Create SI Labs VID/PID registry key if it doesn't exist
                subsubKey = subKey.OpenSubKey(SILABS_PARENT_KEY);
                if (subsubKey == null)
                    subsubKey = subKey.CreateSubKey(SILABS_PARENT_KEY);

                if (subsubKey != null)
                    subsubKey.Close();

                //Windows requires us to lock the parent Vendor_Product key before it will re-enumerate
                subsubKey = subKey.OpenSubKey(SILABS_PARENT_KEY,
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                mySecurity = subsubKey.GetAccessControl();

                // This is the rule TurnOnSerialEnumeration removes; InheritOnly makes it apply to
                // the device subkeys and not to the vendor/product key itself.
                myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.WriteKey,
                    InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                mySecurity.ModifyAccessRule(AccessControlModification.Set, myRule, out modified);

                subsubKey.SetAccessControl(mySecurity);

                if (subsubKey != null)
                    subsubKey.Close();

                if (subKey != null)
                    subKey.Close();


                subKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                mySecurity = subKey.GetAccessControl();

                myRule = new RegistryAccessRule(everyone.ToString(), RegistryRights.CreateSubKey,
                    InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                mySecurity.ModifyAccessRule(AccessControlModification.Remove, myRule, out modified);

                subKey.SetAccessControl(mySecurity);
                granted = false;
            } catch {
                if (granted) {
                    RegistryKey usbKey = rootHklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB",
                        RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                    RegistrySecurity usbSecurity = usbKey.GetAccessControl();
                    usbSecurity.ModifyAccessRule(AccessControlModification.Remove,
                        new RegistryAccessRule(everyone.ToString(), RegistryRights.CreateSubKey,
                            InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow),
                        out bool modified);
                    usbKey.SetAccessControl(usbSecurity);
                    usbKey.Close();
                }
                throw;
            }

            finally {
                if (rootHklm != null)
                    rootHklm.Close();

                if (subsubKey != null)
                    subsubKey.Close();

                if (subKey != null)
                    subKey.Close();
            }
        }

        /// <summary>
        /// Picks the 64-bit view on a 64-bit OS, so a 32-bit installer process writes to the native
        /// HKLM hive instead of the redirected 32-bit area; install and uninstall both go through
        /// here, so they address the same key.
        /// </summary>
        private static RegistryKey GetRegistryKeyLocalMachine() {
            return Environment.Is64BitOperatingSystem ?
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) :
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        }

        /// <summary>
        /// Creates SOFTWARE_RENRERIO_INC if needed and writes Install with the given key and Number
        /// with a fresh GUID string; a reinstall replaces Number with a new GUID.
        /// </summary>
        private static void AddLocalMachineSettings(string installKey) {
            RegistryKey hklm = GetRegistryKeyLocalMachine();

            // Local = project to installation
            hklm.CreateSubKey(SOFTWARE_RENRERIO_INC, RegistryKeyPermissionCheck.ReadWriteSubTree)
                .SetValue("Install", installKey);
            hklm.CreateSubKey(SOFTWARE_RENRERIO_INC, RegistryKeyPermissionCheck.ReadWriteSubTree)
                .SetValue("Number", Guid.NewGuid().ToString());

            hklm.Close();
        }

        /// <summary>
        /// Deletes the key written by AddLocalMachineSettings. DeleteSubKey throws when the key is
        /// absent or has child keys, and any such failure is ignored so uninstall goes on.
        /// </summary>
        private static void DeleteRegistryKeys() {
            try {
                RegistryKey hklm = GetRegistryKeyLocalMachine();
                hklm.DeleteSubKey(SOFTWARE_RENRERIO_INC);
            } catch {
                ;
            }
        }

        /// <summary>
        /// Rename files in installation folder
        /// </summary>
        private static void UpdateFilesName() {
            // Dictionary with old name as a Key and new name as Value
            Dictionary<string, string> fileNames = new Dictionary<string, string> {
                { XML_FILE_SETTINGS_OLD, XML_FILE_SETTINGS },
                { XML_FILE_NOTES_OLD, XML_FILE_NOTES }
            };

            // For each old name found in DPNCHECK_PRIVATE_FOLDER_PATH, a file already holding the
            // new name is deleted first because File.Move throws on an existing destination, so
            // SLCommunicatorStng.xml replaces any SLReporterStng.xml. Names with no old file
            // present are left untouched.
            foreach (KeyValuePair<string, string> fileName in fileNames) {
                string oldPath = Path.Combine(DPNCHECK_PRIVATE_FOLDER_PATH, fileName.Key);

                if (FileHelper.CheckFileExists(oldPath)) {
                    string sourceFilePath = Path.Combine(DPNCHECK_PRIVATE_FOLDER_PATH, fileName.Key);
                    string destFilePath = Path.Combine(DPNCHECK_PRIVATE_FOLDER_PATH, fileName.Value);
                    if (FileHelper.CheckFileExists(destFilePath))
                        File.Delete(destFilePath);
                    File.Move(sourceFilePath, destFilePath);
                }
            }
        }

        private static void UpdateFileSettings() {
            // By default when reporter saves datastore it loads the one with a new name DPNCheckReporterNotes.xml
            // even if DPNCheckCommunicatorNotes.xml exists
            // so we need to update DPNCheckReporterNotes in settings file
            // Otherwise it saves name to settings file and createse a new one
            string settingsFilePath = Path.Combine(DPNCHECK_PRIVATE_FOLDER_PATH, XML_FILE_SETTINGS);

            if (FileHelper.CheckFileExists(settingsFilePath)) {
                XmlDocument doc = new XmlDocument();
                doc.Load(settingsFilePath);
                XmlNode node = doc.SelectSingleNode(XML_FILE_PATH_NOTE);
                // StartsWith means any text beginning with the old notes name is replaced as a
                // whole: DPNCheckCommunicatorNotes.xml.bak becomes DPNCheckReporterNotes.xml. A
                // missing node leaves the document unchanged, though it is still saved.
                if (node != null && node.InnerText.StartsWith(XML_FILE_NOTES_OLD))
                    node.InnerText = XML_FILE_NOTES;
                doc.Save(settingsFilePath);
            }
        }

        /// <summary>
        /// components is disposed only on an explicit Dispose and only if it has been assigned; the
        /// base disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
        }
    }
}
