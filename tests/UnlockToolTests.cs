/*
 * Runs the unlock tool as a separate mono process against temp copies of its secure settings, then
 * checks what it rewrites and logs. WriteConfig creates a per-app config with a login count of 3
 * and security turned on. RunTool points XDG_DATA_HOME at the temp root and returns the exit code,
 * plus either the log file or standard error. Value reads one setting back with XPath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace DPNCheck.Tests
{
    public class UnlockToolTests
    {
        private static string WriteConfig(string root, string app)
        {
            // Each app folder sits under Renrerio,_Inc in the root, the layout the tool is run
            // against.
            string dir = Path.Combine(root, "Renrerio,_Inc", app);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "GARVOTIASecure.config");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><settings>" +
                "<setting name=\"TryToLoginCount\"><value>3</value></setting>" +
                "<setting name=\"IsUserSecurityOn\"><value>True</value></setting></settings>");
            return path;
        }

        /// <summary>
        /// SelectSingleNode returns null when no setting matches, so a missing setting throws here
        /// instead of returning an empty value.
        /// </summary>
        private static string Value(string path, string name) =>
            LoadXml(path).SelectSingleNode($"//setting[@name='{name}']/value").InnerText;

        private static XmlDocument LoadXml(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        private static int RunTool(string root, out string log)
        {
            // The tool is the assembly that contains Logger, and its path is quoted so that spaces
            // in the location survive.
            var start = new ProcessStartInfo("mono", "\"" + typeof(Renrerio.ClassLibrary.Unlock.Logger).Assembly.Location + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = root,
                RedirectStandardError = true,
            };
            // XDG_DATA_HOME moves the per-user data lookup to the temp root, away from the real
            // profile.
            start.EnvironmentVariables["XDG_DATA_HOME"] = root;
            // Without path mapping, Mono keeps C:\\DPNCheck\\... as one file name in the working folder.
            start.EnvironmentVariables.Remove("MONO_IOMAP");
            using (var process = Process.Start(start))
            {
                // Standard error is drained before the wait so that a full pipe cannot block the
                // child, and the wait gives up after 60 seconds.
                string errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // On Unix the Windows-style path is not rooted, so Path.Combine keeps root and
                // yields the single file name inside the working folder.
                string file = Path.Combine(root, @"C:\DPNCheck\DPNCheckLogfile.txt");
                // Standard error stands in for the log when no log file was written, so failing
                // assertions still show output.
                log = File.Exists(file) ? File.ReadAllText(file) : errors;
                return process.ExitCode;
            }
        }

        [Fact]
        public void Main_ResetsEveryLoginCounterAndLogs()
        {
            string root = Path.Combine(Path.GetTempPath(), "unlock-" + Guid.NewGuid().ToString("N"));
            string first = WriteConfig(root, "DPNCheckReporter.exe_Url_a");
            string second = WriteConfig(root, "Other.exe_Url_b");
            // log is passed as the assertion message, so a nonzero exit shows the tool's output.
            Assert.True(RunTool(root, out string log) == 0, log);

            Assert.Equal("0", Value(first, "TryToLoginCount"));
            Assert.Equal("0", Value(second, "TryToLoginCount"));
            Assert.Equal("True", Value(first, "IsUserSecurityOn"));
            Assert.Contains("Unlocked User account", log);

            // A config without the counter is not reset, and the account is not logged as unlocked.
            File.WriteAllText(second, "<settings />");
            // Deleting the log means the second run's text cannot contain the first run's unlock
            // line.
            File.Delete(Path.Combine(root, @"C:\DPNCheck\DPNCheckLogfile.txt"));
            Assert.NotEqual(0, RunTool(root, out log));
            Assert.DoesNotContain("Unlocked User account", log);
        }
    }
}
