/*
 * Contract for creating, filling, saving, parsing and serializing a MemoryMap. Add takes the
 * device model and the packet end index by ref, so implementations can write updated values back
 * to the caller; ConvertToBytes takes a map revision byte.
 */
using System;
using Renrerio.DataContracts;
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public interface IMemoryMapHelper
    {
        MemoryMap CreateMemoryMap(string path, bool lockIt);
        void Add(MemoryMap map, Byte[] usbData, PktClient pktClient, Limb limb, DateTime createdOn, ref ModelDevice modelDevice, ref int indexPacketEnd);
        void Save(MemoryMap map, bool isLockOwner);
        void ParseBytes(MemoryMap map, byte[] buffer, string unexpectedPacketErrorMsg, string memoryMapLoadErrorMsg);
        byte[] ConvertToBytes(MemoryMap map, Byte mapRevNbr);
    }
}
