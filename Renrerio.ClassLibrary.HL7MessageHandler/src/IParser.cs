/*
 * Implementations build and store a message in SetMessage, which the output methods then encode as
 * pipe-delimited or XML text.
 */
using NHapi.Base.Model;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
    public interface IParser
    {        
        void SetMessage(IMessage msg);
        string Parse();
        string OutputPipeFormat();
        string OutputXMLFormat();
    }
}
