/*
 * Builds an HL7 v2.3.1 ORU_R01 message from EMR export data and a Base64 PDF report, keeps its
 * encoded text, and writes it to disk on request. The constructor stores the inputs on
 * EMRDataObject, asks HL7VersionFactory for a parser object, and caches its pipe or XML output in
 * hl7Content. SaveFile only writes that cached text, so the message is built once, during
 * construction.
 */
using System;
using System.Text;
using NHapi.Base.Model;
using NHapi.Model.V231.Message;
using System.IO;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.HL7MessageHandler.Resource.Localization;
using NHapi.Model.V231.Segment;
using NHapi.Base.Parser;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.ClassLibrary.HL7MessageHandler
{
	/// <summary>
	/// Base class for receiving and sending HL7 messages
	/// </summary>
	public class HL7MessageHandlerBase
	{
		/// <summary>
		/// Parser object returned by the factory; it does the encoding into hl7Content.
		/// </summary>
		private IParser messageParser;
		private string hl7Content;
        public OutputType MessageType { get; set; }

        public HL7MessageHandlerBase(EMRExportData eMRData, string name, string base64EncodedStringOfPdfReport)
            : this(eMRData, name, base64EncodedStringOfPdfReport, OutputType.V231_PIPE)
        { }

        public HL7MessageHandlerBase(EMRExportData eMRData, string name, string base64EncodedStringOfPdfReport, OutputType messageType)
		{
            // The inputs are assigned before CreateHL7 runs, so they are already in place while
            // the message is built.
            EMRDataObject.Data = eMRData;
            EMRDataObject.Base64EncodedStringOfPdfReport = base64EncodedStringOfPdfReport;
            EMRDataObject.NameOfPdfReport = name;

            CreateHL7(messageType);
            // Set only after CreateHL7 succeeds; a build failure throws out of the constructor.
            MessageType = messageType;
		}

        public void SaveFile(string filePath, bool isEncodingOn)
		{
			try
			{
				string dirPath = Path.GetDirectoryName(filePath);
                FileHelper.CreateDirectoryIfNotExists(dirPath);

                // Overwrites any existing file and writes UTF-16 text.
                using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.Unicode))
				{
					if(isEncodingOn)
					{
						// The content is turned into UTF-16 bytes and Base64-encoded, and that
						// Base64 text is itself written as UTF-16.
						writer.Write(Convert.ToBase64String(Encoding.Unicode.GetBytes(this.hl7Content)));
					}
					else
						writer.Write(hl7Content);
				}
			}
			catch (Exception ex)
			{
                // Wraps any failure, including directory creation, with a localized prefix and the
                // innermost exception's message, and keeps the original as the inner exception.
                throw new Exception(Language.s_SaveFileFailed + ex.GetBaseException().Message, ex);
			}
		}

        /// <summary>
        /// Create HL7 message
        /// </summary>
        private void CreateHL7(OutputType outPut)
        {
            IMessage msg = null;
            try
            {
                switch (outPut)
                {
                    // Every branch requests a 2.3.1 ORU_R01 parser; only the output format
                    // differs, and unknown types fall back to pipe.
                    case OutputType.V231_PIPE:
                        messageParser = HL7VersionFactory.CreateHL7ParserMessage("2.3.1", "ORU_R01", msg);
                        hl7Content = messageParser.OutputPipeFormat();
                        break;
                    case OutputType.V231_XML:
                        messageParser = HL7VersionFactory.CreateHL7ParserMessage("2.3.1", "ORU_R01", msg);
                        hl7Content = messageParser.OutputXMLFormat();
                        break;
                    default:
                        messageParser = HL7VersionFactory.CreateHL7ParserMessage("2.3.1", "ORU_R01", msg);
                        hl7Content = messageParser.OutputPipeFormat();
                        break;
                }
            }
            catch (NHapi.Base.HL7Exception hlex)
            {
                // HL7 errors are caught before the general handler so the message can add the
                // failing segment name and field position.
                throw new Exception(Language.s_CreateHL7Failed + hlex.GetBaseException().Message + Language.s_SegmentName + hlex.SegmentName + Language.s_FieldPosition + hlex.FieldPosition, hlex);
            }
            catch (Exception e)
            {
                throw new Exception(Language.s_CreateHL7Failed + e.GetBaseException().Message, e);
            }
        }
	}
}
