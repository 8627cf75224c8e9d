/*
 * Decodes a raw USB byte buffer from a device into a flat list of labelled rows, shows them in a
 * data grid, and can export them as text or CSV, or export the raw buffer as binary. When the
 * window loads, MemoryMap.MapUsbBufferPktIndex returns the start offset of each section.
 * RenderPacket then calls one Populate method per section, and each method reads values at
 * increasing offsets and appends PacketField rows to packetMap. The Test section must be decoded
 * before StimCycle, because it stores the stimulus count that sets how many times the stim-cycle
 * loop runs. The revision byte at buffer offset 3 decides where the good and bad test counts are
 * read from. A second packet is decoded into the same list when the first decode reports a second
 * generation device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using File = System.IO.File;
using Path = System.IO.Path;
using DataGrid = System.Windows.Controls.DataGrid;

using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

using System.Windows.Forms;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PopupPacketViewer.xaml
    /// </summary>
    public partial class PopupPacketViewer : Window
    {
        /// <summary>
        /// Pads absolute buffer offsets to five digits for the Index column, e.g. offset 45 becomes
        /// "00045", so rows sort and align as text.
        /// </summary>
        private const string INDEX_FORMAT = "00000";
        /// <summary>
        /// Text put in the Field column of the first row of every section, the row that shows the
        /// section's id byte.
        /// </summary>
        private const string FIELD_ID = "Id";
        /// <summary>
        /// Lower-case hex without padding, e.g. byte 10 shows as "a" and byte 0x1F as "1f".
        /// </summary>
        private const string HEXADECIMAL_FORMAT = "x";
        /// <summary>
        /// Pads a parsed serial number back to eight digits, e.g. 12345 shows as "00012345".
        /// </summary>
        private const string SERIAL_NUMBER_FORMAT = "00000000";
        /// <summary>
        /// Two decimal places, e.g. a float of 36.456 shows as "36.46"; the decimal separator
        /// follows the current culture.
        /// </summary>
        private const string TEMPERATURE_FORMAT = "0.00";
        /// <summary>
        /// Four decimal places for each 4-byte float waveform sample.
        /// </summary>
        private const string SAMPLE_VALUE_FORMAT = "0.0000";
        private const int ARRAY_INDEXING_ALIGNMENT = 1;
        /// <summary>
        /// Offset of the memory map revision byte (product section at the buffer start): 16 or 17 and up.
        /// </summary>
        private const int PKT_LEN = 3;
        /// <summary>
        /// Buffer being decoded. Every Populate method reads from it using absolute offsets, and
        /// the binary export writes it out unchanged.
        /// </summary>
        private byte[] usbBuffer;
        /// <summary>
        /// Rows shown in the grid and exported, in the order the Populate methods append them; rows
        /// from a second packet follow those of the first.
        /// </summary>
        private List<PacketField> packetMap = new List<PacketField>();
        /// <summary>
        /// Total stimulus count read by PopulatePktTest and used by PopulatePktStimCycle as its
        /// loop count, so it carries state between the two calls and is overwritten when a second
        /// packet is decoded.
        /// </summary>
        private ushort stimCount;

        /// <summary>
        /// Takes the buffer to be decoded; nothing is parsed until the window raises Loaded.
        /// </summary>
        public PopupPacketViewer(byte[] usbBuffer)
        {
            InitializeComponent();

            // Stores the array reference, so changes made by the caller to the same array before
            // Loaded fires show up in the decode.
            this.usbBuffer = usbBuffer;

            // Decoding is deferred to Loaded, so the grid is filled once the window has loaded.
            this.Loaded += PopupPacketViewer_Loaded;
        }

        /// <summary>
        /// Decoding starts with ModelDevice.FirstGenerationDevice as the model passed in, and pktStart at 0,
        /// the start of the buffer.
        /// </summary>
        private void PopupPacketViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The model and start offset are passed by ref, so after the call they hold whatever
            // the first decode reported and where the next packet would begin.
            ModelDevice modelDevice = ModelDevice.FirstGenerationDevice;
            int pktStart = 0;
            // Returns a table of section start offsets indexed by the UsbPacketIndex values that
            // RenderPacket reads.
            int[] pktIdx = MemoryMap.MapUsbBufferPktIndex(usbBuffer, ref modelDevice, ref pktStart);

            // Appends the first packet's rows to packetMap before any second packet, so the grid
            // lists them first.
            RenderPacket(pktIdx);

            // The same modelDevice and pktStart variables go into the second call, so whatever the
            // first call left in them is where it starts. A second packet is decoded only when the
            // device is reported as SecondGenerationDevice and bytes remain past pktStart + 1.
            if ((modelDevice == ModelDevice.SecondGenerationDevice) && (usbBuffer.Length > (pktStart + 1)))
            {
                pktIdx = MemoryMap.MapUsbBufferPktIndex(usbBuffer, ref modelDevice, ref pktStart);

                RenderPacket(pktIdx);
            }

            // Bound only after every row is added: a List<T> raises no change notifications, so
            // rows added after this assignment would not appear without a refresh.
            dgPacket.ItemsSource = packetMap;
        }

        /// <summary>
        /// Turns one packet's offset table into rows by calling each section decoder in a fixed
        /// order. PopulatePktTest must run before PopulatePktStimCycle, because it sets stimCount.
        /// </summary>
        private void RenderPacket(int[] idxPktIds)
        {
            // Each entry of idxPktIds is an absolute offset into usbBuffer; the enum value is cast
            // to int to select the entry.
            PopulatePktProduct(idxPktIds[(int)UsbPacketIndex.Product]);
            PopulatePktDevice(idxPktIds[(int)UsbPacketIndex.Device]);
            PopulatePktTest(idxPktIds[(int)UsbPacketIndex.Test]);
            // The Noise and SNAP decoders skip their section when they are given offset 0.
            PopulatePktNoise(idxPktIds[(int)UsbPacketIndex.Noise]);
            PopulatePktSNAP(idxPktIds[(int)UsbPacketIndex.Swave]);
            PopulatePktStimCycle(idxPktIds[(int)UsbPacketIndex.StimCycle]);
            // The revision byte is always read from buffer offset 3, so the first packet's
            // revision decides this for the second packet too. At revision 17 or above the test
            // counts come from the Odometers section; at exactly 16 they are inside the Test
            // section; below 16 neither source is shown.
            if (usbBuffer[PKT_LEN] >= 17)
                PopulatePktOdometers(idxPktIds[(int)UsbPacketIndex.Odometers]);
        }

        /// <summary>
        /// Emits four single-byte rows at offsets 0 to 3 of the Product section (id, product,
        /// model, revision), all shown in hex. Only the id row carries the section name, so the
        /// grid reads like a heading with field rows beneath it.
        /// </summary>
        public void PopulatePktProduct(int pktIdx)
        {
            int pos = 0;
            PacketField packetField = new PacketField();

            packetField.Index = pktIdx.ToString(INDEX_FORMAT);
            packetField.Name = this.FindResource("m_Product").ToString();
            packetField.Field = FIELD_ID;
            packetField.Position = pos.ToString();
            // The post-increment reads the byte at the current offset and then moves pos on, so
            // the following Index and Position values refer to the next byte.
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            // Index is the absolute buffer offset and Position is the offset within the section,
            // e.g. pktIdx 0 and pos 1 give Index "00001" and Position "1".
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_Product").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_Model").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_MemoryMapRev").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);            
        }

        /// <summary>
        /// Emits five single-byte hex rows at section offsets 0 to 4, followed by an 8-byte serial
        /// number that starts at offset 5.
        /// </summary>
        public void PopulatePktDevice(int pktIdx)
        {
            int pos = 0;
            PacketField packetField = new PacketField();

            packetField.Index = pktIdx.ToString(INDEX_FORMAT);
            packetField.Name = this.FindResource("m_Device").ToString();
            packetField.Field = FIELD_ID;
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_HwRevMajor").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_HwRevMinor").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_FwRevMajor").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_HwRevMinor").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Name = string.Empty;
            packetField.Field = this.FindResource("m_SerialNumber").ToString();
            packetField.Position = pos.ToString();

            // Each of the 8 bytes becomes the character with that code, e.g. bytes 0x30 to 0x39
            // become the digits "0" to "9".
            string serialNumber = string.Empty;
            int devSerialNumber;

            for (int cnt = 0; cnt < 8; cnt++)
            {
                // Reads offsets pos through pos+7; pos itself is not advanced past the serial
                // number, because the section has no further fields.
                serialNumber += Convert.ToChar(usbBuffer[pktIdx + pos + cnt]).ToString();
            }

            // Text that does not parse as an int, e.g. "AB123456", is shown raw with a not-valid
            // message appended instead of being dropped.
            if (int.TryParse(serialNumber, out devSerialNumber) == false)
            {
                packetField.Value = serialNumber + " - " + this.FindResource("m_DeviceSerialNumberNotValid").ToString();
            }
            else
            {
                // A parsed value is padded back to eight digits, so "00012345" shows unchanged
                // while " 1234567", which parses with its space, shows as "01234567".
                packetField.Value = devSerialNumber.ToString(SERIAL_NUMBER_FORMAT);
            }

            packetMap.Add(packetField);            
        }

        /// <summary>
        /// Decodes the Test section at fixed offsets: id at 0, test status at 1, sweep status at 2,
        /// then 16-bit values at 3 to 17, temperature floats at 19 and 23, conduction velocity at
        /// 27 and amplitude at 29. At revision 16 only, good and bad counts follow at 31 and 33.
        /// </summary>
        public void PopulatePktTest(int pktIdx)
        {
            int pos = 0;
            PacketField packetField = new PacketField();

            packetField.Index = pktIdx.ToString(INDEX_FORMAT);
            packetField.Name = this.FindResource("m_Test").ToString();
            packetField.Field = FIELD_ID;
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_TestStatus").ToString();
            packetField.Position = pos.ToString();
            // Test status is shown in decimal while its neighbours are shown in hex.
            packetField.Value = usbBuffer[pktIdx + pos++].ToString();
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_SweepStatus").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_NumberSweepStims").ToString();
            packetField.Position = pos.ToString();
            // BitConverter reads two bytes in the machine's byte order, which is little-endian on
            // x86 and x64, so bytes 0x34 0x12 give 4660.
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_StimCurrent").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_FinalChannel").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_RequestedNumberStims").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_TotalStims").ToString();
            packetField.Position = pos.ToString();
            // Kept in a field as well as shown, because PopulatePktStimCycle later reads this
            // count to decide how many cycle records to decode.
            stimCount = BitConverter.ToUInt16(usbBuffer, pktIdx + pos);
            packetField.Value = stimCount.ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_OnsetIndex").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_NegPeakIndex").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_PosPeakIndex").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_MedianTemperature").ToString();
            packetField.Position = pos.ToString();
            // Four bytes are read as an IEEE single-precision float, so pos moves on by 4 rather
            // than 2.
            packetField.Value = BitConverter.ToSingle(usbBuffer, pktIdx + pos).ToString(TEMPERATURE_FORMAT);
            pos += 4;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_TemperatureDeviation").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToSingle(usbBuffer, pktIdx + pos).ToString(TEMPERATURE_FORMAT);
            pos += 4;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_ConductionVelocityName").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_Amplitude").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);

            // Checks the same revision byte that RenderPacket uses. Only revision 16 stores these
            // counters here; newer revisions hold them in the Odometers section instead.
            if (usbBuffer[PKT_LEN] == 16)
            {
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Name = string.Empty;
                packetField.Field = this.FindResource("m_NumberGoodTests").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Name = string.Empty;
                packetField.Field = this.FindResource("m_NumberBadTests").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
            }
        }

        /// <summary>
        /// Called only at revision 17 or above. It emits the id byte at offset 0 and four 16-bit
        /// counters at offsets 1, 3, 5 and 7.
        /// </summary>
        public void PopulatePktOdometers(int pktIdx)
        {
            int pos = 0;
            PacketField packetField = new PacketField();

            packetField.Index = pktIdx.ToString(INDEX_FORMAT);
            packetField.Name = this.FindResource("m_Odometers").ToString();
            packetField.Field = FIELD_ID;
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_NumberGoodTests").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_NumberBadTests").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
            packetField.Field = this.FindResource("m_NoDRs").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
            packetField = new PacketField();
            packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);            
            packetField.Field = this.FindResource("m_NoNDRs").ToString();
            packetField.Position = pos.ToString();
            packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
            pos += 2;
            packetMap.Add(packetField);
        }

        /// <summary>
        /// Decodes the noise waveform: the id byte, a 16-bit sample count at offset 1, then the
        /// samples and CRC, which start at offset 3.
        /// </summary>
        public void PopulatePktNoise(int pktIdx)
        {
            // An offset of 0 means the section is skipped and adds no rows, so a section cannot be
            // decoded from buffer offset 0 here.
            if (pktIdx > 0)
            {
                int pos = 0;
                PacketField packetField = new PacketField();

                packetField.Index = pktIdx.ToString(INDEX_FORMAT);
                packetField.Name = this.FindResource("m_NoiseWave").ToString();
                packetField.Field = FIELD_ID;
                packetField.Position = pos.ToString();
                packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_NumberSamples").ToString();
                packetField.Position = pos.ToString();
                ushort nbrSamples = BitConverter.ToUInt16(usbBuffer, pktIdx + pos);
                packetField.Value = nbrSamples.ToString();
                pos += 2;
                packetMap.Add(packetField);

                // Passes the offset just past the header, 3 here, so the first sample row starts
                // there.
                PopulateNbrSamples(nbrSamples, pktIdx, pos);
            }
        }

        /// <summary>
        /// Decodes the SNAP waveform: id, sample count, waveform status and waveform source, with
        /// the header ending at offset 7, where the samples begin.
        /// </summary>
        public void PopulatePktSNAP(int pktIdx)
        {
            if (pktIdx > 0)
            {
                int pos = 0;
                PacketField packetField = new PacketField();

                packetField.Index = pktIdx.ToString(INDEX_FORMAT);
                packetField.Name = this.FindResource("m_SNAP").ToString();
                packetField.Field = FIELD_ID;
                packetField.Position = pos.ToString();
                packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_NumberSamples").ToString();
                packetField.Position = pos.ToString();
                ushort nbrSamples = BitConverter.ToUInt16(usbBuffer, pktIdx + pos);
                packetField.Value = nbrSamples.ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_WaveformStatus").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_WaveformSource").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);

                // The header is 7 bytes, so with 3 samples the samples sit at offsets 7, 11 and 15
                // and the CRC at 19.
                PopulateNbrSamples(nbrSamples, pktIdx, pos);
            }
        }

        /// <summary>
        /// Appends one 4-byte float row per sample, starting at pos, then one 16-bit CRC row. pos
        /// is passed by value, so the caller's offset is not changed.
        /// </summary>
        private void PopulateNbrSamples(ushort nbrSamples, int pktIdx, int pos)
        {
            // A count of 0 adds no sample rows and no CRC row, so the CRC is only shown when
            // samples exist.
            if (nbrSamples > 0)
            {
                for (int i = 0; i < nbrSamples; i++)
                {
                    // Sample i lies at section offset pos + 4*i, and its label is the resource
                    // text followed by " - i".
                    packetMap.Add(new PacketField()
                    {
                        Index = (pktIdx + pos).ToString(INDEX_FORMAT),
                        Field = string.Format(this.FindResource("m_Sample").ToString() + " - {0}", i),
                        Position = pos.ToString(),
                        Value = BitConverter.ToSingle(usbBuffer, pktIdx + pos).ToString(SAMPLE_VALUE_FORMAT)
                    });
                    pos += 4;
                }
                // The CRC directly follows the last sample, e.g. noise with 2 samples has samples
                // at 3 and 7 and the CRC at 11.
                packetMap.Add(new PacketField()
                {
                    Index = (pktIdx + pos).ToString(INDEX_FORMAT),
                    Field = this.FindResource("m_CRC").ToString(),
                    Position = pos.ToString(),
                    Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString()
                });
                pos += 2;
            }
        }

        /// <summary>
        /// Emits the id byte and then stimCount records of five 16-bit fields each, 10 bytes per
        /// record, so record i starts at section offset 1 + 10*i.
        /// </summary>
        public void PopulatePktStimCycle(int pktIdx)
        {
            int pos = 0;
            PacketField packetField = new PacketField();

            packetField.Index = pktIdx.ToString(INDEX_FORMAT);
            packetField.Name = this.FindResource("m_StimCycle").ToString();
            packetField.Field = FIELD_ID;
            packetField.Position = pos.ToString();
            packetField.Value = usbBuffer[pktIdx + pos++].ToString(HEXADECIMAL_FORMAT);
            packetMap.Add(packetField);

            // stimCount must already hold the value from PopulatePktTest; a count of 0 gives only
            // the id row, and with a count of 2 the records span offsets 1 to 20.
            for (int i = 0; i < stimCount; i++)
            {
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                // Only the first row of each record carries a name, such as "<StimCycle> - 0",
                // which groups its five fields in the grid.
                packetField.Name = string.Format("{0} - {1}", this.FindResource("m_StimCycle").ToString(), i);
                packetField.Field = this.FindResource("m_RequestedStims").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_DeliveredStims").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_AcqChannel").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_Status").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
                packetField = new PacketField();
                packetField.Index = (pktIdx + pos).ToString(INDEX_FORMAT);
                packetField.Field = this.FindResource("m_Type").ToString();
                packetField.Position = pos.ToString();
                packetField.Value = BitConverter.ToUInt16(usbBuffer, pktIdx + pos).ToString();
                pos += 2;
                packetMap.Add(packetField);
            }
        }

        /// <summary>
        /// Lets the user pick a file and then chooses a format from its extension: ".txt" gives
        /// labelled lines, ".csv" gives comma-separated rows, and any other name gets the raw
        /// buffer bytes.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlgFileSave = new SaveFileDialog();

            // Initialize SaveFileDialog
            dlgFileSave.Filter = string.Format("{0}", this.FindResource("m_NmxFiles"))
                                    + string.Format("|{0}", this.FindResource("m_AttributeDialogFilterTxt"))
                                    + string.Format("|{0}", this.FindResource("m_AttributeDialogFilterCsv"))
                                    + string.Format("|{0}", this.FindResource("m_AttributeDialogFilterAll"));

            // The filter index counts from 1, so the first filter entry is preselected.
            dlgFileSave.FilterIndex = 1;

            if (dlgFileSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An OK result with an empty name writes nothing.
                if (dlgFileSave.FileName.Length > 0)
                {
                    string selectedFileName = dlgFileSave.FileName;

                    try
                    {
                        // An existing file is removed first. The binary branch opens with
                        // FileMode.CreateNew, which throws if the file is still there.
                        if (FileHelper.CheckFileExists(selectedFileName, null) == true)
                        {
                            File.Delete(selectedFileName);
                        }

                        // EndsWith here is case-sensitive, so a name such as "x.TXT" falls through
                        // to the binary export.
                        if (selectedFileName.EndsWith(".txt"))
                        {
                            // Save contents in .txt flat file
                            using (TextWriter sw = new StreamWriter(selectedFileName))
                            {
                                // Starts with a header line holding the current local time and a
                                // blank line; each row then becomes one tab-separated line of
                                // labelled values.
                                sw.WriteLine(string.Format("Reporter: DPNCheck Memory Map {0}{1}", DateTime.Now, Environment.NewLine));

                                foreach (PacketField value in packetMap)
                                {
                                    sw.Write(string.Format("{0}: {1}", this.FindResource("m_MapIndex"), value.Index));
                                    sw.Write(string.Format("\t{0}: {1}", this.FindResource("m_Name"), value.Name));
                                    sw.Write(string.Format("\t{0}: {1}", this.FindResource("m_Field"), value.Field));
                                    sw.WriteLine(string.Format("\t{0}: {1}", this.FindResource("m_Value"), value.Value));
                                }
                            }
                        }
                        else if (selectedFileName.EndsWith(".csv"))
                        {
                            // Save contents in .csv flat file
                            using (StreamWriter sw = new StreamWriter(File.Open(selectedFileName, FileMode.Create), UnicodeEncoding.Unicode))
                            {
                                // The CSV is written as UTF-16 (UnicodeEncoding.Unicode), unlike
                                // the text export, which uses StreamWriter's default UTF-8. Each
                                // line, header included, ends with a trailing comma.
                                sw.WriteLine(string.Format("{0},{1},{2},{3},", this.FindResource("m_MapIndex"),
                                    this.FindResource("m_Name"), this.FindResource("m_Field"), this.FindResource("m_Value")));

                                foreach (PacketField value in packetMap)
                                {
                                    // Values are joined without quoting, in the same column order
                                    // as the header.
                                    sw.WriteLine(value.Index + "," + value.Name + "," + value.Field + "," + value.Value + ",");
                                }
                            }
                        }
                        else
                        {
                            // Save packet buffer in .dat binary file
                            using (FileStream fs = new FileStream(selectedFileName, FileMode.CreateNew))
                            {
                                // Writes the bytes of usbBuffer as they are, with no length
                                // prefix, so the file is exactly the buffer.
                                using (BinaryWriter bw = new BinaryWriter(fs))
                                {
                                    bw.Write(usbBuffer);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure from delete, open or write is shown in an error dialog with
                        // the exception message, and the viewer stays open.
                        new PopupInformation(string.Format(this.FindResource("m_WriteMemoryMapFileFailed").ToString() + " - {0}", ex.Message),
                                        this.FindResource("m_MemoryMapViewer_Title").ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Setting DialogResult requires the window to have been opened with ShowDialog, and true
        /// is returned to the caller of ShowDialog.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns false to the caller of ShowDialog; export, if any, has already been written and
        /// is not undone.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
