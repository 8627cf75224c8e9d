/*
 * Packet lengths in bytes for each packet type, named to match PacketIds.
 */
namespace Renrerio.ClassLibrary.SLPacketLib
{
    public enum PktSizes
    {
        ProductPkt = 7,
        ClientPkt = 23,
        DevicePkt = 27,
        SubjectPkt = 27,
        TestPkt = 32,
        LocationPkt = 17,
        NoisePkt = 27,
        SwResultsPkt = 51,
        ReviewResponsePkt = 9,
        SettingsPkt = 27,
        ResultsPkt = 27,
        StimCyclePkt = 17,
        PulsePkt = 36,
        /// <summary>
        /// Three bytes: the CrcPkt identifier plus a two-byte checksum, which is what
        /// TestPulse.Image reserves.
        /// </summary>
        CrcPkt = 3
    }
}
