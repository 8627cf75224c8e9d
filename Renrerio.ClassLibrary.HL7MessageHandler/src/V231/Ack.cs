/*
 * Builds HL7 acknowledgement messages for a received message and encodes them in pipe-delimited
 * form.
 */
using NHapi.Base.Model;
using NHapi.Model.V231.Message;
using NHapi.Base.Parser;

namespace Renrerio.ClassLibrary.HL7MessageHandler.V231
{
    public class Ack : IAckMessage
	{
		private ACK message;

		public Ack()
		{
			message = new ACK();
		}

        public void   SetMessage(IMessage msg)
		{
            // "AA" is the HL7 application-accept code; SetError uses "AE", application error, and
            // both replace message with MakeACK's result.
            message = (ACK)HL7MessageHelper.MakeACK(msg, "AA", message);
		}

        public void SetError(IMessage msg)
        {
            message = (ACK)HL7MessageHelper.MakeACK(msg, "AE", message);
        }

        public string GetAckMessage()
        {
            return new PipeParser().Encode(message);
        }
    }
}
