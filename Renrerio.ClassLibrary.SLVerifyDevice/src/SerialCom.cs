/*
 * Opens, configures, reads, writes and closes one COM port through Win32 calls on a raw handle.
 * The handle field is the only state: it holds INVALID_HANDLE_VALUE whenever no port is open, and
 * IsPortOpened, Open and Dispose test it. Open creates the handle and sets buffers, line settings
 * and time-outs, closing it again if any of these fails. Read, Write and Flush pass the handle
 * straight to the system calls.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using Renrerio.ClassLibrary.SLVerifyDevice.Properties;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    /// <summary>
    /// The device's COM port (CP210x USB-to-serial bridge), opened through kernel32 (MyAPI) as
    /// \\.\COMn with 8 data bits and no flow control. Reads and writes block until done or until
    /// their timeout: the time-out in milliseconds plus one millisecond per byte.
    /// </summary>
    public class SerialCom : IDisposable
    {
        /// <summary>
        /// Win32 error code checked after a failed open, to tell a port held by another program
        /// from other failures.
        /// </summary>
        private const int ERROR_ACCESS_DENIED = 5;

        // Size of the Win32 DCB: the F* fields MyAPI.DCB declares after WReserved1 are not part of it.
        private const int DCB_SIZE = 28;

        /// <summary>
        /// Win32 PURGE_TXCLEAR (4) plus PURGE_RXCLEAR (8), so Flush discards both queues.
        /// </summary>
        private const int PURGE_TXCLEAR_RXCLEAR = 12;

        private readonly string portName;

        private IntPtr handle = (IntPtr)MyAPI.INVALID_HANDLE_VALUE;

        public SerialCom() : this(string.Empty)
        { }

        public SerialCom(string portName) : this(portName, 1000)
        { }

        public SerialCom(string portName, int readTimeOut)
        {
            this.portName = portName;
            this.ReadTimeOut = readTimeOut;
        }

        public bool IsPortOpened { get { return this.handle != (IntPtr)MyAPI.INVALID_HANDLE_VALUE; } }

        public uint BaudRate { get; } = 115200;

        public Parity Parity { get; } = Parity.None;

        public StopBits StopBits { get; } = StopBits.One;

        public uint DefaultBufferSize { get; } = 100000;

        public int ReadTimeOut { get; }

        public int WriteTimeOut { get; } = 1000;

        /// <summary>
        /// Opens the port only to probe it: returns its handle, or -1 when it does not exist or is
        /// in use. Dispose releases the handle.
        /// </summary>
        public IntPtr CheckCOMPort(string portName)
        {
            // Closes any port this object already holds, so that handle is not lost when the field
            // is overwritten.
            this.Dispose();
            this.handle = CreatePort(portName);
            return this.handle;
        }

        public void Open()
        {
            if (this.IsPortOpened)
            {
                return;
            }
            this.handle = CreatePort(this.portName);
            if (!this.IsPortOpened)
            {
                // CreatePort asks for exclusive access, so access denied means another handle
                // holds the port.
                if (Marshal.GetLastWin32Error() == ERROR_ACCESS_DENIED)
                {
                    throw new AccessDeniedException(Resources.SLV_001_01_USB_DPNCheck_Device_Is_Currently_Busy, ExceptionSeverity.WarningInformation, Resources.SLV_001_01_USB_Verify_DPNCheck_Device);
                }
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Unable_To_Open_DPNCheck_Device, ExceptionSeverity.WarningInformation);
            }

            MyAPI.DCB dcb = new MyAPI.DCB();
            // Each total is the constant plus one millisecond per byte: reading 100 bytes with the
            // default 1000 ms constant may take up to 1100 ms.
            MyAPI.COMMTIMEOUTS timeouts = new MyAPI.COMMTIMEOUTS
            {
                ReadTotalTimeoutMultiplier = 1,
                ReadTotalTimeoutConstant = (uint)this.ReadTimeOut,
                WriteTotalTimeoutMultiplier = 1,
                WriteTotalTimeoutConstant = (uint)this.WriteTimeOut
            };
            // GetCommState fills the DCB with the driver's current values; the fields set below
            // override only the line settings.
            bool isSet = MyAPI.SetupComm(this.handle, this.DefaultBufferSize, this.DefaultBufferSize) && MyAPI.GetCommState(this.handle, ref dcb);
            dcb.DCBlength = DCB_SIZE;
            dcb.BaudRate = this.BaudRate;
            dcb.Flags = 1; // fBinary only
            dcb.ByteSize = 8;
            dcb.Parity = (byte)this.Parity;
            // Parity is cast directly because its enum values match the Win32 codes; the StopBits
            // enum does not, so it is mapped by name to 0 for one, 1 for one and a half, 2 for
            // two.
            dcb.StopBits = (byte)(this.StopBits == StopBits.Two ? 2 : this.StopBits == StopBits.OnePointFive ? 1 : 0);
            if (!isSet || !MyAPI.SetCommState(this.handle, ref dcb) || !MyAPI.SetCommTimeouts(this.handle, ref timeouts))
            {
                // Closing the handle on failure leaves IsPortOpened false, so a later Open starts
                // over.
                this.Dispose();
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Unable_To_Open_DPNCheck_Device, ExceptionSeverity.WarningInformation);
            }
        }

        /// <summary>
        /// Empties the input and output queues.
        /// </summary>
        public void Flush()
        {
            if (!MyAPI.PurgeComm(this.handle, PURGE_TXCLEAR_RXCLEAR))
            {
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Device_IO_Operation_Failed, ExceptionSeverity.WarningInformation);
            }
        }

        public void Write(byte[] buffer, out int writtenBytes)
        {
            if (buffer == null)
            {
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Buffer_Is_Null_Write, ExceptionSeverity.WarningInformation);
            }
            // CreatePort passes no overlapped flag, so the call blocks until the bytes are written
            // or the write time-out ends.
            NativeOverlapped overlapped = new NativeOverlapped();
            if (!MyAPI.WriteFile(this.handle, buffer, buffer.Length, out writtenBytes, ref overlapped))
            {
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Device_IO_Operation_Failed, ExceptionSeverity.WarningInformation);
            }
        }

        /// <summary>
        /// Reads up to buffer.Length bytes; fewer when the time-out ends the read.
        /// </summary>
        public void Read(byte[] buffer, out int readBytes)
        {
            if (buffer == null)
            {
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Buffer_Is_Null_Read, ExceptionSeverity.WarningInformation);
            }
            NativeOverlapped overlapped = new NativeOverlapped();
            // A read that times out still succeeds; readBytes then holds fewer bytes than
            // requested, possibly zero.
            if (!MyAPI.ReadFile(this.handle, buffer, buffer.Length, out readBytes, ref overlapped))
            {
                throw new USBCOntrollerException(Resources.SLV_001_01_USB_Device_IO_Operation_Failed, ExceptionSeverity.WarningInformation);
            }
        }

        public void Dispose()
        {
            if (this.IsPortOpened)
            {
                MyAPI.CloseHandle(this.handle);
                this.handle = (IntPtr)MyAPI.INVALID_HANDLE_VALUE;
            }
        }

        private static IntPtr CreatePort(string portName)
        {
            // The \\.\ device prefix lets port names above COM9 open as well.
            return MyAPI.CreateFile(@"\\.\" + portName, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
        }
    }
}
