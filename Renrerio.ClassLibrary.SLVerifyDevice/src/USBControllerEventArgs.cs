/*
 * Carries the result of one controller operation to event subscribers: the operation type, an
 * optional exception, received bytes and a device-connected flag. The status is derived from the
 * exception, and the buffer is never null after construction. The SetBuffer overloads take over
 * the caller's data and reset the caller's variables to empty or zero, so those variables can be
 * reused for the next read.
 */
using System;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
	public class USBControllerEventArgs : EventArgs
	{
		private USBCOntrollerException exception;

		private EventStatus status;

		private EventType eventType;

		private int byteLength;

		private byte[] buffer;

		private bool isDeviceConnected = false;

		/// <summary>
		/// A null exception gives Successfull and any exception gives Failed; the buffer starts as
		/// an empty array with length 0.
		/// </summary>
		public USBControllerEventArgs(EventType eventType, USBCOntrollerException threadException)
		{
			this.eventType = eventType;
			this.exception = threadException;

			if (threadException == null)
			{
				this.status = EventStatus.Successfull;
			}
			else
			{
				this.status = EventStatus.Failed;
			}

			this.buffer = new byte[0];
			this.byteLength = 0;
		}

		public USBCOntrollerException Exception { get { return this.exception; } }

		public EventStatus Status { get { return this.status; } }

		public EventType EventType { get { return this.eventType; } }

		public byte[] Buffer
		{
			get {return this.buffer;}
			set
			{
				this.buffer = value;
				// Length is taken from the array, so assigning null throws NullReferenceException.
				this.byteLength = value.Length;
			}
		}

		public int ByteLength { get { return this.byteLength; } }

		public bool IsDeviceConnected { get { return this.isDeviceConnected; } }

		/// <summary>
		/// Stores the caller's array itself, then points the caller's variable at a new empty
		/// array, so the two no longer share storage.
		/// </summary>
		public void SetBuffer(ref byte[] inputBuffer, ref int bufferLen)
		{
			this.buffer = inputBuffer;
			this.byteLength = bufferLen;

			inputBuffer = new byte[0];
			bufferLen = 0;
		}

		/// <summary>
		/// Concatenates the chunks in list order, e.g. {1,2} and {3} give {1,2,3}. ByteLength is
		/// taken from bufferLen, not from the bytes counted. When the chunks hold no bytes, the
		/// previous buffer is kept.
		/// </summary>
		public void SetBuffer(ref System.Collections.Generic.List<byte[]> inputBuffer, ref int bufferLen)
		{
			System.Collections.Generic.List<byte> tempList = new System.Collections.Generic.List<byte>();
			int finalBytesCount = 0;
			foreach (byte[] data in inputBuffer)
			{
				tempList.AddRange(data);
				finalBytesCount = finalBytesCount + data.Length;
			}

			if (finalBytesCount > 0)
			{
				this.buffer = new byte[finalBytesCount].Clone() as byte[];
				tempList.CopyTo(this.buffer);
			}

			this.byteLength = bufferLen;

			inputBuffer.Clear();
			bufferLen = 0;
		}

		public void SetDeviceConnected(bool value)
		{
			this.isDeviceConnected = value;
		}
	}
}
