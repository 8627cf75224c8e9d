namespace Renrerio.ClassLibrary.SLPacketLib
{
    /// <summary>
    /// Kind of test, stored as one byte in PktTest.TestType. Left (0) is the only kind the code
    /// names: the one a test from the device buffer gets.
    /// </summary>
    public enum TestType : byte
    {
        Left = 0
    }
}
