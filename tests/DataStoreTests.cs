/*
 * Tests for the data-store classes: settings, normal limits, technician and physician profile
 * lists, login-failure security settings, study listing, study containers, export records and text
 * snippets, each saved or built and then read back. Every test works in a fresh temporary folder
 * from NewDir. Study tests build a small two-leg study file with NewStudy and open it through
 * MemoryMap. DataManager then lists, filters or converts that study into a container whose edits
 * can be written back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;
using Xunit;
using Settings = Renrerio.ClassLibrary.SLDataStore.Settings;

namespace DPNCheck.Tests
{
    public class DataStoreTests
    {
        /// <summary>
        /// Each call makes a new uniquely named folder under the temp path, so tests never share or
        /// overwrite each other's files.
        /// </summary>
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Builds one finished test with a fixed ten-sample wave (0 to 9 at a sampling period of
        /// 0.1) and fixed peak times. Only the limb, date, amplitude and conduction velocity vary,
        /// so later assertions can trace those values back to this helper.
        /// </summary>
        private static PktTest NewTest(Limb limb, DateTime on, float amp, float cv) => new PktTest
        {
            Limb = (byte)limb, TestStatus = TestStatus.Ok, TestDateTime = UnixUtcTime.ToUnixUtcTime(on),
            PktClient = new PktClient { SerialNbr = "42" }, PktDevice = new PktDevice { SerialNbr = "11223344" }, PktLocation = new PktLocation(30f, 0f),
            PktSwResults = new PktSwResults { Onset = 2f, NegativePeak = 2.5f, PositivePeak = 3f, AmpPkToPk = amp, CV = cv,
                SamplingPeriod = 0.1f, VoltageSamples = Enumerable.Range(0, 10).Select(i => (float)i).ToArray() },
        };

        /// <summary>A study of one patient with a test on each leg, saved by MemoryMap and dated (file time) on.</summary>
        private static MemoryMap NewStudy(string folder, string id, DateTime on)
        {
            // An empty study file: a DPNCheck product packet (code 32, map revision 0x13) and the CRC packet (id, 16-bit byte sum).
            string path = Path.Combine(folder, id + ".nmx");
            byte[] product = new PktProduct { Product = 32, MapRev = 0x13 }.Packet;
            // The sum is taken as an int over the product packet's bytes alone and cut to its low
            // 16 bits by the ushort cast, then written in BitConverter's byte order after the CRC
            // id.
            File.WriteAllBytes(path, product.Concat(new[] { (byte)PacketIds.CrcPkt }).Concat(BitConverter.GetBytes((ushort)product.Sum(b => b))).ToArray());
            // The settings and results packets are attached before the tests are added and the map
            // is saved, so the saved file holds a complete study.
            var map = new MemoryMap(path, false) { PktSettings = new PktSettings { PracticeName = "Clinic" }, PktResults = new PktResults() };
            map.PktSubject.Id = id;
            // The left leg gets 12 and 48 and the right leg 7 and 41; the FillStudyContainer and
            // export tests expect exactly these pairs.
            map.Add(NewTest(Limb.Left, on, 12f, 48f));
            map.Add(NewTest(Limb.Right, on.AddMinutes(5), 7f, 41f));
            map.Save(false);
            // The file dates are set only after Save, because writing the file would otherwise
            // move its write time back to now.
            File.SetCreationTime(path, on);
            File.SetLastWriteTime(path, on); // Mono reports the older of change and write time as creation time
            // A new MemoryMap is returned so callers see what was actually read from disk, not the
            // in-memory map that was saved.
            return new MemoryMap(path, false);
        }

        [Fact]
        public void Settings_SavedAndLoaded_KeepValues()
        {
            string dir = NewDir(), file = Path.Combine(dir, "SLReporterStng.xml");
            var settings = new Settings
            {
                PathPrivateFolder = dir, PathShareFolder = Path.Combine(dir, "share"), IsArchiveShared = true,
                ReportChartOptionSelected = ReportChartOption.SeverityChart, PhyProfileId = 3,
                SensoryParams = AdvSensoryParamOptions.OnsetLatency | AdvSensoryParamOptions.PkToPkAmp | AdvSensoryParamOptions.OnsetCV,
                ExportDestination = ExportDestination.ToEHR, IpAddress = "10.0.0.5", PortNumber = "2575", IsAutoExportEnabled = true,
                IsLockLocalUser = true, IsCloudUpload = true, CustomerId = "C-42", HistoryPeriod = HistoryPeriod.Last30Days,
                LastDPNCheck = new DateTime(2024, 7, 15, 15, 30, 0),
            };
            // IsArchiveShared is true here, so the assertions below expect PathArchive to lie
            // under the share folder rather than the private one.
            settings.Save(file);

            var loaded = new Settings(file);
            Assert.StartsWith(Path.Combine(dir, "share"), loaded.PathArchive);
            // PathArchive is derived rather than set, so it is compared with the value the saved
            // instance derived before the round trip.
            Assert.Equal((settings.PathArchive, settings.LastDPNCheck), (loaded.PathArchive, loaded.LastDPNCheck));
            Assert.Equal(new object[] { dir, Path.Combine(dir, "share"), ReportChartOption.SeverityChart, 3, settings.SensoryParams,
                ExportDestination.ToEHR, "10.0.0.5", "2575", true, true, true, "C-42", HistoryPeriod.Last30Days },
                new object[] { loaded.PathPrivateFolder, loaded.PathShareFolder, loaded.ReportChartOptionSelected, loaded.PhyProfileId, loaded.SensoryParams,
                loaded.ExportDestination, loaded.IpAddress, loaded.PortNumber, loaded.IsAutoExportEnabled, loaded.IsLockLocalUser, loaded.IsCloudUpload, loaded.CustomerId, loaded.HistoryPeriod });
        }

        [Theory]
        [InlineData(NormalLimitsOption.UseMonographs, NormalLimitsType.Age_and_Height_Corrected, 85.5f - 0.13f * 50 - 0.2f * 170)]
        [InlineData(NormalLimitsOption.UseMonographsAgeOnly, NormalLimitsType.Age_Corrected, 49.3f - 0.13f * 50)]
        [InlineData(NormalLimitsOption.UseStandardized, NormalLimitsType.Standard, 41f)]
        [InlineData(NormalLimitsOption.UseCustom, NormalLimitsType.Height_Corrected, 60f - 0.1f * 170)]
        public void NormalLimits_SavedAndLoaded_FollowTheChosenOption(NormalLimitsOption option, NormalLimitsType type, float cvLimit)
        {
            string file = Path.Combine(NewDir(), "LowerLimitsNormal.xml");
            var limits = new NormalLimits(file, false) { UseRecommended = option };
            // The custom constant and height coefficient are saved for every option, but only the
            // UseCustom case should read them back into the limit.
            limits.UserDefinedCV.Constant = 60f;
            limits.UserDefinedCV.HeightCoefficient = -0.1f;
            limits.Save();

            var loaded = new NormalLimits(file, false);
            Assert.Equal(option, loaded.UseRecommended);
            Assert.Equal(type, loaded.NormalLimitsType);
            // The final argument compares to three decimal places, which absorbs float rounding in
            // the expected expressions.
            Assert.Equal(cvLimit, loaded.GetConductionVelocityNormalLimit(2, GenDevice.Two).CalcLLN(50, 170), 3);
        }

        [Fact]
        public void NormalLimits_OptionAndCompensationChanges_ReachTheLimitsAtOnce()
        {
            string file = Path.Combine(NewDir(), "LowerLimitsNormal.xml");
            var limits = new NormalLimits(file, false) { UseRecommended = NormalLimitsOption.UseMonographs };
            // No save happens before this check, so switching the option must change the computed
            // limit on the same instance straight away.
            limits.UseRecommended = NormalLimitsOption.UseMonographsAgeOnly;
            Assert.Equal(49.3f - 0.13f * 50, limits.GetConductionVelocityNormalLimit(2, GenDevice.Two).CalcLLN(50, 170), 3);
            limits.Save();
            // After saving, temperature compensation is still off, because nothing has turned it
            // on yet.
            Assert.False(limits.GetConductionVelocityNormalLimit(2, GenDevice.Two).IsTemperatureCompensationEnabled);

            limits.UseRecommended = NormalLimitsOption.UseStandardized;
            // The flag set on NormalLimits must show at once on a limit fetched afterwards,
            // without calling Save.
            limits.IsTemperateCompensationEnabled = true;
            Assert.True(limits.GetConductionVelocityNormalLimit(2, GenDevice.Two).IsTemperatureCompensationEnabled);
        }

        [Fact]
        public void TechniciansAndPhysicianProfiles_LoadFromXmlAndRefresh()
        {
            string dir = NewDir(), techFile = Path.Combine(dir, "technicians.xml"), phyFile = Path.Combine(dir, "phyprofiles.xml");
            // The second technician has no ID and is expected to be skipped, so Single finds only
            // Ann.
            File.WriteAllText(techFile, "<Technicians><Technician Name='Ann' ID='1' Email='a@x.org' /><Technician Name='NoId' /></Technicians>");
            // IsDefault='Yes' is expected to be read as true.
            File.WriteAllText(phyFile, "<PhyProfiles><PhyProfile ID='3' Name='Dr Who' PracticeName='Clinic' NPI='123' IsDefault='Yes' /></PhyProfiles>");
            var technicians = new Technicians(techFile);
            var profiles = new PhyProfiles(phyFile);
            Assert.Equal("a@x.org", technicians.Single().Email);
            Assert.Equal(("Dr Who", "Clinic", "123", true), profiles.Select(p => (p.Name, p.PracticeName, p.NPINumber, p.IsDefault)).Single());

            var refreshed = new List<string>();
            profiles.PropertyChanged += (s, e) => refreshed.Add(e.PropertyName);
            File.WriteAllText(phyFile, "<PhyProfiles><PhyProfile ID='3' Name='Dr Who' /><PhyProfile ID='4' Name='Dr No' /></PhyProfiles>");
            File.Delete(techFile);
            // Refresh re-reads the rewritten file. A single PropertyChanged named RefreshList is
            // expected, not one event per profile.
            profiles.Refresh();
            // With its file deleted, the technician list refreshes to empty instead of keeping the
            // old entries.
            technicians.Refresh();
            Assert.Equal(new[] { "Dr Who", "Dr No" }, profiles.Select(p => p.Name));
            Assert.Equal(new[] { "RefreshList" }, refreshed);
            Assert.Empty(technicians);
        }

        [Fact]
        public void SecuritySettings_CounterIsSavedAndResetByTheUnlockTool()
        {
            // The old XDG_DATA_HOME value is kept so the finally block can restore it even when an
            // assertion fails.
            string root = NewDir(), before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // Pointing XDG_DATA_HOME at the fresh folder gives the SecuritySettings instances
            // here, and the child process that inherits this environment, the same new, empty
            // profile.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            try
            {
                var security = new SecuritySettings { IsUserSecurityOn = true };
                security.TryToLoginCount += 3;
                security.Save(); // on a profile where the program never ran
                // A new instance reads the saved counter back, which shows that Save created the
                // storage it needed.
                Assert.Equal(3u, new SecuritySettings().TryToLoginCount);

                // The unlock tool runs as a separate mono process. It must exit with code 0 within
                // 60 seconds, or the test fails.
                var start = new ProcessStartInfo("mono", "\"" + typeof(Renrerio.ClassLibrary.Unlock.Logger).Assembly.Location + "\"") { UseShellExecute = false, WorkingDirectory = root };
                start.EnvironmentVariables.Remove("MONO_IOMAP");
                using (var process = Process.Start(start))
                    Assert.True(process.WaitForExit(60000) && process.ExitCode == 0);

                var reread = new SecuritySettings();
                // The tool is expected to reset only the login counter; the security flag must
                // survive the reset.
                Assert.Equal(0u, reread.TryToLoginCount);
                Assert.True(reread.IsUserSecurityOn);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
            }
        }

        [Fact]
        public void DataManager_ListsFiltersAndFindsStudies()
        {
            string dir = NewDir();
            // The three studies are 40, 5 and 1 days old, so they sort and filter differently from
            // one another.
            NewStudy(dir, "P1", DateTime.Today.AddDays(-40));
            NewStudy(dir, "P2", DateTime.Today.AddDays(-5));
            NewStudy(dir, "P3", DateTime.Today.AddDays(-1));

            var all = new DataManager(dir);
            // Studies are listed newest first, by the file dates that NewStudy set.
            Assert.Equal(new[] { "P3", "P2", "P1" }, all.Select(sd => sd.Id));
            // SourceFile holds only the file name, not the full path.
            Assert.Equal("P2.nmx", all.Find("P2", true).SourceFile);
            // The window from 10 to 2 days ago holds only P2, at 5 days: P1 at 40 days falls
            // before the window and P1 at 1 day after it.
            Assert.Equal(new[] { "P2" }, new DataManager(dir, DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-2)).Select(sd => sd.Id));
        }

        [Fact]
        public void FillStudyContainer_GivesTheSensoryResultsOfEachLeg()
        {
            MemoryMap map = NewStudy(NewDir(), "P1", DateTime.Today);
            var study = DataManager.FillStudyContainer(map, true);
            Assert.Equal("P1", study.PatientId);
            Assert.Equal(new[] { (Limb.Left, 12f), (Limb.Right, 7f) }, study.SensoryCollection.Select(s => (s.Limb, s.AmpPeakToPeak)));
            // The samples under the filter correction (0.2 ms, 2 samples at 0.1 ms) are left out of the wave.
            Assert.Equal(new[] { 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f }, study.SensoryCollection[0].VoltSamples);
            // DevUTCDiff is the local UTC offset in minutes; for example, UTC+2 gives 120.
            Assert.Equal((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes, study.Settings.DevUTCDiff);
            // A test without a location packet has no distance and no temperature.
            map[1].PktLocation = null;
            var right = DataManager.FillStudyContainer(map, true).SensoryCollection[1];
            // NaN, not zero, marks the missing distance and temperature.
            Assert.Equal((float.NaN, float.NaN), (right.SRDistance, right.Temperature));
        }

        [Fact]
        public void ScreeningAmplitude_RecalculatedBelowThreshold_MarksAbsent()
        {
            var sensory = DataManager.FillStudyContainer(NewStudy(NewDir(), "P1", DateTime.Today), true).SensoryCollection[0];
            // All samples are zeroed except index 1, so the peak-to-peak amplitude can only come
            // from that one sample.
            for (int i = 0; i < sensory.VoltSamples.Length; i++) sensory.VoltSamples[i] = 0f;
            sensory.VoltSamples[1] = 1.4e-6f;
            sensory.NegativePeak = sensory.TimeSamples[1];
            sensory.PositivePeak = sensory.TimeSamples[3];
            // The wave status is read after this assignment, and the stored amplitude is
            // recalculated from the samples between the peak times. A sample of 1.4e-6 becomes an
            // amplitude of 1.4, which replaces the 1.6 set here and counts as absent.
            sensory.AmpPeakToPeak = 1.6f; // the peaks give 1.4
            Assert.Equal((WaveResultsStatus.Absent, 1.4f), (sensory.WaveResultStatus, (float)Math.Round(sensory.AmpPeakToPeak, 3)));
        }

        [Fact]
        public void EditedStudy_IsDirtyAndKeepsItsEditsOnceSaved()
        {
            // The study page's edits mark the study dirty; the main page's save writes them into the study file.
            string dir = NewDir();
            MemoryMap map = NewStudy(dir, "P1", DateTime.Today);
            var study = DataManager.FillStudyContainer(map, true);
            Assert.False(study.IsDirty);
            study.TestPhysician = "Dr. Lee";
            study.StudyNote = "Recheck in 6 months";
            study.InterpretationCode = (byte)ClinicalInterpretation.MildDPN;
            Assert.True(study.IsDirty);

            // UpdateMemMap copies the container's edits into the map. The save after it writes
            // them to the file; without the copy the file would keep its old values.
            new DataManager(dir).UpdateMemMap(map, study);
            map.Save(true);
            // The study is reopened from disk, so the edits must come from the file, and a freshly
            // filled container starts clean.
            var reopened = DataManager.FillStudyContainer(new MemoryMap(map.FilePath, false), true);
            Assert.Equal(("Dr. Lee", "Recheck in 6 months", (byte)ClinicalInterpretation.MildDPN, false),
                (reopened.TestPhysician, reopened.StudyNote, reopened.InterpretationCode, reopened.IsDirty));
        }

        [Fact]
        public void EMRExportData_SavedRecordHoldsPatientAndBothLegs()
        {
            string dir = NewDir(), file = Path.Combine(dir, "P1.xml");
            MemoryMap map = NewStudy(dir, "P1", DateTime.Today);
            new EMRExportData(map, null, null, NormalLimitsType.Age_and_Height_Corrected).Save(file, new Dictionary<string, string> { { "report.pdf", "PDF" } });

            var doc = new XmlDocument();
            // The saved file is Base64 text that decodes to UTF-16 XML.
            doc.LoadXml(Encoding.Unicode.GetString(Convert.FromBase64String(File.ReadAllText(file))));
            Assert.Equal("P1", doc.SelectSingleNode("//PID/@ID").Value);
            Assert.Equal("P1", new EMRExportData(file).Id);
            // One OBX node is written per leg, carrying the 12/48 and 7/41 values that NewStudy
            // gave each test.
            Assert.Equal(new[] { "Left leg:12:48", "Right leg:7:41" }, doc.SelectNodes("//OBX").Cast<XmlNode>()
                .Select(o => o.Attributes["Site"].Value + ":" + o["Amplitude"].GetAttribute("Value") + ":" + o["ConductionVelocity"].GetAttribute("Value")));
        }

        [Fact]
        public void TextSnippets_SavedAndLoaded()
        {
            string file = Path.Combine(NewDir(), "snippets.xml");
            var snippets = new TextSnippets { new TextSnippet { Label = "Normal", Prose = "No neuropathy." }, new TextSnippet { Label = "", Prose = "" } };
            snippets.Save(file);
            // Single also checks the count: it fails if the snippet with an empty label and prose
            // were loaded back.
            TextSnippet loaded = new TextSnippets(file).Single(); // the empty item is dropped
            Assert.Equal(("Normal", "No neuropathy."), (loaded.Label, loaded.Prose));
        }
    }
}
