/*
 * Declares the Win32 and CP210x interop pieces the library builds on, plus the enums its events
 * and exceptions use. Dbt holds the device-change message constants, the broadcast structures and
 * the register/unregister calls. A window handle is registered together with a filter structure.
 * WM_DEVICECHANGE messages then arrive with an arrival or removal code, and their payload begins
 * with the shared header. MyAPI holds the serial-port structures, the CP210x status codes and
 * entry points, and the kernel32 calls for opening, configuring, reading, writing and purging a
 * port handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming
namespace Renrerio.ClassLibrary.SLVerifyDevice
{
	/// <summary>
	/// Win32 names are kept as they stand so they can be matched against the platform headers.
	/// </summary>
	public static class Dbt
	{
		/// <summary>
		/// Window message that carries DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE in its wParam
		/// once the window has been registered for notifications.
		/// </summary>
		public const ushort WM_DEVICECHANGE = 0x0219;

		/// <summary>
		/// system detected a new device
		/// </summary>
		public const ushort DBT_DEVICEARRIVAL = 0x8000;

		/// <summary>
		/// device is gone
		/// </summary>
		public const ushort DBT_DEVICEREMOVECOMPLETE = 0x8004;

		/// <summary>
		/// device interface class
		/// </summary>
		public const ushort DBT_DEVTYP_DEVICEINTERFACE = 0x0005;

		/// <summary>
		/// Flag value 0 tells RegisterDeviceNotification that hRecipient is a window handle, so
		/// notifications come as window messages.
		/// </summary>
		public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

		// A function that takes a DEV_BROADCAST_DEVICEINTERFACE structure in and registers for notification of device changes
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags);

		// The required structure from that function.  Defines the type of event to watch for and provides 
		// and area to put the name of the file system where the event occurred.
		[StructLayout(LayoutKind.Sequential)]
		public class DEV_BROADCAST_DEVICEINTERFACE
		{
			/// <summary>
			/// Dbcc_size has to hold the structure's byte size before the structure is passed as a
			/// filter, for example from Marshal.SizeOf.
			/// </summary>
			public int Dbcc_size;
			public int Dbcc_devicetype;
			public int Dbcc_reserved;
			public Guid Dbcc_classguid;
			/// <summary>
			/// Holds only the first character; the name continues past the end of the structure in
			/// native memory.
			/// </summary>
			public char Dbcc_name;
		}

		/// <summary>
		/// Variant with a fixed Unicode name buffer, so Marshal.PtrToStructure can copy the device
		/// name out of a received message.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class DEV_BROADCAST_DEVICEINTERFACE_1
		{
			public int Dbcc_size;
			public int Dbcc_devicetype;
			public int Dbcc_reserved;
			public Guid Dbcc_classguid;
			/// <summary>
			/// The name is null-terminated inside the 255 characters; any text after the terminator
			/// is not part of the name.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
			public char[] Dbcc_name;

		}

		/// <summary>
		/// Common prefix of every broadcast structure; Dbch_devicetype is compared with
		/// DBT_DEVTYP_DEVICEINTERFACE before the pointer is read as the larger interface structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class DEV_BROADCAST_HDR
		{
			public int Dbch_size;
			public int Dbch_devicetype;
			public int Dbch_reserved;

		}
		// A function that unregistefers for notification of device changes
		[DllImport("user32.dll")]
		public static extern uint UnregisterDeviceNotification(IntPtr handle);
	}

	/// <summary>
	/// Severity carried by USBCOntrollerException and recorded in its property dictionary.
	/// </summary>
	public enum ExceptionSeverity
	{
		CriticalKillThread = 1,

		WarningInformation = 2
	}

	/// <summary>
	/// Failed is 0, so it is also the default value of an unassigned EventStatus.
	/// </summary>
	public enum EventStatus
	{
		Successfull = 1,

		Failed = 0
	}

	public enum EventType
	{
		ReadOperation = 0,

		WriteOperation = 1,

		USBConnected = 2,

		/// <summary>
		/// WindowClosed gets 3 and PrepareWriteOperation gets 4 by implicit numbering, so adding a
		/// member above them shifts both values.
		/// </summary>
		WindowClosed,

		/// <summary>
		/// Indicates the USB device is preparing to WRITE data to the device.
		/// </summary>
		PrepareWriteOperation
	}

	/// <summary>
	/// Serial-port and CP210x interop declarations.
	/// </summary>
	public static class MyAPI
	{
		/// <summary>
		/// Settings structure read by GetCommState and written back by SetCommState.
		/// </summary>
		public struct DCB
		{
			public int DCBlength;

			/// <summary>
			/// Line speed in bits per second.
			/// </summary>
			public uint BaudRate;

			/// <summary>
			/// Packs the bit fields listed below; flags are combined with OR, e.g. fBinary with
			/// fOutxCtsFlow gives 1 | 4 = 5.
			/// </summary>
			public uint Flags;

			public ushort WReserved;

			public ushort XonLim;

			public ushort XoffLim;

			/// <summary>
			/// Number of data bits in each transmitted byte.
			/// </summary>
			public byte ByteSize;

			public byte Parity;

			/// <summary>
			/// Win32 codes: 0 means one stop bit, 1 means one and a half, 2 means two.
			/// </summary>
			public byte StopBits;

			public sbyte XonChar;

			public sbyte XoffChar;

			public sbyte ErrorChar;

			public sbyte EofChar;

			public sbyte EvtChar;

			public ushort WReserved1;

			// DC_B and Flags have the following structure
			// (taken from http://msdn.microsoft.com/en-us/library/ms810467.aspx)
			// Note that I've transformed bit values to numbers
			//  bitname		        bitposition		 bitmask
			// (dec, to convert 1 << position to decimal)
			//  fBinary				0               1
			//  fParity				1               2
			//  fOutxCtsFlow		2               4
			//  fOutxDsrFlow		3               8
			//  fDtrControl			4-5            16
			//  fDsrSensitivity		6              32
			//  fTXContinueOnXoff   7              64
			//  fOutX               8             128
			//  fInX                9             256
			//  fErrorChar          10            512
			//  fNull               11           1024
			//  fRtsControl         12-13        8192
			//  fAbortOnError       14          16384
			//  fDummy2             15-31

			public uint FBinary;

			public uint FParity;

			public uint FOutxCtsFlow;

			public uint FOutxDsrFlow;

			public uint FDtrControl;

			public uint FDsrSensitivity;

			public uint FTXContinueOnXoff;

			public uint FOutX;

			public uint FInX;

			public uint FErrorChar;

			public uint FNull;

			public uint FRtsControl;

			public uint FAbortOnError;
		}

		/// <summary>
		/// Read total timeout in milliseconds = ReadTotalTimeoutMultiplier × bytes requested +
		/// ReadTotalTimeoutConstant; multiplier 10 and constant 100 on a 50-byte read gives 600 ms.
		/// </summary>
		public struct COMMTIMEOUTS
		{
			/// <summary>
			/// Longest gap allowed between two received bytes, in milliseconds.
			/// </summary>
			public uint ReadIntervalTimeout;

			public uint ReadTotalTimeoutMultiplier;

			public uint ReadTotalTimeoutConstant;

			/// <summary>
			/// The write total timeout follows the same formula, using the bytes to write.
			/// </summary>
			public uint WriteTotalTimeoutMultiplier;

			public uint WriteTotalTimeoutConstant;
		}

		/// <summary>
		/// Holds -1, which lies outside the status codes listed below.
		/// </summary>
		public const int CP210x_STATUS = -1;

		/// <summary>
		/// Status codes returned by the CP210x functions; 0 is success, any other value is a
		/// failure.
		/// </summary>
		public const int CP210x_SUCCESS = (0x00);
		public const int CP210x_DEVICE_NOT_FOUND = (0xFF);
		public const int CP210x_INVALID_HANDLE = (0x01);
		public const int CP210x_INVALID_PARAMETER = (0x02);
		public const int CP210x_DEVICE_IO_FAILED = (0x03);
		public const int CP210x_FUNCTION_NOT_SUPPORTED = (0x04);
		public const int CP210x_GLOBAL_DATA_ERROR = (0x05);
		public const int CP210x_FILE_ERROR = (0x06);
		public const int CP210x_COMMAND_FAILED = (0x08);
		public const int CP210x_INVALID_ACCESS_TYPE = (0x09);

		/// <summary>
		/// CreateFile returns this value, as an IntPtr, when the port cannot be opened.
		/// </summary>
		public const int INVALID_HANDLE_VALUE = -1;

		/// <summary>
		/// The status is the return value; the device count comes back through the out parameter.
		/// </summary>
		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_GetNumDevices(out int lpdwNumDevices);

		/// <summary>
		/// On success the handle is written into the ref argument and is later passed to the Get
		/// calls and to CP210x_Close.
		/// </summary>
		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_Open(uint dwDevice, ref IntPtr handle);

		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_GetProductString(uint dwDeviceNum, ref string lpvDeviceString, uint dwFlags);

		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_Close(IntPtr handle);

		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_GetDeviceVid(IntPtr handle, [In] ref uint vid);

		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_GetDevicePid(IntPtr handle, [In] ref uint pid);

		[DllImport("CP210xManufacturing.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210x_GetDeviceSerialNumber(IntPtr handle, [In] ref byte serialnum, ref byte bytelength, bool convertToAscii);

		/// <summary>
		/// Fills a caller-allocated byte array; bytelength returns the number of bytes written.
		/// </summary>
		[DllImport("CP210xRuntime.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210xRT_GetDeviceProductString(IntPtr handle, byte[] productString,
			ref byte bytelength, bool convertToAscii);

		[DllImport("CP210xRuntime.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int CP210xRT_GetDeviceSerialNumber(IntPtr handle, byte[] serialNumber,
			ref byte bytelength, bool convertToAscii);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool WaitCommEvent(IntPtr hFile, out uint lpEvtMask, IntPtr lpOverlapped);

		[DllImport("kernel32.dll")]
		public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState,
			string lpName);

		/// <summary>
		/// Returns 0 when the object is signalled and 0x102 when the timeout expires first.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

		/// <summary>
		/// With bWait true the call blocks until the overlapped operation finishes.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool GetOverlappedResult(IntPtr hFile, [In] ref System.Threading.NativeOverlapped lpOverlapped,
			out uint lpNumberOfBytesTransferred, bool bWait);

		// The other functions I use are ported over by the examples - 
		// there are plenty of examples around on how to do this.
		[DllImport("kernel32.dll")]
		public static extern bool SetupComm(IntPtr hFile, uint dwInQueue, uint dwOutQueue);

		/// <summary>
		/// The flags argument must include FILE_FLAG_OVERLAPPED for the overlapped ReadFile,
		/// WriteFile and WaitCommEvent calls to run asynchronously.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr CreateFile(
	[MarshalAs(UnmanagedType.LPTStr)] string fileName,
	[MarshalAs(UnmanagedType.U4)] FileAccess fileAccess,
	[MarshalAs(UnmanagedType.U4)] FileShare fileShare,
	IntPtr securityAttributes,
	[MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
	int flags,
	IntPtr template);

		[DllImport("kernel32", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// Port settings are changed by read, modify, write: call GetCommState first so untouched
		/// fields keep their current values.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern bool GetCommState(IntPtr hFile, ref DCB lpDCB);

		[DllImport("kernel32.dll")]
		public static extern bool SetCommState(IntPtr hFile, [In] ref DCB lpDCB);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetCommTimeouts(IntPtr hFile, ref COMMTIMEOUTS lpCommTimeouts);

		[DllImport("kernel32.dll")]
		public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer,
			int nNumberOfBytesToRead, out int lpNumberOfBytesRead, [In] ref System.Threading.NativeOverlapped lpOverlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer,
			int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, [In] ref System.Threading.NativeOverlapped lpOverlapped);

		/// <summary>
		/// dwFlags selects which queues to clear and whether pending reads or writes are aborted.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool PurgeComm(IntPtr hFile, int dwFlags);
	}
}
