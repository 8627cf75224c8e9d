/*
 * Resets the TryToLoginCount setting to "0" in every GARVOTIASecure.config file under the local
 * application data folder, then logs one line saying the account was unlocked. Main finds the
 * files. UnlockReporter resets each one, using LoadNode to find the setting, and clears the file's
 * hidden flag before saving and sets it again afterwards. Logger writes the message to two
 * append-mode log files only when every file was reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using static System.Environment;
using System.Security.Principal;

namespace Renrerio.ClassLibrary.Unlock
{
    public static class Logger
    {
        private const string LOG_FILE_PATH = @"C:\DPNCheck\DPNCheckLogfile.txt";
        private const string SAFE_LOG_FILE_PATH = @"C:\DPNCheck\DPNCheckSafeLogfile.txt";
        private const string ERROR_MESSAGE = "Can not write log!";
        private static StreamWriter streamWriter;
        private static StreamWriter safeLogStreamWriter;
        /// <summary>
        /// Runs on first use of Logger. Append-mode StreamWriter creates a missing file, but a
        /// missing C:\DPNCheck folder throws here and makes Logger unusable.
        /// </summary>
        static Logger()
        {
            streamWriter = new StreamWriter(LOG_FILE_PATH, append: true);
            safeLogStreamWriter = new StreamWriter(SAFE_LOG_FILE_PATH, append: true);

            if (!File.Exists(LOG_FILE_PATH))
            {
                File.Create(LOG_FILE_PATH);
            }
            if (!File.Exists(SAFE_LOG_FILE_PATH))
            {
                File.Create(SAFE_LOG_FILE_PATH);
            }
        }
        public static void Info(string message)
        {
            // Writes nothing if either log file has gone missing.
            if(File.Exists(LOG_FILE_PATH) && File.Exists(SAFE_LOG_FILE_PATH))
            {
                try
                {
                    // Each lock serializes writes from different threads to one writer, and Flush
                    // puts every line on disk at once.
                    lock (streamWriter)
                    {
                        streamWriter.WriteLine(message);
                        streamWriter.Flush();
                    }
                    lock (safeLogStreamWriter)
                    {
                        safeLogStreamWriter.WriteLine(message);
                        safeLogStreamWriter.Flush();
                    }
                }
                catch(Exception)
                {
                    // The original exception is replaced by this fixed message, so its details are
                    // lost.
                    throw new Exception(ERROR_MESSAGE);
                }
            }
        }     
    }
    class Program
    {
        private const string LOCAL_FOLDER_NAME = "Renrerio,_Inc";
        private const string NODE_NAME = "TryToLoginCount";
        private const string TAG_NAME = "setting";
        private const string UNLOCKED_USER_ACCOUNT = "Unlocked User account";
        /// <summary>
        /// "hh" is a 12-hour hour with no AM/PM marker, so 14:05 and 02:05 log the same.
        /// </summary>
        private const string FORMAT_DATE = "yyyy/MM/dd hh:mm:ss.fff";
        private static bool UnlockReporter(XmlDocument document, string configPath)
        {
            try
            {
                document.Load(configPath);              
                var tryToLoginCount = LoadNode(document, NODE_NAME);
                // Assumes the setting element exists and has a child; if it does not, the
                // resulting exception is caught below, the file is left unchanged and false is
                // returned.
                tryToLoginCount.FirstChild.InnerText = "0";
                // Saving over a hidden file fails on .NET Framework, so the hidden flag is cleared
                // first and set again after the save, also when the save fails.
                RemoveHidden(configPath);
                try
                {
                    document.Save(configPath);
                }
                finally
                {
                    SetHidden(configPath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        private static void SetHidden(string configPath)
        {
            // OR adds Hidden and keeps every other attribute as it was.
            File.SetAttributes(configPath, File.GetAttributes(configPath) | FileAttributes.Hidden);
        }
        private static void RemoveHidden(string configPath)
        {
            // AND with the complement clears only Hidden.
            File.SetAttributes(configPath, File.GetAttributes(configPath) & ~FileAttributes.Hidden);
        }
        private static XmlNode LoadNode(XmlDocument document, string attrValue)
        {
            // For "TryToLoginCount" this gives //setting[@name='TryToLoginCount'], matching such
            // an element at any depth; SelectSingleNode returns the first match or null.
            var xpath = "//" + TAG_NAME + "[@name='" + attrValue + "']";
            return document.SelectSingleNode(xpath);
        }

        private static string GetLocalFolderPath()
        {
            return Path.Combine(GetFolderPath(SpecialFolder.LocalApplicationData), LOCAL_FOLDER_NAME);
        }

        public static void Main(string[] args)
        {
            // Searches every subfolder; if the folder itself is missing, this throws and nothing
            // is reset or logged.
            IEnumerable<string> configFiles = Directory.GetFiles(GetLocalFolderPath(), "GARVOTIASecure.config", SearchOption.AllDirectories);
            bool isUnlocked = true;
            foreach (string path in configFiles)
            {
                // Non-short-circuit &= still tries every file after a failure but keeps false once
                // any file fails.
                isUnlocked &= UnlockReporter(new XmlDocument(), path);
            }

            // A file that could not be reset ends the run with exit code 1 and nothing logged.
            if (!isUnlocked)
            {
                ExitCode = 1;
                return;
            }

            // The line reads: lower-case machine name; local time; Windows user name; fixed
            // message.
            Logger.Info($"{MachineName.ToLower()}; " +
                $"{DateTime.Now.ToString(FORMAT_DATE)}; " +
                $"{WindowsIdentity.GetCurrent().Name}; " +
                $"{UNLOCKED_USER_ACCOUNT}");
        }
    }
}
