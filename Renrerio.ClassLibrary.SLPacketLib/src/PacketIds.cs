/*
 * Byte identifiers for packet types. DevicexPkt, 0x82, is DevicePkt's 0x02 with the high bit set;
 * CrcPkt opens the three-byte end packet that TestPulse.Image appends.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum PacketIds : byte
    {
        ProductPkt = 0x0,
        ClientPkt = 0x1,
        DevicePkt = 0x2,
        DevicexPkt = 0x82,
        SubjectPkt = 0x04,
        TestPkt = 0x05,
        LocationPkt = 0x08,
        NoisePkt = 0x09,
        SwResultsPkt = 0x14,
        StimCyclePkt = 0x15,
        TreatmentPkt = 0x27,
        ReviewResponsePkt = 0x28,
        SettingsPkt = 0x29,
        ResultsPkt = 0x2A,
        CrcPkt = 0x1D,
        PulsePkt = 0xFD
    }
}
