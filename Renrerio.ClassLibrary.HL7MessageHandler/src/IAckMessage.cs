/*
 * Contract for setting an NHapi message or error and getting back its acknowledgement text.
 */
using NHapi.Base.Model;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
    public interface IAckMessage
    {
        void SetMessage (IMessage msg);
        void SetError (IMessage msg);
        string GetAckMessage();
    }
}
