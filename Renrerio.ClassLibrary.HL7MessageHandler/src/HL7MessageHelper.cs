using System;
using NHapi.Base.Model;
using NHapi.Model.V231.Message;
using NHapi.Model.V231.Segment;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
    /// <summary>
    /// Builds acknowledgements for received HL7 messages.
    /// </summary>
    public static class HL7MessageHelper
    {
        /// <summary>
        /// Fills ack so that its MSH answers the inbound MSH (sender and receiver swapped, same trigger
        /// event, processing id and version) and its MSA holds code and the inbound message control id.
        /// </summary>
        public static IMessage MakeACK(IMessage inbound, string code, ACK ack)
        {
            MSH inMsh = (MSH)inbound.GetStructure("MSH"), msh = ack.MSH;
            msh.SendingApplication.NamespaceID.Value = inMsh.ReceivingApplication.NamespaceID.Value;
            msh.SendingFacility.NamespaceID.Value = inMsh.ReceivingFacility.NamespaceID.Value;
            msh.ReceivingApplication.NamespaceID.Value = inMsh.SendingApplication.NamespaceID.Value;
            msh.ReceivingFacility.NamespaceID.Value = inMsh.SendingFacility.NamespaceID.Value;
            msh.DateTimeOfMessage.TimeOfAnEvent.Set(DateTime.Now, "yyyyMMddHHmmss");
            msh.MessageType.TriggerEvent.Value = inMsh.MessageType.TriggerEvent.Value;
            msh.MessageControlID.Value = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            msh.ProcessingID.ProcessingID.Value = inMsh.ProcessingID.ProcessingID.Value;
            msh.VersionID.VersionID.Value = inbound.Version;
            ack.MSA.AcknowledgementCode.Value = code;
            ack.MSA.MessageControlID.Value = inMsh.MessageControlID.Value;
            return ack;
        }
    }
}
