/*
 * Builds and saves a standalone pulse image for one test of a MemoryMap. Image always begins with
 * the PktPulse packet and ends with a three-byte CrcPkt trailer. When the test's pulse is not yet
 * recorded, the map's product packet and the test's device, test, noise, software-results and
 * stim-cycle pulse packets follow the pulse packet. Save writes that image, switching to an _upd
 * file name once the pulse is recorded. FileName derives a per-test name from the map's file name,
 * so scan.nmx with ordinal 42 gives scan-000042.nmx.
 */
using System;
using System.IO;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    public class TestPulse
    {
        private MemoryMap map;
        private PktTest mapTest;

        public TestPulse(MemoryMap map, PktTest test)
        {
            this.map = map;
            this.mapTest = test;
        }

        /// <summary>
        /// Selects the test by index through the map's indexer.
        /// </summary>
        public TestPulse(MemoryMap map, int testNbr)
        {
            this.map = map;
            this.mapTest = map[testNbr];
        }

        /// <summary>
        /// Test Pulses are save as Test map classes
        /// so the pulse recording filename will expect the original filename without .nmx
        /// </summary>
        public string FileName { get { return string.Format("{0}-{1:000000}.nmx", map.FileName.Substring(0, map.FileName.LastIndexOf(".nmx")),
            mapTest.PktDevice.LifeTimeTestOrdinal); } }
        
        /// <summary>
        /// Rebuilt on every read from the current state of the map and the test.
        /// </summary>
        public byte[] Image
        {
            get
            {
                byte[] pktBytes;
                int idxPktBytes = 0;
                var buffer = new PktPulse(map, mapTest).Image;  // got to save this for later
                // if not already uploaded start accumulating all the packets for this test
                // if uploaded, then output standalone pulse packet for upload to server
                if (!mapTest.PktDevice.IsPulseRecorded)
                {
                    // concant all the bytes together in the right order
                    var productBytes = map.PktProduct.PulsePacket;
                    var deviceBytes = mapTest.PktDevice.PulsePacket;
                    var testBytes = mapTest.PulsePacket;
                    var noiseBytes = mapTest.PktNoise.PulsePacket;
                    var swResultBytes = mapTest.PktSwResults.PulsePacket;
                    var stimCycleBytes = GetStimCyclesBytes();
                    // The length adds up every part plus the three trailer bytes, so the copies
                    // below fill the array up to exactly where the trailer starts.
                    pktBytes = new byte[productBytes.Length + deviceBytes.Length + testBytes.Length + noiseBytes.Length +
                                        swResultBytes.Length + stimCycleBytes.Length + buffer.Length + (int)PktSizes.CrcPkt];
                    idxPktBytes = 0;
                    // The order of copies fixes the layout: pulse, product, device, test, noise,
                    // software results, stim cycles; each returned value moves idxPktBytes on to
                    // the next free byte.
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, buffer);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, productBytes);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, deviceBytes);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, testBytes);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, noiseBytes);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, swResultBytes);
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, stimCycleBytes);
                }
                else
                {
                    // The pulse is already recorded, so only the pulse packet and the trailer go
                    // out.
                    pktBytes = new byte[buffer.Length + (int)PktSizes.CrcPkt];
                    idxPktBytes = 0;
                    idxPktBytes += MemoryMap.CopyBytes(pktBytes, idxPktBytes, buffer);
                }
                // Add two byte CRC with end-of-data packet
                UInt16 crc = 0;
                // The checksum is a 16-bit sum of every byte before the trailer and wraps past
                // 65535; for example, the bytes 0xFF and 0x02 sum to 0x0101.
                for (int idx = 0; idx < idxPktBytes; idx++)
                {
                    crc += pktBytes[idx];
                }
                // PacketIds.CrcPkt opens the 3-byte end-of-data packet.
                pktBytes[idxPktBytes++] = (byte)PacketIds.CrcPkt;
                // BitConverter follows the machine's byte order, which puts the low byte first on
                // little-endian hardware.
                byte[] crcbytes = BitConverter.GetBytes(crc);
                pktBytes[idxPktBytes++] = crcbytes[0];
                pktBytes[idxPktBytes++] = crcbytes[1];
                return pktBytes;
            }
        }

        /// <summary>
        /// Returns one PULSESTIMCYCLEPACKETID byte followed by each cycle's PulsePacket, or an
        /// empty array with no identifier when the test has no stim cycles.
        /// </summary>
        private byte[] GetStimCyclesBytes()
        {
            if (mapTest.StimCycles.Count > 0)
            {
                int idxBytes = 0;
                // Each cycle's PulsePacket must fit in its 10-byte slot; shorter ones leave zero
                // bytes at the end of the array.
                byte[] bytes = new byte[1/*packet identifier*/ + mapTest.StimCycles.Count * 10];
                bytes[idxBytes++] = PktStimCycle.PULSESTIMCYCLEPACKETID;
                for (int idx = 0; idx < mapTest.StimCycles.Count; idx++)
                {
                    var stimBytes = mapTest.StimCycles[idx].PulsePacket;
                    for (int idxStim = 0; idxStim < stimBytes.Length; idxStim++)
                        bytes[idxBytes++] = stimBytes[idxStim];
                }
                return bytes;
            }
            return new byte[0];
        }
        /// <summary>
        /// Save direct to original location of Test Pulse Memory Map
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            try
            {
                // Image is built before the file opens, so a failure while building it creates no
                // file.
                byte[] packetBytes = Image;
                // Replace swaps every ".nmx" in the path, not only the extension.
                if (mapTest.PktDevice.IsPulseRecorded)
                    path = path.Replace(".nmx", "_upd.nmx");
                // FileMode.Create overwrites any file that already exists.
                FileStream fileStream = new FileStream(path, FileMode.Create);
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                binaryWriter.Write(packetBytes);
                binaryWriter.Close();
                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception exc)
            {
                // Any error, including one from Image, is rethrown with a localized message, and
                // the original becomes the inner exception.
                throw new Exception(string.Format(Language.s_WriteTestPulseMemoryMapFile, exc.Message), exc);
            }
        }
    }
}
