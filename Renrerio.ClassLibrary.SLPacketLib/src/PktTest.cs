/*
 * Builds a test record together with its attached client, device, location, noise, SwResults and
 * stim cycle packets, either by parsing a memory map buffer or from a USB buffer whose block
 * offsets are given in idxPktIds. The memory map constructor reads the header and then walks the
 * packets that follow it. Packet writes the header and those packets back into one array that the
 * same constructor can read. PulsePacket writes a shorter fixed layout that matches the USB test
 * block, and WaveResultStatus rates the result from the test status, the device firmware revision
 * and the peak-to-peak amplitude.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktTest {
        #region Declarations

        /// <summary>
        /// When built from USB this is the header size only; when parsed it is the header size plus
        /// every attached packet the parsing loop consumed.
        /// </summary>
        private Int32 pktSize;
        private PktClient pktClient;
        private PktDevice pktDevice;
        private PktLocation pktLocation;
        private PktNoise pktNoise;
        private PktSwResults pktSwResults;
        /// <summary>
        /// Holds stim cycles in the order they were parsed or loaded; Packet writes them last, in
        /// that order.
        /// </summary>
        private List<PktStimCycle> stimCycles;

        /// <summary>
        /// Written at byte 0 of PulsePacket in place of a PacketIds value.
        /// </summary>
        public const byte PULSETESTPACKETID = 2;

        /// <summary>
        /// Both data constructors set this together with Limb; Limb can be changed later without
        /// changing it.
        /// </summary>
        internal byte LimbValue;

        #endregion

        #region Properties
        public byte PktId { get; set; }
        public Int32 MapIndex { get; set; }
        public Int32 PacketSize { get { return this.pktSize; } }

        public Exception Exception { get; set; }

        public byte Limb { get; set; }
        public byte Nerve { get; set; }
        public byte TestType { get; set; }
        public UInt16 StimuliCountRequested { get; set; }
        public UInt16 StimuliCount { get; set; }
        public Single StimCurrent { get; set; }
        public TestStatus TestStatus { get; set; }

        public SweepStatus SweepStatus { get; set; }
        public UInt16 SweepStimuliCount { get; set; }
        public UInt16 FinalChannel { get; set; }

        public UInt16 OnsetIndex { get; set; }
        public UInt16 NegPeakIndex { get; set; }
        public UInt16 PosPeakIndex { get; set; }

        public Int32 TestDateTime { get; set; }
        #endregion

        #region Constructors

        public MemoryMap Parent;

        /// <summary>
        /// Leaves every field at its default, so the packet references stay null and Packet cannot
        /// be used until at least PktClient and PktDevice are set.
        /// </summary>
        public PktTest() {
        }
        public PktTest(Byte[] buffer, Int32 index) {
            this.PktId = (Byte)PacketIds.TestPkt;
            this.MapIndex = index;
            this.Exception = null;

            try {
                // The list is created first so that stim cycles can be added while the loop walks
                // the buffer.
                stimCycles = new List<PktStimCycle>();
                this.pktSize = MemoryMap.GetPacketSize(buffer, index);
                if (buffer[index] != (Byte)PacketIds.TestPkt)
                    throw new Exception(String.Format(Resources.Localization.Language.s_PacketExected, Resources.Localization.Language.s_Test, buffer[index], index));
                // Header layout: limb, nerve and test type at 3 to 5, two counts at 6 and 8, the
                // current as a 4-byte float at 10, and test and sweep status as 16-bit values at
                // 14 and 16. After that come 16-bit values at 18 to 26 and the test time at 28,
                // ending at byte 31.
                this.LimbValue = this.Limb = buffer[index + 3];
                this.Nerve = buffer[index + 4];
                this.TestType = buffer[index + 5];
                this.StimuliCountRequested = BitConverter.ToUInt16(buffer, index + 6);
                this.StimuliCount = BitConverter.ToUInt16(buffer, index + 8);
                this.StimCurrent = BitConverter.ToSingle(buffer, index + 10);
                this.TestStatus = (TestStatus)BitConverter.ToUInt16(buffer, index + 14);
                this.SweepStatus = (SweepStatus)BitConverter.ToUInt16(buffer, index + 16);
                this.SweepStimuliCount = BitConverter.ToUInt16(buffer, index + 18);
                this.FinalChannel = BitConverter.ToUInt16(buffer, index + 20);

                this.OnsetIndex = BitConverter.ToUInt16(buffer, index + 22);
                this.NegPeakIndex = BitConverter.ToUInt16(buffer, index + 24);
                this.PosPeakIndex = BitConverter.ToUInt16(buffer, index + 26);

                this.TestDateTime = BitConverter.ToInt32(buffer, index + 28);

                // Steps past the header. From here on, pktSize grows by each attached packet, so
                // PacketSize ends up covering the whole group.
                index += this.pktSize;
                Int32 length = -1;
                // The walk stops at the end of the buffer, or when the byte at a packet start is
                // none of the listed ids, which sets length to 0; a packet reporting size 0 also
                // ends it. A second packet with the same id replaces the earlier object, while
                // stim cycles accumulate.
                while (index < buffer.Length && length != 0) {
                    switch ((PacketIds)buffer[index]) {
                        case PacketIds.ClientPkt:
                            this.pktClient = new PktClient(buffer, index);
                            length = this.pktClient.PacketSize;
                            break;
                        case PacketIds.DevicePkt:
                        case PacketIds.DevicexPkt:
                            this.pktDevice = new PktDevice(buffer, index);
                            length = this.pktDevice.PacketSize;
                            break;
                        case PacketIds.LocationPkt:
                            this.pktLocation = new PktLocation(buffer, index);
                            length = this.pktLocation.PacketSize;
                            break;
                        case PacketIds.NoisePkt:
                            this.pktNoise = new PktNoise(buffer, index);
                            length = this.pktNoise.PacketSize;
                            break;
                        case PacketIds.SwResultsPkt:
                            // The correction factor depends on a device packet parsed earlier in
                            // the walk. With no device packet, factor A is used; with a generation
                            // Two device or firmware major 2 or higher, factor B is used. Packet
                            // writes the device before the results, so a round trip keeps this
                            // order.
                            float resultCorrectionFactor = pktDevice != null && (this.PktDevice.GetGenDevice == GenDevice.Two || pktDevice.FwRevMajor >= (byte)2) ? CFILTER_CORRECTION_B : CFILTER_CORRECTION_A;
                            this.pktSwResults = new PktSwResults(buffer, index, resultCorrectionFactor);
                            this.pktSwResults.Parent = this;

                            // An OkAmplitudeOnly test never carries a CV, so any stored value is
                            // replaced with NaN.
                            if (this.TestStatus == TestStatus.OkAmplitudeOnly && !Single.IsNaN(this.PktSwResults.CV)) {
                                this.pktSwResults.CV = Single.NaN;
                            }

                            length = this.pktSwResults.PacketSize;
                            break;
                        case PacketIds.StimCyclePkt:
                            PktStimCycle stimCycle = new PktStimCycle(buffer, index);
                            length = stimCycle.PacketSize;
                            this.stimCycles.Add(stimCycle);
                            break;
                        default: // end of buffer
                            length = 0;
                            break;
                    }
                    index += length;
                    this.pktSize += length;
                }
            } catch (Exception e) {
                this.Exception = e;
                // index has been advanced through the walk, so the message reports the offset of
                // the packet being read when the failure happened, not the start of the test.
                throw new Exception(String.Format(Resources.Localization.Language.s_PacketErrorIndex, Resources.Localization.Language.s_Test, index, e.Message));
            }
        }
        /// <summary>
        /// Builds the test from a USB buffer in which idxPktIds holds the start of each block,
        /// indexed by UsbPacketIndex. Fields are read at fixed offsets from the test block's start.
        /// Limb, nerve and test type are not read from the buffer and get fixed defaults.
        /// </summary>
        public PktTest(Int32[] idxPktIds, Byte[] usbBuffer, PktClient pktClient) {
            // Byte 3 of the USB buffer decides, below, where the device status values come from.
            byte iDeviceBufferVersion = usbBuffer[3];
            Int32 indexTest = idxPktIds[(int)UsbPacketIndex.Test];

            this.PktId = (Byte)PacketIds.TestPkt;
            this.MapIndex = 0;
            this.Exception = null;
            this.pktSize = (int)PktSizes.TestPkt;
            this.Limb = this.LimbValue = (Byte)DataContracts.Limb.Right;
            this.Nerve = (byte)DataContracts.Nerve.Unknown;
            this.TestType = (Byte)SLPacketLib.TestType.Left;
            this.TestStatus = (TestStatus)usbBuffer[indexTest + 1];
            this.SweepStatus = (SweepStatus)usbBuffer[indexTest + 2];
            this.SweepStimuliCount = BitConverter.ToUInt16(usbBuffer, indexTest + 3);
            // Read as a 16-bit whole number, so StimCurrent has no fraction when the test is built
            // this way.
            this.StimCurrent = (Single)BitConverter.ToUInt16(usbBuffer, indexTest + 5);
            this.FinalChannel = BitConverter.ToUInt16(usbBuffer, indexTest + 7);
            this.StimuliCountRequested = BitConverter.ToUInt16(usbBuffer, indexTest + 9);
            this.StimuliCount = BitConverter.ToUInt16(usbBuffer, indexTest + 11);
            this.OnsetIndex = BitConverter.ToUInt16(usbBuffer, indexTest + 13);
            this.NegPeakIndex = BitConverter.ToUInt16(usbBuffer, indexTest + 15);
            this.PosPeakIndex = BitConverter.ToUInt16(usbBuffer, indexTest + 17);

            // No test time is read from the buffer, so the test is stamped with the current time.
            this.TestDateTime = UnixUtcTime.ToUnixUtcTime(DateTime.Now);

            // Copied through PktClient's copy constructor, so the caller's object is not shared
            // and the copy's transfer times are the current time.
            this.pktClient = new PktClient(pktClient);

            // With a version above 0, the device gets four 16-bit values from the odometers block
            // at offsets 1, 3, 5 and 7. With version 0, it gets two status values from offsets 31
            // and 33 of the test block.
            if (iDeviceBufferVersion > 0) {
                Int32 indexDevice = idxPktIds[(int)UsbPacketIndex.Odometers];
                pktDevice = new PktDevice(idxPktIds[(int)UsbPacketIndex.Device], usbBuffer,
                                          BitConverter.ToUInt16(usbBuffer, indexDevice + 1),
                                          BitConverter.ToUInt16(usbBuffer, indexDevice + 3),
                                          BitConverter.ToUInt16(usbBuffer, indexDevice + 5),
                                          BitConverter.ToUInt16(usbBuffer, indexDevice + 7));
            } else {
                var deviceStatus = BitConverter.ToUInt16(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 31);
                var bootloaderStatus = BitConverter.ToUInt16(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 33);
                pktDevice = new PktDevice(idxPktIds[(int)UsbPacketIndex.Device], usbBuffer, deviceStatus, bootloaderStatus);
            }

            // The two 4-byte floats at offsets 19 and 23 become the location's values, which
            // PulsePacket later writes back at the same offsets.
            float temp = BitConverter.ToSingle(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 19);
            float dev = BitConverter.ToSingle(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 23);

            pktLocation = new PktLocation(temp, dev);

            // The CV and the amplitude are 16-bit whole numbers, so the NaN check below
            // never finds NaN and leaves cv as read.
            float amp = BitConverter.ToUInt16(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 29);
            float cv = BitConverter.ToUInt16(usbBuffer, idxPktIds[(int)UsbPacketIndex.Test] + 27);

            if (TestStatus == TestStatus.OkAmplitudeOnly && !Single.IsNaN(cv)) {
                cv = float.NaN;
            }
             // Uses the same rule as the memory map constructor, but the device is always present
             // here, so only its generation and firmware major decide.
             float resultCorrectionFactor = pktDevice.GetGenDevice == GenDevice.Two || pktDevice.FwRevMajor >= (byte)2 ? CFILTER_CORRECTION_B : CFILTER_CORRECTION_A;

            pktSwResults = new PktSwResults(idxPktIds[(int)UsbPacketIndex.Swave], usbBuffer, OnsetIndex, NegPeakIndex, PosPeakIndex, cv, amp,
                                     resultCorrectionFactor);
            pktSwResults.Parent = this;
            pktNoise = new PktNoise(idxPktIds[(int)UsbPacketIndex.Noise], usbBuffer);

            stimCycles = PktStimCycle.LoadStimCycles(idxPktIds[(int)UsbPacketIndex.StimCycle], usbBuffer, StimuliCount);
        }
        #endregion

        #region Private Constants

        /// <summary>
        /// The two correction factors passed to PktSwResults. Both data constructors pick B for a
        /// generation Two device or firmware major 2 and above, and A otherwise.
        /// </summary>
        private const float CFILTER_CORRECTION_A = 0.2f;
        private const float CFILTER_CORRECTION_B = 0.3f;
        #endregion

        #region New Objects

        public PktClient PktClient {
            get { return this.pktClient; }
            set { this.pktClient = value; }
        }
        public PktDevice PktDevice {
            get { return this.pktDevice; }
            set { this.pktDevice = value; }
        }
        public PktLocation PktLocation {
            get { return this.pktLocation; }
            set { this.pktLocation = value; }
        }
        /// <summary>
        /// Read-only, unlike the other packet properties; only the two data constructors set it.
        /// </summary>
        public PktNoise PktNoise {
            get { return this.pktNoise; }
        }
        public PktSwResults PktSwResults {
            get { return this.pktSwResults; }
            set { this.pktSwResults = value; }
        }
        public List<PktStimCycle> StimCycles {
            get { return this.stimCycles; }
            set { this.stimCycles = value; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Writes the header fields, then appends the attached packets into one array: client and
        /// device always, then location, SwResults and noise when they are not null, then every
        /// stim cycle. pktClient and pktDevice are read without a null check, so both must be set.
        /// </summary>
        public byte[] Packet {
            get {
                Byte[] buffer = new Byte[(int)PktSizes.TestPkt];
                Int32 index = 0;

                buffer[index++] = (Byte)PacketIds.TestPkt;
                index += 2; // leave room for length field
                buffer[index++] = this.Limb;
                buffer[index++] = this.Nerve;
                buffer[index++] = this.TestType;

                Byte[] temp = BitConverter.GetBytes(this.StimuliCountRequested);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.StimuliCount);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.StimCurrent);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes((UInt16)this.TestStatus);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes((UInt16)this.SweepStatus);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.SweepStimuliCount);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.FinalChannel);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.OnsetIndex);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.NegPeakIndex);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.PosPeakIndex);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.TestDateTime);
                index += MemoryMap.CopyBytes(buffer, index, temp);

                // The header's own length field holds only the header size, not the group's; the
                // memory map constructor relies on this to find where the first attached packet
                // starts.
                temp = BitConverter.GetBytes((UInt16)buffer.Length);
                buffer[1] = temp[0];
                buffer[2] = temp[1];

                int size = buffer.Length;

                byte[] bufClient = pktClient.Packet;
                size += bufClient.Length;
                byte[] bufDevice = pktDevice.Packet;
                size += bufDevice.Length;
                byte[] bufLocation = pktLocation == null ? null : pktLocation.Packet;
                if (bufLocation != null) size += bufLocation.Length;
                byte[] bufNoise = pktNoise == null ? null : pktNoise.Packet;
                if (bufNoise != null) size += bufNoise.Length;
                byte[] bufResults = pktSwResults == null ? null : pktSwResults.Packet;
                if (bufResults != null) size += bufResults.Length;

                List<byte[]> bufStimCycles = null;
                if (stimCycles != null && stimCycles.Count > 0) {
                    bufStimCycles = new List<byte[]>(stimCycles.Count);
                    foreach (PktStimCycle pktStimCycle in stimCycles) {
                        byte[] buf = pktStimCycle.Packet;
                        bufStimCycles.Add(buf);
                        size += buf.Length;
                    }
                }
                // Sizes are summed first so that one array of the exact total can be allocated;
                // the copies below then fill it from start to end.
                byte[] bufTestResults = new byte[size];

                index = 0;
                index += MemoryMap.CopyBytes(bufTestResults, index, buffer);
                index += MemoryMap.CopyBytes(bufTestResults, index, bufClient);
                index += MemoryMap.CopyBytes(bufTestResults, index, bufDevice);
                if (bufLocation != null)
                    index += MemoryMap.CopyBytes(bufTestResults, index, bufLocation);
                if (bufResults != null)
                    index += MemoryMap.CopyBytes(bufTestResults, index, bufResults);
                if (bufNoise != null)
                    index += MemoryMap.CopyBytes(bufTestResults, index, bufNoise);

                if (bufStimCycles != null) {
                    for (int i = 0; i < bufStimCycles.Count; i++) {
                        index += MemoryMap.CopyBytes(bufTestResults, index, bufStimCycles[i]);
                    }
                }
                return bufTestResults;
            }
        }

        /// <summary>
        /// Uses a fixed 31-byte layout at the same offsets the USB constructor reads from a test
        /// block: statuses at 1 and 2, 16-bit values from 3 to 17, the two location values from 19,
        /// CV at 27 and amplitude at 29. PktLocation and PktSwResults must be set.
        /// </summary>
        public byte[] PulsePacket {
            get {
                Byte[] buffer = new Byte[31];
                Int32 index = 0;

                buffer[index++] = PULSETESTPACKETID;
                buffer[index++] = (Byte)this.TestStatus;
                buffer[index++] = (Byte)this.SweepStatus;
                Byte[] temp = BitConverter.GetBytes(this.SweepStimuliCount);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                // Cast back to a 16-bit whole number, which drops any fraction: 12.7 is written as
                // 12.
                temp = BitConverter.GetBytes((UInt16)this.StimCurrent);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.FinalChannel);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.StimuliCountRequested);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.StimuliCount);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.OnsetIndex);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.NegPeakIndex);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes(this.PosPeakIndex);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];

                // These copies advance index by the byte count of each value, so the CV lands at
                // 27 only when both location values are 4 bytes wide.
                temp = BitConverter.GetBytes(this.PktLocation.Temperature);
                index += MemoryMap.CopyBytes(buffer, index, temp);
                temp = BitConverter.GetBytes(this.PktLocation.TemperatureDeviation);
                index += MemoryMap.CopyBytes(buffer, index, temp);

                temp = BitConverter.GetBytes((UInt16)this.PktSwResults.CV);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];
                temp = BitConverter.GetBytes((UInt16)this.PktSwResults.AmpPkToPk);
                buffer[index++] = temp[0];
                buffer[index++] = temp[1];

                return buffer;
            }
        }

        /// <summary>
        /// Rates the result from status, firmware and amplitude. The first branch covers only Ok
        /// and OkLowStimCount on firmware rated 1.4 or lower; major 1 and minor 4 pack to 0x14.
        /// There, an amplitude of 1.5 or more gives Valid, less gives Absent, and no results or a
        /// NaN amplitude leaves NotValid. Every other case goes to the else branch.
        /// </summary>
        public WaveResultsStatus WaveResultStatus {
            get {
                var buttonResult = WaveResultsStatus.NotValid;
                // Only the low four bits of the minor are used and the shift is cut to a byte, so
                // a major of 16 or more wraps around. A test without a device packet is rated as
                // older firmware, as the results packet's correction factor is.
                if ((pktDevice == null || (Byte)((pktDevice.FwRevMajor << 4) | (pktDevice.FwRevMinor & 0x0F)) <= 0x14) &&
                    (TestStatus == TestStatus.Ok || TestStatus == TestStatus.OkLowStimCount)) {
                    if (pktSwResults != null && !float.IsNaN(PktSwResults.AmpPkToPk)) {
                        if (PktSwResults.AmpPkToPk >= 1.5) {
                            buttonResult = WaveResultsStatus.Valid;
                        } else {
                                buttonResult = WaveResultsStatus.Absent;
                        }
                    }
                } else {
                    // Reached for newer firmware with any status, and for older firmware with the
                    // other statuses. Ok, OkLowStimCount and OkAmplitudeOnly are Valid without
                    // looking at the amplitude, OkNR needs an amplitude of at least 1.5, and any
                    // other status stays NotValid. For example, firmware 2.0 packs to 0x20, above
                    // 0x14, so an Ok test with amplitude 0.8 is Valid.
                    if (TestStatus == TestStatus.Ok || TestStatus == TestStatus.OkLowStimCount || TestStatus == TestStatus.OkAmplitudeOnly) {
                        buttonResult = WaveResultsStatus.Valid;
                    } else if (TestStatus == TestStatus.OkNR) {
                        if (pktSwResults != null && !float.IsNaN(PktSwResults.AmpPkToPk) && PktSwResults.AmpPkToPk >= 1.5) {
                            buttonResult = WaveResultsStatus.Valid;
                        } else {
                            buttonResult = WaveResultsStatus.Absent;
                        }
                    }
                }
                return buttonResult;
            }
        }
        #endregion
    }
}
