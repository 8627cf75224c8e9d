/*
 * Holds a noise waveform, made of timing values and an array of voltage samples. It converts the
 * waveform between a raw acquisition buffer, a CRC-checked memory-map packet and a shorter pulse
 * form. The raw-buffer path replaces NaN with 0, clamps samples to ±200 and divides by one
 * million, while the memory-map path copies samples as stored. The memory-map packet holds an id,
 * a length, five timing floats, a 16-bit sample count, the samples and a trailing CRC. Packet
 * writes that form through ConvertWaveform, and the parsing constructor checks the CRC before
 * reading the body.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PktNoise {

        public const byte PULSENOISEPACKETID = 3;

        // Relative Position in map
        public byte PktId { get; set; }
        public int MapIndex { get; set; }
        protected int pktSize;
        public int PacketSize { get { return pktSize; } }

        public Exception Exception { get; set; }

        // Specific content
        public float SamplingPeriod { get; set; }
        public float StartTime { get; set; }
        public float AcqDuration { get; set; }
        public float ShuntOffTime { get; set; }
        public float ProcessStartTime { get; set; }
        public float[] VoltageSamples { get; set; }
        internal PktNoise() { }

        //Ctor used to process files having a noise waveform
        public PktNoise(int pktIdx, byte[] usbBuffer) {
            // Raw-buffer constructor: MapIndex stays 0, and the size starts at the 27-byte fixed
            // part of the memory-map form and grows by 4 for each sample read.
            PktId = (byte)PacketIds.NoisePkt;
            MapIndex = 0;
            Exception = null;

            pktSize = 27;
            // AcqDuration must be set before Initialize, which divides it by the sample count to
            // get SamplingPeriod; e.g. 200 samples give 20 / 200 = 0.1.
            AcqDuration = 20;

            // The third argument is an int, so this calls the overload that reads the count at
            // pktIdx + 1 and the samples from pktIdx + 3, directly after the count.
            Initialize(pktIdx, usbBuffer, pktIdx + 3);
            if(this.VoltageSamples != null)
                pktSize += VoltageSamples.Length * 4;

        }

        /// <summary>
        /// Memory-map constructor: checks the id and the CRC, then reads the body that starts after
        /// the id and length bytes.
        /// </summary>
        public PktNoise(byte[] buffer, int index) {
            PktId = (byte)PacketIds.NoisePkt;
            MapIndex = index;
            Exception = null;

            try {
                pktSize = MemoryMap.GetPacketSize(buffer, index);

                if(buffer[index] != (byte)PacketIds.NoisePkt) {
                    throw new Exception(string.Format(Language.s_PacketExected, Language.s_Noise, buffer[index], index));
                }

                //CRC check
                CyclicRedundancyChecksum crcChecker = new CyclicRedundancyChecksum(buffer, index, pktSize - 2);
                // The CRC covers the first pktSize - 2 bytes from index, id and length included,
                // and is stored in the packet's last two bytes.
                ushort crc = BitConverter.ToUInt16(buffer, index + (pktSize - 2));
                if(crc != crcChecker.CRC) {
                    throw new Exception(Language.s_PacketCRCError);
                }

                // This overload takes the sample count from the packet itself.
                Initialize(buffer, index + 3);

            } catch(Exception e) {
                Exception = e;
                throw new Exception(string.Format(Language.s_PacketErrorIndex, Language.s_Noise, index, e.Message));
            }
        }

        /// <summary>
        /// Reads a raw buffer: a 16-bit sample count at pktIdx + 1 and 4-byte float samples from
        /// pktIdxSamples onward. StartTime, ShuntOffTime and ProcessStartTime are reset to 0.
        /// </summary>
        protected void Initialize(int pktIdx, byte[] usbBuffer, int pktIdxSamples) {

            int index = pktIdx + 1;
            this.SamplingPeriod = 0.1F;
            this.StartTime = 0;
            this.ShuntOffTime = 0;
            this.ProcessStartTime = 0;
            ushort nbrSamples = BitConverter.ToUInt16(usbBuffer, index);

            // With no samples the array is null and AcqDuration is 0, so Packet writes a count of
            // 0 with no sample bytes, and SamplingPeriod stays 0.1.
            if (nbrSamples == 0) {
                this.VoltageSamples = null;
                this.AcqDuration = 0;
                return;
            }

            this.SamplingPeriod = this.AcqDuration / nbrSamples;
            this.VoltageSamples = new float[nbrSamples];

            index = pktIdxSamples;
            for(int count = 0; count < this.VoltageSamples.Length; count++) {
                float voltage = BitConverter.ToSingle(usbBuffer, index);
                // E.g. a reading of 250.5 is clamped to 200 and stored as 0.0002.
                if(float.IsNaN(voltage)) {
                    voltage = 0;
                } else if(voltage > 200.0f) {
                    voltage = 200.0f;
                } else if(voltage < -200.0f) {
                    voltage = -200.0f;
                }
                VoltageSamples[count] = voltage / 1000000;//converting from uV to V
                index += 4;
            }
        }

        /// <summary>
        /// Variant in which the caller supplies the sample count; SamplingPeriod stays 0.1, and
        /// AcqDuration keeps its current value unless the count is 0.
        /// </summary>
        protected void Initialize(int pktIdxSamples, byte[] usbBuffer, ushort nbrSamples) {

            this.SamplingPeriod = 0.1F;
            this.StartTime = 0;
            this.ShuntOffTime = 0;
            this.ProcessStartTime = 0;

            if(nbrSamples == 0) {
                this.VoltageSamples = null;
                this.AcqDuration = 0;
                return;
            }
            this.VoltageSamples = new float[nbrSamples];
            int index = pktIdxSamples;
            for(int count = 0; count < this.VoltageSamples.Length; count++) {
                float voltage = BitConverter.ToSingle(usbBuffer, index);
                if(float.IsNaN(voltage)) {
                    voltage = 0;
                } else if(voltage > 200.0f) {
                    voltage = 200.0f;
                } else if(voltage < -200.0f) {
                    voltage = -200.0f;
                }
                VoltageSamples[count] = voltage / 1000000;//converting from uV to V
                index += 4;
            }
        }

        /// <summary>
        /// Reads the memory-map body at indx2: five floats at offsets 0 to 16, a 16-bit count at 20
        /// and the samples from 22, with no clamping or scaling. A zero count leaves VoltageSamples
        /// null but keeps the timing values.
        /// </summary>
        protected void Initialize(byte[] buffer, int indx2) {
            SamplingPeriod = BitConverter.ToSingle(buffer, indx2); // Sampling Period
            StartTime = BitConverter.ToSingle(buffer, indx2 + 4); // start time
            AcqDuration = BitConverter.ToSingle(buffer, indx2 + 8); // Acq Duration
            ShuntOffTime = BitConverter.ToSingle(buffer, indx2 + 12); // Shunt Off time
            ProcessStartTime = BitConverter.ToSingle(buffer, indx2 + 16); // Process Start time
            ushort nbrSamples = BitConverter.ToUInt16(buffer, indx2 + 20);
            if(nbrSamples == 0) {
                VoltageSamples = null;
                return;
            }
            VoltageSamples = new float[nbrSamples];
            indx2 += 22;
            for(int cnt = 0; cnt < VoltageSamples.Length; cnt++) {
                VoltageSamples[cnt] = BitConverter.ToSingle(buffer, indx2);
                indx2 += 4;
            }
        }

        /// <summary>
        /// Same body layout, but it reads the smaller of the stored count and nbrSamples; e.g. 500
        /// stored and 300 requested reads 300.
        /// </summary>
        protected void Initialize(byte[] buffer, int indx2, ushort nbrSamples) {
            SamplingPeriod = BitConverter.ToSingle(buffer, indx2); // Sampling Period
            StartTime = BitConverter.ToSingle(buffer, indx2 + 4); // start time
            AcqDuration = BitConverter.ToSingle(buffer, indx2 + 8); // Acq Duration
            ShuntOffTime = BitConverter.ToSingle(buffer, indx2 + 12); // Shunt Off time
            ProcessStartTime = BitConverter.ToSingle(buffer, indx2 + 16); // Process Start time
            ushort nbrFileSamples = BitConverter.ToUInt16(buffer, indx2 + 20);

            if(nbrFileSamples == 0) {
                VoltageSamples = null;
                return;
            }

            if(nbrFileSamples < nbrSamples) {
                nbrSamples = nbrFileSamples;
            }
            VoltageSamples = new float[nbrSamples];
            indx2 += 22;
            for(int cnt = 0; cnt < VoltageSamples.Length; cnt++) {
                VoltageSamples[cnt] = BitConverter.ToSingle(buffer, indx2);
                indx2 += 4;
            }
        }

        public byte[] Packet {
            get {

                // 27 = 1 id + 2 length + 20 timing + 2 count + 2 CRC, so 100 samples give 427
                // bytes.
                int pktLen = 27 + (this.VoltageSamples == null ? 0 : this.VoltageSamples.Length * 4);

                var buffer = new byte[pktLen];
                int index = 0;

                buffer[index++] = (byte)PacketIds.NoisePkt;

                byte[] bytes = BitConverter.GetBytes((UInt16)(pktLen));
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                index = ConvertWaveform(buffer, index);

                // ConvertWaveform returns the index just past the last sample, so the CRC covers
                // every earlier byte, which matches what the parsing constructor checks.
                CyclicRedundancyChecksum crc = new CyclicRedundancyChecksum(buffer, 0, index);
                bytes = BitConverter.GetBytes(crc.CRC);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                return buffer;
            }
        }

        /// <summary>
        /// Pulse form: an id and a 16-bit sample count, then each sample multiplied back by one
        /// million. It ends with a 16-bit sum of the sample bytes that wraps on overflow and leaves
        /// out the id and count bytes. It reads VoltageSamples.Length, so samples must be present.
        /// </summary>
        public byte[] PulsePacket {
            get {
                UInt16 crc = 0;
                // 5 = 1 id + 2 count + 2 checksum, e.g. 100 samples give 405 bytes.
                byte[] buffer = new byte[5 + this.VoltageSamples.Length * 4];
                int index = 0;
                buffer[index++] = PULSENOISEPACKETID;

                byte[] bytes = BitConverter.GetBytes((UInt16)this.VoltageSamples.Length);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                for(int i = 0; i < this.VoltageSamples.Length; i++) {
                    float ts = VoltageSamples[i];
                    // NaN samples are written unchanged.
                    if(!float.IsNaN(ts)) {
                        ts = ts * 1000000;//v to uv
                    }
                    bytes = BitConverter.GetBytes(ts);
                    for(int byteIndex = 0; byteIndex < bytes.Length; byteIndex++) {
                        crc += bytes[byteIndex];
                        buffer[index++] = bytes[byteIndex];
                    }
                }
                bytes = BitConverter.GetBytes(crc);
                buffer[index++] = bytes[0];
                buffer[index++] = bytes[1];

                return buffer;
            }
        }

        /// <summary>
        /// Writes the memory-map body at indx (five timing floats, a 16-bit count and the samples)
        /// and returns the index just past it, as the reverse of the two-argument Initialize.
        /// </summary>
        protected int ConvertWaveform(byte[] buffer, int indx) {
            byte[] bytes = BitConverter.GetBytes(this.SamplingPeriod);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);
            bytes = BitConverter.GetBytes(this.StartTime);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);
            bytes = BitConverter.GetBytes(this.AcqDuration);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);
            bytes = BitConverter.GetBytes(this.ShuntOffTime);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);
            bytes = BitConverter.GetBytes(this.ProcessStartTime);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);

            UInt16 nbrSamples;
            // A null array is written as a count of 0 with no sample bytes.
            if(this.VoltageSamples == null) {
                nbrSamples = 0;
            } else {
                nbrSamples = (UInt16)this.VoltageSamples.Length;
            }
            bytes = BitConverter.GetBytes(nbrSamples);
            indx += MemoryMap.CopyBytes(buffer, indx, bytes);

            for(int i = 0; i < nbrSamples; i++) {
                bytes = BitConverter.GetBytes(this.VoltageSamples[i]);
                indx += MemoryMap.CopyBytes(buffer, indx, bytes);
            }
            return indx;
        }
    }
}
