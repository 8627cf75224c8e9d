using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Renrerio.ClassLibrary.SLPacketLib.Exceptions;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// A study file (.nmx): the study packets and the list of tests.
    /// File layout (written by Save, read by the constructors):
    ///   product packet (always first: its map revision steers every later reader),
    ///   settings, subject, treatment, review results and results packets (those present),
    ///   each test packet followed by its own sub-packets (PktTest.Packet),
    ///   a CRC packet: id 0x1D and the 16-bit byte sum of every byte before it (as TestPulse).
    /// Top-level packets are read by id, in any order after the product packet.
    /// A USB device buffer is a row of sections (UsbPacketIndex gives their ids) ended by a
    /// 16-bit byte sum; a second-generation device may send a second such packet behind it.
    /// </summary>
    public class MemoryMap : List<PktTest>
    {
        /// <summary>Newest map revision read by PktProduct; Save writes this one.</summary>
        private const byte CurrentMapRevNbr = 0x13;

        /// <summary>Revision the packet readers and writers follow; the loader sets it from the product packet.</summary>
        public static byte MapRevNbr { get; private set; } = CurrentMapRevNbr;
        public static string Practice { get; set; }
        public static bool IsTemperatureCompensationEnable { get; set; }

        public PktProduct PktProduct { get; set; }
        public PktSubject PktSubject { get; set; } = new PktSubject();
        public PktSettings PktSettings { get; set; }
        public PktTreatment PktTreatment { get; set; }
        public PktReviewResults PktReviewResults { get; set; }
        public PktResults PktResults { get; set; }

        /// <summary>The file the map was read from or last saved to.</summary>
        public string FilePath { get; private set; }
        public string CurrentPath { get { return FilePath; } }
        public string FileName { get { return Path.GetFileName(FilePath); } }

        /// <summary>The product packet's study id; a map without one goes by its file name.</summary>
        public string MapInstanceId
        {
            get { return PktProduct?.MapId != null ? Encoding.ASCII.GetString(PktProduct.MapId) : Path.GetFileNameWithoutExtension(FilePath); }
        }

        /// <summary>Time of the first test; DateTime.MinValue for a map without tests.</summary>
        public DateTime StudyDate { get { return Count > 0 ? UnixUtcTime.ToLocalTime(this[0].TestDateTime) : DateTime.MinValue; } }

        /// <summary>Completed studies are the ones kept in the archive store (folder "...archive").</summary>
        public bool IsCompleted { get { return Path.GetDirectoryName(FilePath).EndsWith("archive", StringComparison.OrdinalIgnoreCase); } }

        public MemoryMap(FileInfo fileInfo, bool lockFile) : this(fileInfo.FullName, lockFile) { }

        /// <summary>Reads a study file; lockFile keeps others from opening it while it is read.</summary>
        public MemoryMap(string path, bool lockFile)
        {
            FilePath = path;
            if (!File.Exists(path))
                throw new FileNotFoundException(string.Format(Language.s_SLMemoryMapNotFound, path), path);
            byte[] buffer;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, lockFile ? FileShare.None : FileShare.ReadWrite))
            {
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
            }
            Parse(buffer);
        }

        /// <summary>A new study at path holding the test in the USB buffer's packet that starts after pktEnd.</summary>
        public MemoryMap(string path, byte[] usbBuffer, PktClient pktClient, PktSettings pktSettings, ref ModelDevice modelDevice, ref int pktEnd)
        {
            FilePath = path;
            int[] idx = MapUsbBufferPktIndex(usbBuffer, ref modelDevice, ref pktEnd);
            PktProduct = new PktProduct(idx[(int)UsbPacketIndex.Product], usbBuffer) { MapId = Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N")) };
            PktSettings = pktSettings ?? new PktSettings();
            Add(new PktTest(idx, usbBuffer, pktClient) { Parent = this });
        }

        /// <summary>Reads the packets of a study file image; unexpectedPacketErrorMsg formats an unknown packet id (id, index, tests read).</summary>
        internal void Parse(byte[] buffer, string unexpectedPacketErrorMsg = null)
        {
            int end = buffer.Length - (int)PktSizes.CrcPkt;
            if (end < 0 || buffer[end] != (byte)PacketIds.CrcPkt)
                throw new FileNoCRCPacketException();
            ushort crc = BitConverter.ToUInt16(buffer, end + 1), sum = ByteSum(buffer, end);
            if (crc != sum)
                throw new Exception(string.Format(Language.s_FileCRCError, crc, sum));

            CheckSize(buffer, 0, end);
            PktProduct = new PktProduct(buffer, 0);
            MapRevNbr = PktProduct.MapRev;
            for (int index = PktProduct.PacketSize; index < end;)
            {
                int size = CheckSize(buffer, index, end);
                switch ((PacketIds)buffer[index])
                {
                    case PacketIds.SettingsPkt: PktSettings = new PktSettings(buffer, index); break;
                    case PacketIds.SubjectPkt: PktSubject = new PktSubject(buffer, index); break;
                    case PacketIds.TreatmentPkt: PktTreatment = new PktTreatment(buffer, index); break;
                    case PacketIds.ResultsPkt: PktResults = new PktResults(buffer, index); break;
                    case PacketIds.ReviewResponsePkt:
                        PktReviewResults = new PktReviewResults(buffer, index);
                        if (PktReviewResults.Exception != null) throw PktReviewResults.Exception;
                        break;
                    case PacketIds.TestPkt:
                        var test = new PktTest(buffer, index) { Parent = this };
                        size = test.PacketSize;
                        Add(test);
                        break;
                    default:
                        throw new Exception(string.Format(unexpectedPacketErrorMsg ?? Language.s_UnexpectedPaketIdentifier, buffer[index], index, Count));
                }
                index += size;
            }
        }

        /// <summary>Size of the packet at index; throws when it runs past end.</summary>
        private static int CheckSize(byte[] buffer, int index, int end)
        {
            int size = index + 3 <= end ? GetPacketSize(buffer, index) : 0;
            if (size < 3 || index + size > end)
                throw new Exception(Language.s_TruncatedDataStream);
            return size;
        }

        private static ushort ByteSum(byte[] buffer, int count)
        {
            ushort sum = 0;
            for (int i = 0; i < count; i++) sum += buffer[i];
            return sum;
        }

        public void Save(bool isLockOwner)
        {
            Save(FilePath, isLockOwner);
        }

        /// <summary>Writes the study to path at the current map revision; isLockOwner keeps others out while it is written.</summary>
        public void Save(string path, bool isLockOwner)
        {
            try
            {
                byte[] image = ToBytes(CurrentMapRevNbr);
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, isLockOwner ? FileShare.None : FileShare.ReadWrite))
                    stream.Write(image, 0, image.Length);
                FilePath = path;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(Language.s_WriteMemoryMapFile, exc.Message), exc);
            }
        }

        /// <summary>The file image (layout above) at the given map revision, which the packet writers follow.</summary>
        internal byte[] ToBytes(byte mapRevNbr)
        {
            MapRevNbr = mapRevNbr;
            var packets = new List<byte[]> { PktProduct.Packet };
            if (PktSettings != null) packets.Add(PktSettings.Packet);
            if (PktSubject != null) packets.Add(PktSubject.Packet);
            if (PktTreatment != null) packets.Add(PktTreatment.Packet);
            if (PktReviewResults != null) packets.Add(PktReviewResults.Packet);
            if (PktResults != null) packets.Add(PktResults.Packet);
            packets.AddRange(this.Select(test => test.Packet));
            byte[] image = new byte[packets.Sum(p => p.Length) + (int)PktSizes.CrcPkt];
            int index = 0;
            foreach (byte[] packet in packets)
                index += CopyBytes(image, index, packet);
            image[index] = (byte)PacketIds.CrcPkt;
            CopyBytes(image, index + 1, BitConverter.GetBytes(ByteSum(image, index)));
            return image;
        }

        /// <summary>The latest test with results on each limb.</summary>
        public void GetReportTests(out PktTest left, out PktTest right)
        {
            left = LatestTest(DataContracts.Limb.Left);
            right = LatestTest(DataContracts.Limb.Right);
        }

        private PktTest LatestTest(DataContracts.Limb limb)
        {
            return this.Where(test => test.Limb == (byte)limb && test.PktSwResults != null).OrderBy(test => test.TestDateTime).LastOrDefault();
        }

        public static ushort GetPacketSize(byte[] buffer, int index)
        {
            return BitConverter.ToUInt16(buffer, index + 1);
        }

        public static int CopyBytes(byte[] dest, int index, byte[] source)
        {
            Buffer.BlockCopy(source, 0, dest, index, source.Length);
            return source.Length;
        }

        /// <summary>UTF-16 (little-endian) bytes of the text; null stays null.</summary>
        public static byte[] ConvertStringField(string value)
        {
            return value == null ? null : Encoding.Unicode.GetBytes(value);
        }

        /// <summary>
        /// Offsets of the sections of one USB packet, indexed by UsbPacketIndex (0 = absent). The
        /// packet starts at 0, or after pktEnd when a previous packet ended there. Each section
        /// starts with its id (= its UsbPacketIndex); the stim cycle section is the last one and
        /// the 2-byte sum follows it; pktEnd returns the index of the sum's last byte. A serial
        /// number starting with "15" marks a second-generation device (as PktDevice.GetGenDevice).
        /// </summary>
        public static int[] MapUsbBufferPktIndex(byte[] usbBuffer, ref ModelDevice modelDevice, ref int pktEnd)
        {
            int start = pktEnd == 0 ? 0 : pktEnd + 1;
            int[] idx = new int[(int)UsbPacketIndex.Odometers + 1];
            bool[] found = new bool[idx.Length];
            int index = start;
            try
            {
                while (true)
                {
                    byte id = usbBuffer[index];
                    if (id >= idx.Length)
                        throw new Exception(string.Format(Language.s_UnexpectedPaketIdentifier, id, index, start));
                    if (found[id])
                        throw new Exception(new[] { Language.s_MultipleProductPakets, Language.s_MultipleSLPackets, Language.s_MultipleTestPackets,
                            Language.s_MultipleNoiseWavePackets, Language.s_MultipleSNAPPackets, Language.s_MultipleStimCyclePackets, Language.s_MultipleOdometersPackets }[id]);
                    found[id] = true;
                    idx[id] = index;
                    if (id == (int)UsbPacketIndex.StimCycle && !found[(int)UsbPacketIndex.Test])
                        throw new Exception(Language.s_MissingPacketIds);
                    index += UsbSectionSize(usbBuffer, index, idx[(int)UsbPacketIndex.Test], start);
                    if (id == (int)UsbPacketIndex.StimCycle) break;
                }
                if (found.Take((int)UsbPacketIndex.Odometers).Contains(false))
                    throw new Exception(Language.s_MissingPacketIds);
                if (index + 1 >= usbBuffer.Length)
                    throw new Exception(Language.s_TruncatedDataStream);
            }
            catch (IndexOutOfRangeException)
            {
                throw new Exception(Language.s_TruncatedDataStream);
            }
            catch (ArgumentException)
            {
                throw new Exception(Language.s_TruncatedDataStream);
            }
            pktEnd = index + 1;
            int device = idx[(int)UsbPacketIndex.Device] + 5;
            modelDevice = usbBuffer[device] == '1' && usbBuffer[device + 1] == '5' ? ModelDevice.SecondGenerationDevice : ModelDevice.FirstGenerationDevice;
            return idx;
        }

        /// <summary>
        /// Section sizes as PktProduct, PktDevice, PktTest, PktNoise, PktSwResults and
        /// PktStimCycle read them: the test section holds 4 more bytes (two counters) when byte 3
        /// of the product section is 0, as PktTest reads it; waveforms end in a 2-byte sum when
        /// they hold samples.
        /// </summary>
        private static int UsbSectionSize(byte[] usb, int index, int test, int start)
        {
            switch ((UsbPacketIndex)usb[index])
            {
                case UsbPacketIndex.Product: return 4;
                case UsbPacketIndex.Device: return 13;
                case UsbPacketIndex.Test: return usb[start + 3] > 0 ? 31 : 35;
                case UsbPacketIndex.Noise: return WaveSize(usb, index, 3);
                case UsbPacketIndex.Swave: return WaveSize(usb, index, 7);
                case UsbPacketIndex.StimCycle: return 1 + 10 * BitConverter.ToUInt16(usb, test + 11);
                default: return 9;
            }
        }

        private static int WaveSize(byte[] usb, int index, int header)
        {
            int samples = BitConverter.ToUInt16(usb, index + 1);
            return header + (samples > 0 ? samples * 4 + 2 : 0);
        }

        /// <summary>
        /// Device serial number, lifetime test number and firmware revision (major * 256 + minor)
        /// of the first packet in the USB buffer. The buffer carries no limb; the default is the
        /// left leg for an odd lifetime test number, so a device's tests alternate left, right.
        /// </summary>
        public static bool GetDefaultLeg(byte[] usbBuffer, out int serialNbr, out int lifetimeTestNbr, out ushort fwRevNbr)
        {
            ModelDevice modelDevice = ModelDevice.FirstGenerationDevice;
            int pktEnd = 0;
            PktDevice device = new PktTest(MapUsbBufferPktIndex(usbBuffer, ref modelDevice, ref pktEnd), usbBuffer, new PktClient()).PktDevice;
            serialNbr = int.Parse(device.SerialNbr);
            lifetimeTestNbr = device.LifeTimeTestOrdinal;
            fwRevNbr = (ushort)((device.FwRevMajor << 8) | device.FwRevMinor);
            return lifetimeTestNbr % 2 == 1;
        }
    }
}
