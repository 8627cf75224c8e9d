/*
 * Exercises the study-file layer end to end by building device packets in memory, mapping them
 * into MemoryMap studies and checking the values that come back out. Usb produces one packet, and
 * NewStudy wraps a packet in a study file inside a fresh temp folder. NewStudy shares an end
 * offset by ref, so consecutive calls on one buffer pick up successive packets. The tests cover
 * saving and reloading a study, deriving results against normal limits, re-reading an old pulse
 * packet, and refusing truncated or corrupted files and packets.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLPacketLib.Exceptions;
using Renrerio.DataContracts;
using Xunit;

namespace DPNCheck.Tests
{
    public class StudyFileTests
    {
        /// <summary>One device packet in the readers' layout: product (map rev 18), device, odometers, test, noise, snap, 2 stim cycles, sum.</summary>
        internal static byte[] Usb(ushort cv, ushort amp, string serial = "11223344")
        {
            // ToArray returns exactly the bytes written, so the packet length depends only on how
            // long the serial is.
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(new byte[] { 0, 0x20, 1, 18, 1, 1, 0, 1, 4 });
            // The serial is written as raw ASCII with no length prefix, so a serial that is not
            // eight characters long moves every field after it.
            w.Write(Encoding.ASCII.GetBytes(serial));
            w.Write((byte)6);
            foreach (ushort odometer in new ushort[] { 6, 1, 0, 0 }) w.Write(odometer);
            w.Write(new byte[] { 2, (byte)TestStatus.Ok, 1 });
            foreach (ushort value in new ushort[] { 2, 20, 1, 2, 2, 50, 60, 70 }) w.Write(value);
            // cv and amp are the only per-call values in the body apart from the serial, and the
            // tests read them back as PktSwResults.CV and AmpPkToPk.
            w.Write(30f); w.Write(0.5f); w.Write(cv); w.Write(amp);
            w.Write((byte)3); w.Write((ushort)2); w.Write(10f); w.Write(-10f); w.Write((ushort)0);
            w.Write((byte)4); w.Write((ushort)3); w.Write(0); w.Write(1f); w.Write(2f); w.Write(3f); w.Write((ushort)0);
            w.Write((byte)5); w.Write(new byte[20]);
            w.Write((ushort)0);
            return stream.ToArray();
        }

        /// <summary>
        /// Creates study.nmx in a new, uniquely named temp directory from the packet at pktEnd.
        /// pktEnd is advanced through ref, so a second call on the same buffer maps the next
        /// packet.
        /// </summary>
        internal static MemoryMap NewStudy(byte[] usb, ref int pktEnd)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // model has to be a variable because it is passed by ref, and whatever the constructor
            // leaves in it is ignored here.
            ModelDevice model = ModelDevice.FirstGenerationDevice;
            return new MemoryMap(Path.Combine(dir, "study.nmx"), usb, new PktClient { SerialNbr = "42" }, new PktSettings { PracticeName = "Clinic" }, ref model, ref pktEnd);
        }

        [Fact]
        public void UsbBuffer_BecomesAStudyHoldingItsAmplitudeAndCv()
        {
            // A second-generation device sends two packets in one buffer; the second starts after the first one's end.
            byte[] usb = Usb(45, 3, "15000001").Concat(Usb(50, 9, "15000001")).ToArray();
            // Both NewStudy calls share end: the first call leaves it past packet one, so the
            // second call maps packet two.
            int end = 0;
            MemoryMap first = NewStudy(usb, ref end);
            MemoryMap second = NewStudy(usb, ref end);

            Assert.Equal(new[] { 3f, 45f, 9f, 50f }, new[] { first[0].PktSwResults.AmpPkToPk, first[0].PktSwResults.CV, second[0].PktSwResults.AmpPkToPk, second[0].PktSwResults.CV });
            // After the second packet, end is the index of the buffer's last byte rather than one
            // past it.
            Assert.Equal(usb.Length - 1, end);
            ModelDevice model = ModelDevice.FirstGenerationDevice;
            // end is reset so the mapping scans from the start of the buffer again, and model
            // starts as first generation so the assertion shows that the mapping changed it.
            end = 0;
            MemoryMap.MapUsbBufferPktIndex(usb, ref model, ref end);
            Assert.Equal(ModelDevice.SecondGenerationDevice, model);
            // GetDefaultLeg parses the ASCII serial written by Usb, so the text "15000001" becomes
            // the integer 15000001.
            Assert.True(MemoryMap.GetDefaultLeg(usb, out int serial, out int lifetime, out ushort fwRev));
            Assert.Equal((15000001, 7, (ushort)0x104), (serial, lifetime, fwRev));
        }

        [Fact]
        public void Study_WrittenAndReadBack_HoldsTheSameValues()
        {
            int end = 0;
            MemoryMap map = NewStudy(Usb(45, 3), ref end);
            // The second packet sits in its own buffer, so mapping has to start again from offset
            // 0.
            end = 0;
            ModelDevice model = ModelDevice.FirstGenerationDevice;
            byte[] usb = Usb(50, 9);
            // The added test is built from the mapped packet index and reuses the first test's
            // client. It is marked right, and the first test is then marked left so GetReportTests
            // can pair the two.
            map.Add(new PktTest(MemoryMap.MapUsbBufferPktIndex(usb, ref model, ref end), usb, map[0].PktClient) { Limb = (byte)Limb.Right });
            map[0].Limb = (byte)Limb.Left;
            PktSubject subject = map.PktSubject;
            subject.FirstName = "Ann"; subject.LastName = "Lee"; subject.NPINumber = "123"; subject.Notes = "note";
            subject.DOB = new DateTime(1950, 5, 6); subject.Height = 170; subject.ClinicianInterCode = ClinicalInterpretation.MildDPN;
            map.Save(true);

            MemoryMap read = new MemoryMap(map.FilePath, false);
            Assert.Equal(new object[] { "Ann", "Lee", "123", "note", new DateTime(1950, 5, 6), 170f, ClinicalInterpretation.MildDPN, "Clinic" },
                new object[] { read.PktSubject.FirstName, read.PktSubject.LastName, read.PktSubject.NPINumber, read.PktSubject.Notes, read.PktSubject.DOB, read.PktSubject.Height, read.PktSubject.ClinicianInterCode, read.PktSettings.PracticeName });
            read.GetReportTests(out PktTest left, out PktTest right);
            Assert.Equal(new[] { 45f, 50f }, new[] { left.PktSwResults.CV, right.PktSwResults.CV });
            // The reloaded right test points back to the reloaded map, not to the map that was
            // saved.
            Assert.Same(read, right.Parent);
            // Every packet is read as written: saving the read study again gives the same bytes.
            read.Save(Path.Combine(Path.GetDirectoryName(map.FilePath), "copy.nmx"), false);
            // Comparing the bytes covers every packet, including fields that the assertions above
            // do not check.
            Assert.Equal(File.ReadAllBytes(map.FilePath), File.ReadAllBytes(read.FilePath));
        }

        [Fact]
        public void Results_FromAStudyAndNormalLimits_ShowAValueBelowTheLimit()
        {
            int end = 0;
            MemoryMap map = NewStudy(Usb(45, 3), ref end);
            map[0].Limb = (byte)Limb.Left;
            // The constants 5 and 40 become the amplitude and CV limits. The study's amp 3 falls
            // below its limit and its CV 45 lies above its limit.
            var results = new PktResults(map, new ParameterNormalLimit(true) { Constant = 5 }, new ParameterNormalLimit(true) { Constant = 40 });

            Assert.Equal(((ushort)5, (ushort)40), (results.AmpNormalLimit, results.CVNormalLimit));
            Assert.True(results.AmpLeft < results.AmpNormalLimit && results.CVLeft > results.CVNormalLimit);
            // Firmware 1 on the left: a CV limit under the constant cutoff 90 warns, though no right test resets the cutoff.
            Assert.True(results.IsWarningConstantCutoff);
            // A left test without a device packet still gives its values.
            map[0].PktDevice = null;
            Assert.Equal(45f, new PktResults(map, new ParameterNormalLimit(true), new ParameterNormalLimit(true)).CVLeft);
        }

        [Fact]
        public void OldPulsePacket_ImageReadsBack()
        {
            // Revision 1: id, size 16, revision, reporter serial, test date, study id "A", checksum (not checked).
            byte[] old = { 0xFD, 16, 0, 1, 1, 0, 0, 0, 2, 0, 0, 0, 1, (byte)'A', 0, 0 };
            // The old packet is parsed and then its Image is parsed again, so matching fields show
            // that Image writes the old layout back.
            var pulse = new PktPulse(new PktPulse(old, 0).Image, 0);
            Assert.Equal((1, 2, "A"), (pulse.ReporterSerialNbr, pulse.TestDate, pulse.StudyMapInstanceId));
        }

        [Fact]
        public void TruncatedOrCorruptFile_IsRefused()
        {
            int end = 0;
            MemoryMap map = NewStudy(Usb(45, 3), ref end);
            // The saved file is then damaged in two separate ways.
            map.Save(false);
            byte[] bytes = File.ReadAllBytes(map.FilePath);
            // Dropping the last 10 bytes leaves no CRC packet that the reader can find, which
            // gives FileNoCRCPacketException.
            File.WriteAllBytes(map.FilePath, bytes.Take(bytes.Length - 10).ToArray());
            Assert.Throws<FileNoCRCPacketException>(() => new MemoryMap(map.FilePath, false));
            // Flipping one byte of the full-length file keeps the CRC packet but breaks the match,
            // which surfaces as a plain Exception.
            bytes[20] ^= 0xFF;
            File.WriteAllBytes(map.FilePath, bytes);
            Assert.StartsWith("Crc value found", Assert.Throws<Exception>(() => new MemoryMap(map.FilePath, false)).Message);
            // A results packet (at index 4) whose own CRC is wrong: the message names the index and the cause.
            byte[] packet = new byte[4].Concat(new PktSwResults { AmpPkToPk = 3, CV = 45, VoltageSamples = new float[10] }.Packet).ToArray();
            packet[packet.Length - 1] ^= 0xFF;
            Assert.Equal("SW Waveform results packet error at Index: 4: Crc value of the packet does not match its contents",
                Assert.Throws<Exception>(() => new PktSwResults(packet, 4, 1f)).Message);
        }
    }
}
