using System;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// IMemoryMapHelper over MemoryMap's own reader and writer (used by the app's StudyServiceHelper).
    /// </summary>
    public class MemoryMapHelper : IMemoryMapHelper
    {
        public MemoryMap CreateMemoryMap(string path, bool lockIt)
        {
            return new MemoryMap(path, lockIt);
        }

        /// <summary>Adds the test of the USB buffer's packet after indexPacketEnd, on the limb and at the time given.</summary>
        public void Add(MemoryMap map, byte[] usbData, PktClient pktClient, Limb limb, DateTime createdOn, ref ModelDevice modelDevice, ref int indexPacketEnd)
        {
            int[] idx = MemoryMap.MapUsbBufferPktIndex(usbData, ref modelDevice, ref indexPacketEnd);
            map.Add(new PktTest(idx, usbData, pktClient) { Parent = map, Limb = (byte)limb, TestDateTime = UnixUtcTime.ToUnixUtcTime(createdOn) });
        }

        public void Save(MemoryMap map, bool isLockOwner)
        {
            map.Save(isLockOwner);
        }

        /// <summary>Reads a study file image into map; a failure is reported through memoryMapLoadErrorMsg ({0}: the cause).</summary>
        public void ParseBytes(MemoryMap map, byte[] buffer, string unexpectedPacketErrorMsg, string memoryMapLoadErrorMsg)
        {
            try
            {
                map.Parse(buffer, unexpectedPacketErrorMsg);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(memoryMapLoadErrorMsg, exc.Message), exc);
            }
        }

        public byte[] ConvertToBytes(MemoryMap map, byte mapRevNbr)
        {
            return map.ToBytes(mapRevNbr);
        }
    }
}
