/*
 * Maps an HL7 version and event message type to the matching handler object in the V231 namespace
 * and attaches the message to it. Only version 2.3.1 and the ADT_A01 and ORU_R01 structures are
 * recognised; anything else throws NotImplementedException with a localized text.
 */
using NHapi.Base.Model;
using Renrerio.ClassLibrary.HL7MessageHandler.Resource.Localization;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
	public abstract class HL7VersionFactory 
	{
        private const string VERSION = "2.3.1";
        private const string ADT_A01 = "ADT_A01";
        private const string ORU_R01 = "ORU_R01";

        /// <summary>
        /// Chooses the handler from the version carried by an existing message.
        /// </summary>
        public static IParser GetParserOnHl7Message(IMessage message)
        {
            switch (message.Version)
            {
                case VERSION:
                    return GetEventMessageParserV231(message);
                default:
                    throw new System.NotImplementedException(Language.s_HL7VersionNotSupported);
            }
        }

        /// <summary>
        /// Chooses the handler from caller-supplied version and type strings, as
        /// HL7MessageHandlerBase does when it builds its output.
        /// </summary>
        public static IParser CreateHL7ParserMessage(string version, string messageType, IMessage msg)
        {
            switch (version) 
            {
                case VERSION:
                    return GetEventMessageParserV231(messageType, msg);
                default:
                    throw new System.NotImplementedException(Language.s_HL7VersionNotSupported);
            }
        }

        private static IParser GetEventMessageParserV231(IMessage message)
        {
            // Reads the structure name of the root message; for example "ORU_R01" selects R01.
            string messageType = message.Message.GetStructureName();
            switch (messageType)
            {
                case ADT_A01:
                    IParser a01 = new V231.A01();
                    a01.SetMessage(message);
                    return a01;
                case ORU_R01:
                    IParser r01 = new V231.R01();
                    r01.SetMessage(message);
                    return r01;
                default:
                    throw new System.NotImplementedException(Language.s_HL7EventMessageNotSupported);
            }
        }

        private static IParser GetEventMessageParserV231(string messageType, IMessage msg)
        {
            // Same mapping as above, but keyed on the given string, so the type need not match
            // msg; the handler's SetMessage does the cast.
            switch (messageType)
            {
                case ADT_A01:
                    IParser a01 = new V231.A01();
                    a01.SetMessage(msg);
                    return a01;
                case ORU_R01:
                    IParser r01 = new V231.R01();
                    r01.SetMessage(msg);
                    return r01;
                default:
                    throw new System.NotImplementedException(Language.s_HL7EventMessageNotSupported);
            }
        }
    }
}
