/*
 * Handler for ADT_A01 messages: it holds one message, answers it with an accept acknowledgement,
 * and encodes it as pipe-delimited or XML text through NHapi's parsers.
 */
using NHapi.Base.Model;
using NHapi.Model.V231.Message;
using NHapi.Base.Parser;
using System.Linq;

namespace Renrerio.ClassLibrary.HL7MessageHandler.V231
{
	/// <summary>
    /// Summary description for ADT.
	/// </summary>
    public class A01 : IParser
	{
		public void   SetMessage(IMessage msg)
		{
			// Throws InvalidCastException unless msg is an ADT_A01; until this is called, message
			// stays null.
			message = (ADT_A01)msg;
		}

        /// <summary>
        /// Parse HL7 message and return the acknowledgement
        /// </summary>
        public string Parse()
		{
            
            var patient = message.PID.GetPatientName().FirstOrDefault(n => !string.IsNullOrEmpty(n.GivenName.Value));
            IAckMessage ack = new Ack();
			ack.SetMessage(message);

			return ack.GetAckMessage();
        }

        public string OutputPipeFormat()
        {
            return new PipeParser().Encode(message);
        }

        public string OutputXMLFormat()
        {
            return new DefaultXMLParser().Encode(message);
        }


		private ADT_A01 message = null;
	}
}
