/*
 * Exception type for the USB controller that carries a severity, an error code, an optional title
 * and a snapshot of the static USBController state. Every constructor leads to the four-argument
 * one, and that constructor fills the exception's Data dictionary through SetProperties.
 * OutputProperties and OutputBaseProperties turn the dictionaries into "key: value" lines for
 * logging. The serialization constructor ignores the stored data and builds a default exception,
 * so a deserialized copy takes a fresh snapshot.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;
using Renrerio.ClassLibrary.SLVerifyDevice.Properties;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
	[Serializable]
	public class USBCOntrollerException : Exception, ISerializable
	{
		private ExceptionSeverity severity;

		private IDictionary errorProperties;

		private int errorCode;

		/// <summary>
		/// Default: the Unknown_Error resource text, WarningInformation severity and error code -1.
		/// </summary>
		public USBCOntrollerException():this(Resources.SLV_001_01_USB_Unknown_Error, ExceptionSeverity.WarningInformation, -1, null)
		{ }

		private string customMessage = string.Empty;

		private string title = string.Empty;

		public USBCOntrollerException(string customMessage, ExceptionSeverity severity, int errorCode = -1, Exception innerException = null) : base(customMessage, innerException)
		{
			this.customMessage = customMessage;
			this.severity = severity;
			this.errorCode = errorCode;

			this.SetProperties();
		}

		/// <summary>
		/// The title is assigned after chaining, so it is empty while SetProperties runs.
		/// </summary>
		public USBCOntrollerException(string customMessage, ExceptionSeverity severity, string title) : this(customMessage, severity, -1, null)
		{
			this.title = title;
		}

		public USBCOntrollerException(string customMessage, ExceptionSeverity severity, Exception innerException) : this(customMessage, severity, -1, innerException)
		{ }

		protected USBCOntrollerException(SerializationInfo info, StreamingContext context) : this()
		{ }

		public ExceptionSeverity Severity { get { return this.severity; } }

		public int ErrorCode { get { return this.errorCode; } }

		/// <summary>
		/// GetBaseException returns the innermost inner exception, or this exception when there is
		/// none.
		/// </summary>
		public string BaseErrorMessage { get { return this.GetBaseException().Message; } }

		public IDictionary Properties
		{
			get { return this.errorProperties; }
			set { this.errorProperties = value; }
		}

		public IDictionary BaseProperties { get { return this.GetBaseException().Data; } }

        public string GetTitle { get { return this.title; } }

        public string GetCustomMessage { get { return this.customMessage; } }

		/// <summary>
		/// Calls ToString on each value, so a null value throws; OutputBaseProperties uses
		/// Convert.ToString, which yields an empty string instead.
		/// </summary>
		public string OutputProperties()
		{
			StringBuilder builder = new StringBuilder(string.Empty);
			foreach (var key in this.errorProperties.Keys)
			{
				builder.AppendLine(key.ToString() + ": " + this.errorProperties[key].ToString());
			}

			return builder.ToString();
		}

		public string OutputBaseProperties()
		{
			StringBuilder builder = new StringBuilder(string.Empty);
			foreach (var key in this.GetBaseException().Data.Keys)
			{
				builder.AppendLine(key.ToString() + ": " + Convert.ToString(this.GetBaseException().Data[key]));
			}

			return builder.ToString();
		}

		/// <summary>
		/// errorProperties is the exception's own Data dictionary, so these entries also appear in
		/// Data. Add throws on a duplicate key, so this can run only once per instance.
		/// </summary>
		private void SetProperties()
		{
			this.errorProperties = this.Data;
			this.errorProperties.Add("DeviceVID", USBController.DeviceVID);
			this.errorProperties.Add("DevicePID", USBController.DevicePID);
			this.errorProperties.Add("DeviceSerialNum", USBController.DeviceSerialNum);
			this.errorProperties.Add("COMPort", USBController.COMPortName);
			this.errorProperties.Add("DeviceClassID", USBController.DeviceClassId);
			this.errorProperties.Add("DeviceConnected", USBController.IsDeviceConnectedCached);
			this.errorProperties.Add("BytesWritten", USBController.BufferWriteBytes);

			// DataRead decodes the read bytes with the system default encoding.
			if (USBController.BufferRead != null)
			{
				this.errorProperties.Add("BytesRead", USBController.BufferReadBytes);
				this.errorProperties.Add("DataRead", Encoding.Default.GetString(USBController.BufferRead));
			}
			else
			{
				this.errorProperties.Add("BytesRead", 0);
				this.errorProperties.Add("DataRead", string.Empty);
			}

			this.errorProperties.Add("Severity", this.Severity);
			this.errorProperties.Add("DefaultBytesToRead", USBController.DefaultBytesToRead);
			this.errorProperties.Add("DefaultBytesToWrite", USBController.DefaultBytesToWrite);

			// Port settings are recorded only when a serial connection object exists.
			if (USBController.SerialCom != null)
			{
				this.errorProperties.Add("IsPortOpened", USBController.SerialCom.IsPortOpened);
				this.errorProperties.Add("BaudRate", USBController.SerialCom.BaudRate);
				this.errorProperties.Add("Parity", USBController.SerialCom.Parity);
				this.errorProperties.Add("StopBits", USBController.SerialCom.StopBits);
				this.errorProperties.Add("DefaultBufferSize", USBController.SerialCom.DefaultBufferSize);
				this.errorProperties.Add("ReadTimeOut", USBController.SerialCom.ReadTimeOut);
				this.errorProperties.Add("WriteTimeOut", USBController.SerialCom.WriteTimeOut);
			}
		}
	}
}
