/*
 * Chooses the encoding of an HL7 2.3.1 message: pipe-delimited text or XML.
 */
namespace Renrerio.ClassLibrary.HL7MessageHandler
{
    public enum OutputType
    {
        V231_PIPE,
        V231_XML
    }
}
