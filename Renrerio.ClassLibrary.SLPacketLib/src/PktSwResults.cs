/*
 * Carries one stimulus response waveform with its timing and amplitude results and converts
 * between three layouts. These are the pulse snap read from a device USB buffer, the results
 * packet closed by a CRC, and the pulse layout rebuilt by PulsePacket. Sample storage comes from
 * the PktNoise base through Initialize, VoltageSamples, SamplingPeriod and ConvertWaveform. RawCv
 * yields a velocity only after a parent PktTest is attached and the amplitude checks pass. Both
 * loading constructors leave Parent null, so it has to be set afterwards.
 */
using System;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// The Pulse Snap dependent Pes Stimulus Response snippet packet
    /// </summary>
    public class PktSwResults : PktNoise
    {
        /// <summary>
        /// Minimum peak-to-peak amplitude for RawCv to be computed; anything smaller gives NaN.
        /// </summary>
        public const float AMPLITUDE_THRESHOLD = 1.5f;

        /// <summary>
        /// Packet Id for the Pulse Snap 
        /// </summary>
        public const byte PULSESNAPPACKETID = 0x04;

        /// <summary>
        /// The minimum spike negative voltage  [V]
        /// </summary>
        public float NegativePeak { get; set; }

        /// <summary>
        /// The sp1ke maximum positive value
        /// </summary>
        public float PositivePeak { get; set; }

        /// <summary>
        /// The spike onset [s]
        /// </summary>
        public float Onset { get; set; }

        /// <summary>
        /// The spike amplitude P-P [V]
        /// </summary>
        public float AmpPkToPk { get; set; }

        /// <summary>
        /// The Filter Correction correction factor [3.25e-5]
        /// </summary>
        public float FilterCorrection { get; set; }

        /// <summary>
        /// The velocity measure over the spike onset, given the distance between the MUNIN_ELECTRODE  and ANCHOR_ELECTRODE.
        /// Final calculation. Defined for DeviceParameters.AregDistanceMm = 105.8
        /// </summary>
        public float CV { get; set; }
        /// <summary>
        /// The raw CV     [m/s]
        /// </summary>
        public float RawCv
        {
            get
            {
                float rawCv = float.NaN;
                if (this.Parent != null)
                {
                    // Needs a parent whose status is not OkAmplitudeOnly, numeric Onset and
                    // AmpPkToPk, and an amplitude of at least 1.5. For example, AmpPkToPk 1.4
                    // returns NaN even with a valid onset.
                    if ((this.Parent.TestStatus != TestStatus.OkAmplitudeOnly) && (!float.IsNaN(Onset)) && (!float.IsNaN(AmpPkToPk)) && (AmpPkToPk >= AMPLITUDE_THRESHOLD))
                    {
                        // Divides the stimulator-to-recorder distance by onset plus the filter
                        // correction. A zero sum gives an infinite or NaN float instead of an
                        // exception.
                        rawCv = PktLocation.CDISTANCE_STIMULATOR_RECORDER / (Onset + FilterCorrection);
                    }
                }

                return rawCv;
            }
        }

        /// <summary>
        /// Waveform Status Enumerations describing a variety of conditions
        /// </summary>
        public WaveformStatusEnums WaveformStatusEnums { get; set; }

        /// <summary>
        /// The Source of the Raw Waveform
        /// </summary> 
        public WaveformSource WaveformSource { get; set; }

        public PktTest Parent { get; set; }

        /// <summary>
        /// Leaves all properties declared here at their type defaults, with Parent null.
        /// </summary>
        public PktSwResults() { }
        /// <summary>
        /// Sample count is read at +1, status at +3, source at +5, and samples start at +7. The
        /// onset and peak arguments are sample indices, while cv, amp and filterCorrection arrive
        /// already computed.
        /// </summary>
        public PktSwResults(int pktIdx, byte[] usbBuffer, int idxOnset, int idxNegPk, int idxPosPk, float cv, float amp, float filterCorrection)
        {
            Parent = null;
            PktId = (byte)PacketIds.SwResultsPkt;
            MapIndex = 0;
            Exception = null;
            // 0x33 is 51, the fixed byte count the Packet getter adds before samples.
            pktSize = 0x33;
            FilterCorrection = filterCorrection;
            AmpPkToPk = amp;
            CV = cv;
            this.WaveformStatusEnums = (WaveformStatusEnums)BitConverter.ToUInt16(usbBuffer, pktIdx + 0x3);
            this.WaveformSource = (WaveformSource)BitConverter.ToUInt16(usbBuffer, pktIdx + 0x5);
            this.AcqDuration = 10f;

            ushort nbrSamples = BitConverter.ToUInt16(usbBuffer, pktIdx + 0x1);
            // For the post-outlier source the header's sample count is ignored and 65 samples are
            // loaded.
            if (this.WaveformSource == WaveformSource.MeasurementPostOutlier)
            {
                nbrSamples = (65);
            }
            this.Initialize(pktIdx + 0x7, usbBuffer, nbrSamples);
            if (this.VoltageSamples != null)
            {
                // Indices become times by multiplying by the sampling period; e.g. index 20 with a
                // period of 0.001 gives 0.02.
                Onset = this.SamplingPeriod * idxOnset;
                NegativePeak = this.SamplingPeriod * idxNegPk;
                PositivePeak = this.SamplingPeriod * idxPosPk;
            }
            else
            {
                // With no samples there is no period to scale by, so all three stay NaN and RawCv
                // then returns NaN.
                PositivePeak = float.NaN;
                NegativePeak = float.NaN;
                Onset = float.NaN;
            }
        }

        /// <summary>
        /// Reads the layout Packet writes: five floats from +0x03 to +0x13, status at +0x17, source
        /// at +0x19 and the waveform from +0x1B, with a two-byte CRC closing the packet.
        /// </summary>
        public PktSwResults(byte[] buffer, int index, float filterCorrection)
        {
            Parent = null;
            PktId = (byte)PacketIds.SwResultsPkt;
            MapIndex = index;
            Exception = null;
            FilterCorrection = filterCorrection;

            try
            {
                pktSize = MemoryMap.GetPacketSize(buffer, index);

                if (buffer[index] != (byte)PacketIds.SwResultsPkt)
                    throw new Exception(Resources.Localization.Language.s_ExpectedSwResultsPacket);

                // The CRC covers everything from the id byte up to the final two bytes, which hold
                // the expected value. A mismatch aborts before any field is read.
                CyclicRedundancyChecksum crc = new CyclicRedundancyChecksum(buffer, index, pktSize - 2);
                if (BitConverter.ToUInt16(buffer, (index + pktSize - 2)) != crc.CRC)
                    throw new Exception(Resources.Localization.Language.s_PacketCRCError);

                NegativePeak = BitConverter.ToSingle(buffer, index + 0x03);
                PositivePeak = BitConverter.ToSingle(buffer, index + 0x07);
                Onset = BitConverter.ToSingle(buffer, index + 0x0B);
                AmpPkToPk = BitConverter.ToSingle(buffer, index + 0x0F);
                CV = BitConverter.ToSingle(buffer, index + 0x13);
                this.WaveformStatusEnums = (WaveformStatusEnums)BitConverter.ToUInt16(buffer, index + 0x17);
                this.WaveformSource = (WaveformSource)BitConverter.ToUInt16(buffer, index + 0x19);
            }
            catch (Exception ex)
            {
                Exception = ex;
                throw new Exception(string.Format(Resources.Localization.Language.s_SWaveResultsPacketError, index, ex.Message));
            }

            // Waveform loading runs outside the try, so its errors are not wrapped with the packet
            // index. Post-outlier waveforms are loaded as 65 samples.
            if (this.WaveformSource == WaveformSource.MeasurementPostOutlier)
            {
                Initialize(buffer, index + 0x1B, (ushort)65);
            }
            else
            {
                Initialize(buffer, index + 0x1B);
            }
        }

        public byte[] Packet
        {
            get
            {
                // 51 fixed bytes plus four per sample; with no samples the packet is 51 bytes.
                int packetSize =
                            51 +

                                  (VoltageSamples == null ? 0 : VoltageSamples.Length * 4);


                byte[] buffer = new byte[packetSize];

                int currIdx = 0;
                buffer[currIdx++] = (byte)PacketIds.SwResultsPkt;

                byte[] hl = BitConverter.GetBytes((ushort)packetSize);
                buffer[currIdx++] = hl[0];
                buffer[currIdx++] = hl[1];

                hl = BitConverter.GetBytes(NegativePeak);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(PositivePeak);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(Onset);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(AmpPkToPk);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes(CV);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes((ushort)this.WaveformStatusEnums);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                hl = BitConverter.GetBytes((ushort)this.WaveformSource);
                currIdx += MemoryMap.CopyBytes(buffer, currIdx, hl);

                // ConvertWaveform returns the index after the waveform, which is where the CRC is
                // placed.
                currIdx = ConvertWaveform(buffer, currIdx);

                // The CRC spans bytes 0 through currIdx - 1, the same span the reading constructor
                // checks against the final two bytes.
                CyclicRedundancyChecksum crc = new CyclicRedundancyChecksum(buffer, 0, currIdx);
                hl = BitConverter.GetBytes(crc.CRC);
                buffer[currIdx++] = hl[0];
                buffer[currIdx++] = hl[1];

                return buffer;
            }
        }

        public byte[] PulsePacket
        {
            get
            {
                // Header offsets match what the USB constructor reads: id, sample count, status
                // and source, then four bytes per sample and a two-byte checksum, giving 9 + 4n
                // bytes. VoltageSamples must not be null here.
                var buffer = new byte[9 + VoltageSamples.Length * 4];

                var idx = 0;

                buffer[idx++] = PULSESNAPPACKETID;

                var hl = BitConverter.GetBytes((ushort)VoltageSamples.Length);
                buffer[idx++] = hl[0];
                buffer[idx++] = hl[1];

                hl = BitConverter.GetBytes((ushort)this.WaveformStatusEnums);
                buffer[idx++] = hl[0];
                buffer[idx++] = hl[1];

                hl = BitConverter.GetBytes((ushort)this.WaveformSource);
                buffer[idx++] = hl[0];
                buffer[idx++] = hl[1];

                ushort checkSum = 0;

                // Non-NaN samples are scaled before writing. The checksum is a 16-bit sum of every
                // sample byte, wrapping past 65535 in the default unchecked context.
                for (var i = 0; i < VoltageSamples.Length; i++)
                {
                    var v = VoltageSamples[i];
                    if (!float.IsNaN(v))
                    {
                        v *= 0xF4240;
                    }
                    hl = BitConverter.GetBytes(v);
                    for (var j = 0; j < hl.Length; j++)
                    {
                        checkSum += hl[j];
                        buffer[idx++] = hl[j];
                    }
                }

                hl = BitConverter.GetBytes(checkSum);
                buffer[idx++] = hl[0];
                buffer[idx++] = hl[1];

                return buffer;
            }
        }
    }
}
