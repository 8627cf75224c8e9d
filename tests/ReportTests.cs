/*
 * Builds a two-leg study the way the program joins one: a study file made of a product packet and
 * its checksum, a MemoryMap of test packets, DataManager.FillStudyContainer, custom normal limits
 * and settings, then StudyService.CreateReportGenerator. Generate writes a PDF, and the test scans
 * its text-show operators for patient values, limits, practice details and the ticked
 * interpretation. Further tests cover refusing a study without results and when the guide chart is
 * drawn.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLReportLib;
using Xunit;

namespace DPNCheck.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Without results, PktSwResults stays null. With them, the samples are 100 points of a
        /// sine wave scaled to amp microvolts.
        /// </summary>
        private static PktTest Leg(byte limb, float amp, float cv, bool hasResults) => new PktTest
        {
            Limb = limb, TestStatus = TestStatus.Ok, TestDateTime = 1700000000,
            PktClient = new PktClient(), PktDevice = new PktDevice { SerialNbr = "14001" }, PktLocation = new PktLocation(),
            PktSwResults = hasResults ? new PktSwResults { AmpPkToPk = amp, CV = cv, Onset = 2f, NegativePeak = 2.5f, PositivePeak = 3f,
                SamplingPeriod = 0.1f, VoltageSamples = Enumerable.Range(0, 100).Select(i => (float)(amp * 1e-6 * Math.Sin(i / 5.0))).ToArray() } : null,
        };

        /// <summary>A made-up study of two legs, joined as the program does (study file, DataManager, the page's report generator).</summary>
        private static PdfReportGenerator Report(string dir, bool hasResults)
        {
            string file = Path.Combine(dir, "study.nmx");
            // The image is the product packet, then a byte 0x1D and two bytes for the checksum.
            byte[] product = new PktProduct { Product = 32 }.Packet, image = product.Concat(new byte[] { 0x1D, 0, 0 }).ToArray();
            // The sum of the product bytes is written as a ushort, in the machine's byte order,
            // just after the 0x1D byte.
            BitConverter.GetBytes((ushort)product.Sum(b => b)).CopyTo(image, product.Length + 1);
            File.WriteAllBytes(file, image);
            var map = new MemoryMap(file, false) { Leg(1, 12.3f, 47.2f, hasResults), Leg(2, 7.8f, 41.4f, hasResults) };
            // Each test's Parent points back to the map that holds it.
            map.ForEach(t => t.Parent = map);
            map.PktSubject = new PktSubject { Id = "PT-4711", FirstName = "Ann", LastName = "Example", Physician = "Dr. Who", ClinicianInterCode = ClinicalInterpretation.MildDPN };
            var study = DataManager.FillStudyContainer(map, true);
            study.ExtData = map;
            // The custom limits of 10 µV and 45 m/s replace the recommended ones.
            var limits = new NormalLimits(Path.Combine(dir, "LowerLimitsNormal.xml"), true) { UseRecommended = NormalLimitsOption.UseCustom };
            limits.UserDefinedAmplitude.Constant = 10;
            limits.UserDefinedCV.Constant = 45;
            var settings = new Settings { PathPrivateFolder = dir, Practice = "Hill Clinic", Address1 = "1 Main St", IsPracticeEnabled = true, DateFormat = "yyyy-MM-dd", TimeFormat = "HH:mm", NormalLimits = limits };
            // The reports folder under PathPrivateFolder has to exist before Generate writes into
            // it.
            Directory.CreateDirectory(settings.PathReports);
            return Renrerio.AppLib.SLReporter.Services.StudyService.CreateReportGenerator(map, study, settings);
        }

        [Fact]
        public void ReportOfTwoLegsHoldsPatientValuesAndInterpretation()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var report = Report(dir, true);
            report.Generate();
            // Code page 28591 maps each byte to one character, so the PDF's bytes are read one to
            // one.
            string pdf = File.ReadAllText(report.ReportName, System.Text.Encoding.GetEncoding(28591));
            Assert.StartsWith("%PDF-", pdf);
            // Matches "x y Td (text) Tj", capturing the position and the string, with backslash
            // escapes kept inside the string.
            var shown = Regex.Matches(pdf, @"([\d.]+) ([\d.]+) Td \(((?:\\.|[^\\)])*)\) Tj").Cast<Match>().ToList();
            var texts = shown.Select(m => m.Groups[3].Value.Trim()).ToList();
            Assert.Contains("PT-4711", texts);
            // The settings' practice, date format and custom limits (10 µV, 45 m/s): the right leg's values are marked below them.
            Assert.True(new[] { "12", "47", "8*", "41*", "10", "45", "Hill Clinic", "1 Main St", "Test Date" + report.TestDate.Value.ToString("yyyy-MM-dd HH:mm"), report.TestDate.Value.ToString("yyyy-MM-dd") }.All(texts.Contains), string.Join("|", texts));
            Assert.Contains("Interpretation:", texts);
            // The clinician's interpretation (Mild DPN) is the ticked box: its diagonal ends 2 points left of the label.
            var mild = shown.Single(m => m.Groups[3].Value == "Mild DPN");
            // If the label sits at (100, 200), the expected stroke is "90 200 m 98 208 l": from 10
            // points left of the label to 2 points left and 8 up.
            double x = double.Parse(mild.Groups[1].Value), y = double.Parse(mild.Groups[2].Value);
            Assert.Contains($"{x - 10:0.###} {y:0.###} m {x - 2:0.###} {y + 8:0.###} l", pdf);
        }

        [Fact]
        public void StudyWithoutUsableResultIsRefusedBeforeAnyFile()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // Generate throws the localized message when no leg has results, and it leaves no PDF
            // behind.
            var error = Assert.Throws<Exception>(() => Report(dir, false).Generate());
            Assert.Equal(Renrerio.ClassLibrary.SLReportLib.Resources.Localization.Language.s_ReportPublisherRequiresHasResultPrintReport, error.Message);
            Assert.Empty(Directory.GetFiles(dir, "*.pdf"));
        }

        [Fact]
        public void GuideChartIsDrawnUnlessBothLimitsAreAbsent()
        {
            var font = new Font("Arial", 8f);
            // Two legs (12/47 and 8/41) against limits 4 and 40. A pixel near the corner with
            // nonzero alpha shows that the bitmap is filled out to its edge.
            Bitmap chart = PdfReportGenerator.GetDpnCheckInterpretatioChart(12, 47, 8, 41, 4, 40, font);
            Assert.Equal((250, 250), (chart.Width, chart.Height));
            Assert.NotEqual(0, chart.GetPixel(248, 248).A);
            // The caller's font is still usable for the next chart.
            Assert.NotNull(PdfReportGenerator.GetDpnCheckInterpretatioChart(12, 47, 8, 41, 4, 40, font));
            // An amplitude limit of 0 together with a NaN velocity limit counts as both absent, so
            // no chart is made.
            Assert.Null(PdfReportGenerator.GetDpnCheckInterpretatioChart(12, 47, 8, 41, 0, float.NaN, font));
        }
    }
}
