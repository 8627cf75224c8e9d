/*
 * Finds one serial-port device by scanning COM1 to COM256 through MyAPI, tracks its power and mode
 * with a polling timer, reads its memory-map data with checksum retries, and writes new firmware
 * blocks through its boot loader. CreateWindow starts a hidden RegisterWindow and the timer on a
 * message loop. The window's connect notice and each timer tick update shared static state, and a
 * tick that finds the device idle, connected and powered stops the timer and starts the read on a
 * background task. After a read, ProcessDeviceActivity raises ReadCompleted and, when the device
 * reports boot loader mode, asks subscribers for an image through PrepareDeviceWrite;
 * ProcessFirmwareUpdate then writes it and raises WriteCompleted. All state lives in static fields
 * shared by the UI thread, the timer and the task; Locker serializes port scans and comTXTask
 * marks work in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.AccessControl;
using CommonLibrary;
using Renrerio.ClassLibrary.SysCoreLib;
using NLog;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    /// <summary>
    /// Being static lets GroupArray be declared as an extension method; all members share one set
    /// of static fields, so the process tracks one device at a time.
    /// </summary>
    public static class USBController
    {

        /// <summary>
        /// Mode byte the device returns to the "T" command; CheckDeviceState and
        /// CheckDeviceStateDuringPolling map any other byte, or no reply at all, to None, which
        /// PollCOMPort treats as powered off.
        /// </summary>
        private enum DPNCheckState
        {
            None = -1,
            StandByMode = 0x30,
            TransferMode = 0x31,
            BootLoaderMode = 0x32
        }

        /// <summary>
        /// First byte of the two-byte reply read by CheckDeviceReply; ACK and NAK use the standard
        /// ASCII control codes, and any other byte maps to None.
        /// </summary>
        private enum DPNCheckReply
        {
            None = -1,
            ACK = 0x06,
            NAK = 0x15
        }

        /// <summary>
        /// Second byte of the same reply; WriteCOMPort puts the value's name into exception
        /// messages through ToString, and None means no byte arrived or the byte is not listed.
        /// </summary>
        private enum DPNCheckStatus
        {
            None = -1,
            OK = 0x30,
            ERROR_CHECKSUM = 0x31,
            ERROR_MEM_NOT_ERASED = 0x32,
            ERROR_MEM_CANT_WRITE = 0x33,
            ERROR_ADDRESS_INVALID = 0x34,
            ERROR_ADDRESS_NOT_RECEIVED = 0x35,
            Error7 = 0x37,
            Error8 = 0x38,
            Error9 = 0x39

        }

        /// <summary>
        /// Selects which worker StartNewThread runs on the background task.
        /// </summary>
        private enum DPNCheckProcess
        {
            ReadProcess = 0,
            WriteProcess = 1,
            PollCOMPort = 2
        }


        private delegate void CloseDelegate();

        public delegate void USBControllerEventHandler(object sender, USBControllerEventArgs e);
        /// <summary>
        /// Hidden window that receives device notices; it is built once, and while it is non-null
        /// CreateWindow does not start a second message loop.
        /// </summary>
        static private RegisterWindow frmEmpty = null;
        /// <summary>
        /// Background task currently reading, writing or polling; IsDeviceBusy and WaitForThread
        /// look at it to keep two port sessions from overlapping.
        /// </summary>
        static private Task comTXTask = null;
        /// <summary>
        /// Set from the window's connect notice and by PollCOMPort when exactly one matching port
        /// is found; the public availability checks also require isDevicePoweredOn.
        /// </summary>
        static private bool isDeviceConnected = false;

        /// <summary>
        /// Serializes PollCOMPort between the IsDeviceConnected getter and the timer tick.
        /// </summary>
        static private readonly object Locker = new object();

        public static event USBControllerEventHandler DeviceConnected;
        public static event USBControllerEventHandler WindowClosed;
        public static event USBControllerEventHandler ReadCompleted;
        public static event USBControllerEventHandler WriteCompleted;
        public static event USBControllerEventHandler PrepareDeviceWrite;

        /// <summary>
        /// Port session shared by the read and write work; PollCOMPort only updates device state
        /// while this is null, and each worker disposes it and sets it back to null when done.
        /// </summary>
        static private SerialCom serialCOM = null;
        /// <summary>
        /// Class identifier handed to RegisterWindow when the window is built.
        /// </summary>
        static private Guid sLDevice = new Guid("a2a39220-39f4-4b88-aecb-3d86a35dc748");
        static private string deviceCOMPort = String.Empty;
        /// <summary>
        /// Received chunks, one array per WaitForRXBuffer call; BufferRead joins them into one
        /// array.
        /// </summary>
        static private List<byte[]> bufferRead = new List<byte[]>();
        /// <summary>
        /// Byte count of the latest single read, not the total over all chunks.
        /// </summary>
        static private int bufferReadBytes = 0;
        /// <summary>
        /// Firmware image supplied by a PrepareDeviceWrite subscriber; an empty array means there
        /// is nothing to write.
        /// </summary>
        static private byte[] bufferWrite = new byte[0];
        /// <summary>
        /// Bytes actually written during the latest ProcessFWBlocks run.
        /// </summary>
        static private int bufferWriteBytes = 0;
        static private uint deviceVID = 0;
        static private uint devicePID = 0;
        /// <summary>
        /// Reset to 63 chars by ClearStaticContent and replaced by the regex match in the connect
        /// notice or by the serial-number query in PollCOMPort.
        /// </summary>
        static private char[] deviceSerialNum = new char[63];
        /// <summary>
        /// Last mode reported by the device; ProcessDeviceActivity checks it to decide whether to
        /// continue into the firmware write.
        /// </summary>
        static private DPNCheckState deviceState = DPNCheckState.None;
        /// <summary>
        /// Reply and status are set together by CheckDeviceReply after each boot loader command or
        /// block transfer.
        /// </summary>
        static private DPNCheckReply deviceReply = DPNCheckReply.None;
        static private DPNCheckStatus deviceStatus = DPNCheckStatus.None;
        /// <summary>
        /// True only when the latest polling probe got a known mode byte back.
        /// </summary>
        static private bool isDevicePoweredOn = false;
        /// <summary>
        /// Created in CreateWindow; its ticks drive PollingTicker until a powered device is found.
        /// </summary>
        static private CustomTimer tmrPolling;
        /// <summary>
        /// Values handed to the timer as its Interval and MaxTimeInSeconds.
        /// </summary>
        static private int timerInterval = 1000;
        static private long timerMaxSeconds = 600;
        /// <summary>
        /// Set by PollCOMPort when more than one matching port answers; only then do scan errors
        /// surface from PollingTicker.
        /// </summary>
        static private bool isMultipleDevicesConnected = false;
        /// <summary>
        /// Generation number CheckDeviceSerialNumber returns for first-generation units; it selects
        /// the plain command names instead of the ones ending in 2.
        /// </summary>
        static private int first_version_device = 1;
        static private Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");

        // DEVICE INFO
        public static System.Guid DeviceClassId
        {
            get
            {
                defaultLogger.Info("DPNCHECK: DeviceClassId = {0}", sLDevice);
                return sLDevice;
            }
            set
            {
                sLDevice = value;
            }
        }
        /// <summary>
        /// Empty until PollCOMPort finds a single device; ClearStaticContent empties it again.
        /// </summary>
        public static string COMPortName
        {
            get
            {
                defaultLogger.Info("DPNCHECK: COMPortName = {0}", deviceCOMPort);
                return deviceCOMPort;
            }
            set
            {
                deviceCOMPort = value;
            }
        }
        /// <summary>
        /// Runs a fresh port scan under Locker before answering, so reading it can change
        /// isDeviceConnected, deviceCOMPort, deviceSerialNum and isDevicePoweredOn; scan errors,
        /// including the multiple-device exception, are swallowed here.
        /// </summary>
        public static bool IsDeviceConnected
        {
            get
            {
                lock (Locker)
                {
                    try
                    {
                        PollCOMPort();
                    }
                    catch (Exception) { }
                }

                defaultLogger.Info("DPNCHECK: isDeviceConnected = {0} , isDevicePoweredOn = {1}",
                                                                                (isDeviceConnected ? "Yes" : "No"),
                                                                                (isDevicePoweredOn ? "On" : "Off"));


                return isDeviceConnected && isDevicePoweredOn;
            }
        }
        /// <summary>
        /// Same answer without scanning, for code already running inside a read or write.
        /// </summary>
        public static bool IsDeviceConnectedCached
        {
            get
            {
                return isDeviceConnected && isDevicePoweredOn;
            }
        }

        public static bool IsConnected
        {
            get
            {
                return isDeviceConnected;
            }
        }
        public static bool IsPowered
        {
            get
            {
                return isDevicePoweredOn;
            }
        }
        /// <summary>
        /// True while the last started task has not finished; a null task means idle.
        /// </summary>
        public static bool IsDeviceBusy
        {
            get
            {
                return ((comTXTask != null) && (!comTXTask.IsCompleted));
            }
        }
        public static int BufferWriteBytes
        {
            get
            {
                defaultLogger.Info("DPNCHECK: BufferWriteBytes = {0})", bufferWriteBytes);
                return bufferWriteBytes;
            }
        }
        public static string DeviceSerialNum
        {
            get
            {
                return new string(deviceSerialNum);
            }
        }
        /// <summary>
        /// Formatted as uppercase hex without padding, e.g. a value of 0xABC gives "ABC".
        /// </summary>
        public static string DeviceVID
        {
            get
            {
                defaultLogger.Info("DPNCHECK: DeviceVID = {0})", deviceVID.ToString("X"));
                return deviceVID.ToString("X");
            }
        }
        public static string DevicePID
        {
            get
            {
                defaultLogger.Info("DPNCHECK: devicePID = {0})", devicePID.ToString("X"));
                return devicePID.ToString("X");
            }
        }

        public static int DefaultBytesToRead
        {
            get
            {
                defaultLogger.Info("DPNCHECK: DefaultBytesToRead = {0})", 1024);
                return 1024;
            }
        }
        /// <summary>
        /// Matches the 100000-byte block size that WriteCOMPort passes to GroupArray.
        /// </summary>
        public static int DefaultBytesToWrite
        {
            get
            {
                defaultLogger.Info("DPNCHECK: DefaultBytesToWrite = {0})", 100000);
                return 100000;
            }
        }

        /// <summary>
        /// Builds a new joined copy on every access and returns null, not an empty array, when no
        /// bytes were stored; chunks of 3 and 2 bytes come back as one 5-byte array.
        /// </summary>
        public static byte[] BufferRead
        {
            get
            {
                List<byte> byteArray = new List<byte>();
                byte[] buffer = null;
                int bufferLength = 0;

                foreach (byte[] packetArray in bufferRead)
                {
                    byteArray.AddRange(packetArray);
                    bufferLength += packetArray.Length;
                }

                if (bufferLength > 0)
                {
                    buffer = new byte[bufferLength];
                    byteArray.CopyTo(buffer);
                }

                return buffer;
            }
        }
        public static int BufferReadBytes
        {
            get
            {
                defaultLogger.Info("DPNCHECK: BufferReadBytes = {0})", bufferReadBytes);
                return bufferReadBytes;
            }
        }

        public static SerialCom SerialCom
        {
            get
            {
                return serialCOM;
            }
        }

        /// <summary>
        /// USB device event - activated when removable device is connected or disconnected
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnDeviceConnected(object sender, USBControllerEventArgs e)
        {
            // Overwrites the flag in the args with the static value, which
            // FrmEmpty_DeviceConnected sets just before raising this.
            e.SetDeviceConnected(isDeviceConnected);
            if (DeviceConnected != null)
            {
                DeviceConnected(sender, e);
            }
        }
        /// <summary>
        /// USB device event - activated when DPNCheck form is closed
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnWindowClosed(object sender, FormClosedEventArgs e)
        {
            if (WindowClosed != null)
            {
                // Wraps the form's close notice in the controller's own event args with no
                // exception.
                WindowClosed(sender, new USBControllerEventArgs(EventType.WindowClosed, null));
            }
        }
        /// <summary>
        /// USB COM port event - activated when DPNCheck was closed
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnWindowClosed(object sender, USBControllerEventArgs e)
        {
            if (WindowClosed != null)
            {
                WindowClosed(sender, e);
            }
        }
        /// <summary>
        /// USB COM port event - activated when data has been read from serial port
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnReadCompleted(object sender, USBControllerEventArgs e)
        {
            // Hands the shared read chunks and count to the args by reference before subscribers
            // run.
            e.SetBuffer(ref bufferRead, ref bufferReadBytes);
            e.SetDeviceConnected(IsDeviceConnectedCached);
            if (ReadCompleted != null)
            {
                ReadCompleted(sender, e);
            }
        }
        /// <summary>
        /// USB COM port event - activated when all necessary checks have been completed to start writing to COM port
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnPrepareDeviceWrite(object sender, USBControllerEventArgs e)
        {
            e.SetDeviceConnected(IsDeviceConnectedCached);
            // The write path runs only when a subscriber exists and the preceding read succeeded;
            // the state is cleared before the subscriber runs, so the buffer it supplies is not
            // wiped.
            if ((PrepareDeviceWrite != null) && (e.Status == EventStatus.Successfull))
            {
                // clean up the static fields
                ClearStaticContent();
                // notify the form controller to provide the necessary data to write
                PrepareDeviceWrite(sender, e);
                // save the write buffer 
                bufferWrite = e.Buffer;
                // Runs synchronously on the caller's thread, which is the read task when called
                // from ProcessDeviceActivity.
                ProcessFirmwareUpdate();
            }
        }
        /// <summary>
        /// USB COM port event - activated when data has been written to serial port
        /// </summary>
        /// <param name="sender">the object that raised the event</param>
        /// <param name="e">event data</param>
        public static void OnWriteCompleted(object sender, USBControllerEventArgs e)
        {
            // Reports bufferWriteBytes, which ProcessFWBlocks adds up from each block write.
            e.SetBuffer(ref bufferWrite, ref bufferWriteBytes);
            e.SetDeviceConnected(IsDeviceConnectedCached);
            if (WriteCompleted != null)
            {
                WriteCompleted(sender, e);
            }
        }

        /*---------------------------------------------------------------------------methods-------------------------------------------------------------------------------------*/

        /// <summary>
        /// this method must be invoked in background thread, since .Run() method will execute upon form creation
        /// </summary>
        public static void CreateWindow()
        {
            try
            {
                // Clear previous  static data
                ClearStaticContent();
                // start the background thread with storing the communication data
                if (frmEmpty == null)
                {
                    // Only the first call builds the window and timer; later calls just clear
                    // state and return, since frmEmpty stays set.
                    frmEmpty = new RegisterWindow(sLDevice);
                    frmEmpty.Text = Properties.Resources.SLV_001_01_USB_Verify_DPNCheck_Device;
                    frmEmpty.Visible = false;
                    frmEmpty.StartPosition = FormStartPosition.CenterScreen;
                    frmEmpty.DeviceConnected += new RegisterWindow.RegisterWindowEventHandler(FrmEmpty_DeviceConnected);
                    frmEmpty.FormClosed += new FormClosedEventHandler(OnWindowClosed);

                    // update time
                    tmrPolling = new CustomTimer();
                    tmrPolling.Interval = timerInterval;
                    tmrPolling.MaxTimeInSeconds = timerMaxSeconds;
                    tmrPolling.OnTimerTick += new CustomTimer.Tick(PollingTicker);
                    // The timer starts before the message loop, so polling begins even if no
                    // device notice ever arrives.
                    tmrPolling.Start();


                    // Starts a message loop with no main form on this thread and blocks here until
                    // the loop ends, which keeps the hidden window receiving notices.
                    Application.Run();
                }
            }
            catch (Exception ex)
            {
                // Marks the failure with a thread-ending severity for subscribers of WindowClosed.
                USBCOntrollerException myException = new USBCOntrollerException("USBController.CreateWindow()" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                                ExceptionSeverity.CriticalKillThread, ex);
                // if creation of the form failed - signal the event. Note: DO NOT call Application.Exit(), because it kills the session
                OnWindowClosed(frmEmpty, new USBControllerEventArgs(EventType.WindowClosed, myException));
            }
        }
        /// <summary>
        /// Parses IDs from the device path in the buffer, records the connect flag, rewrites the
        /// registry filter entry, then restarts or stops polling; the finally always raises
        /// DeviceConnected, carrying the wrapped exception if any step failed.
        /// </summary>
        static void FrmEmpty_DeviceConnected(object sender, USBControllerEventArgs e)
        {
            USBCOntrollerException myException = null;
            try
            {
                // Clear previous  static data
                ClearStaticContent();
                
                // check for exception
                if (e.Status != EventStatus.Successfull)
                {
                    // A failed notice is rethrown so the catch below wraps it for DeviceConnected.
                    throw e.Exception;
                }

                if (e.ByteLength > 0)
                {
                    string devicePath = System.Text.Encoding.ASCII.GetString(e.Buffer);
                    // The buffer holds the device path as ASCII; for a path containing
                    // vid_ABCD&pid_1234#0001# the groups give VID 0xABCD, PID 0x1234 and serial
                    // "0001". Matching ignores case, and a path without the pattern leaves the
                    // cleared values in place.
                    Regex regexValue = new Regex("vid_(?<vid>[a-zA-z0-9]+)&Pid_(?<pid>[a-zA-z0-9]+)#(?<serial>[0-9]+)#", RegexOptions.IgnoreCase);
                    Match myMatch = regexValue.Match(devicePath);
                    
                    if (myMatch.Success)
                    {
                        // Base-16 conversion throws on a letter beyond F, and the catch turns that
                        // into a failed notice.
                        deviceVID = Convert.ToUInt32(myMatch.Groups["vid"].Value, 16);
                        devicePID = Convert.ToUInt32(myMatch.Groups["pid"].Value, 16);
                        deviceSerialNum = myMatch.Groups["serial"].Value.ToCharArray();
                    }
                }
                // update the static isDeviceConnected variable
                isDeviceConnected = e.IsDeviceConnected;

                // Disable\Enable USB Serial enumeration service
                ToggleSerialEnumeration(false);

                // Before new thread is started ensure that the old one has no racing condition with the new thread
                WaitForThread();

                // A new connection restarts the timer from zero; a removal clears the power flag
                // and the session reference, so the next scan is allowed to update state again.
                if (e.IsDeviceConnected)
                {
                    tmrPolling.Stop();
                    tmrPolling.Start();
                }
                else
                {
                    tmrPolling.Stop();
                    isDevicePoweredOn = false;
                    serialCOM = null;
                }
            }
            catch (Exception ex)
            {
                myException = new USBCOntrollerException("USBController._frmEmpty_DeviceConnected()" + Properties.Resources.SLV_001_01_USB_Failed, ExceptionSeverity.CriticalKillThread, ex);
            }
            finally
            {
                // signal the event
                OnDeviceConnected(frmEmpty, new USBControllerEventArgs(EventType.USBConnected, myException));
            }
        }
        /// <summary>
        /// Blocks up to 10 seconds for an unfinished task; a task that ended with an error makes
        /// Wait throw, and that error is dropped here.
        /// </summary>
        static private void WaitForThread()
        {
            try
            {
                if (comTXTask != null)
                {
                    if (!comTXTask.IsCompleted)
                        comTXTask.Wait(10000);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Waits for the previous task before storing the new one in comTXTask, so IsDeviceBusy
        /// reflects the latest work; each worker runs on the thread pool through
        /// Task.Factory.StartNew.
        /// </summary>
        static private void StartNewThread(DPNCheckProcess process)
        {
            // Before new thread is started ensure that task.Wait() has been processed deviceTask (delegate read() in window's load event)
            WaitForThread();
            switch (process)
            {
                case DPNCheckProcess.ReadProcess:
                    {
                        comTXTask = Task.Factory.StartNew(ProcessDeviceActivity);
                    }
                    break;
                case DPNCheckProcess.WriteProcess:
                    {
                        comTXTask = Task.Factory.StartNew(ProcessFirmwareUpdate);
                    }
                    break;
                case DPNCheckProcess.PollCOMPort:
                    {
                        try
                        {
                            comTXTask = Task.Factory.StartNew(PollCOMPort);
                        }
                        catch (Exception) { }
                    }
                    break;
            }
        }
        /// <summary>
        /// Scans ports under Locker only when no task is running. Then, if still idle and the
        /// device is connected and powered, it stops the timer and starts the read task. Scan
        /// errors are kept only when several devices were found; in that case the timer stops and
        /// ReadCompleted carries the error.
        /// </summary>
        static private void PollingTicker()
        {
            USBCOntrollerException myException = null;

            try
            {
                if (!IsDeviceBusy)
                {
                    lock (Locker)
                    {
                        try
                        {
                            PollCOMPort();
                        }
                        catch (Exception)
                        {
                            // A failure with zero or one device is ignored, so the next tick
                            // simply tries again.
                            if (isMultipleDevicesConnected)
                                throw;
                        }
                    }
                }

                if (!IsDeviceBusy)
                {
                    // Stopping the timer first ends further ticks until something restarts it,
                    // such as a new connect notice.
                    if (IsDeviceConnectedCached)
                    {
                        tmrPolling.Stop();
                        StartNewThread(DPNCheckProcess.ReadProcess);
                    }
                }
            }
            catch (USBCOntrollerException ex)
            {
                // Keeps the inner severity; any other exception becomes a warning.
                myException = new USBCOntrollerException("USBController.PollingTicker()" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                                ex.Severity, ex);
            }
            catch (Exception ex)
            {
                myException = new USBCOntrollerException("USBController.PollingTicker()" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                                ExceptionSeverity.WarningInformation, ex);
            }
            finally
            {
                // if the device is disconnected then signal an exception and stop polling, also clear up the controller
                if ((myException != null) && (isMultipleDevicesConnected))
                {
                    tmrPolling.Stop();
                    OnReadCompleted(frmEmpty, new USBControllerEventArgs(EventType.ReadOperation, myException));
                }
            }
        }
        /// <summary>
        /// Opens the port if needed and writes bufferWrite through WriteCOMPort when it is
        /// non-empty. The finally always disposes the session and raises WriteCompleted, with a
        /// null exception when the device was not connected or the write succeeded.
        /// </summary>
        static private void ProcessFirmwareUpdate()
        {
            USBCOntrollerException myException = null;

            try
            {
                // This getter rescans while serialCOM is null, which also sets deviceCOMPort again
                // after ClearStaticContent emptied it.
                if (IsDeviceConnected)
                {
                    if (serialCOM == null)
                    {
                        serialCOM = new SerialCom(deviceCOMPort);
                        serialCOM.Open();
                    }
                    serialCOM.Flush();

                    if (bufferWrite.Length != 0)
                    {
                        WriteCOMPort();
                    }
                }
            }
            catch (USBCOntrollerException ex)
            {
                myException = new USBCOntrollerException("USBController.WriteFWUpdate()" + Properties.Resources.SLV_001_01_USB_Failed, ex.Severity, ex);
            }
            catch (Exception ex)
            {
                myException = new USBCOntrollerException("USBController.WriteFWUpdate()" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                     ExceptionSeverity.WarningInformation, ex);
            }
            finally
            {
                if (serialCOM != null)
                {
                    serialCOM.Dispose();
                    serialCOM = null;
                }
                OnWriteCompleted(frmEmpty, new USBControllerEventArgs(EventType.WriteOperation, myException));
            }
        }
        /// <summary>
        /// Resets buffers, port name, serial number, reply and status; deviceState, deviceVID,
        /// devicePID and the connect and power flags keep their values, so later checks still see
        /// the last known device.
        /// </summary>
        static private void ClearStaticContent()
        {
            bufferRead.Clear();
            bufferReadBytes = 0;
            bufferWrite = new byte[0];
            bufferWriteBytes = 0;
            deviceCOMPort = string.Empty;
            deviceSerialNum = new char[63];
            deviceReply = DPNCheckReply.None;
            deviceStatus = DPNCheckStatus.None;
        }
        /// <summary>
        /// Read task body: rescans, opens a session and runs ReadCOMPort, then always disposes the
        /// session before reporting. ReadCompleted fires in every case; AccessDeniedException and
        /// BadCRCException pass through unchanged, while other errors are wrapped. When deviceState
        /// is BootLoaderMode, the same thread goes on into the firmware write path.
        /// </summary>
        static private void ProcessDeviceActivity()
        {
            USBCOntrollerException myException = null;

            try
            {
                try
                {
                    if (IsDeviceConnected)
                    {
                        if (serialCOM == null)
                        {
                            serialCOM = new SerialCom(deviceCOMPort);
                        }
                        serialCOM.Open();
                        serialCOM.Flush(); 

                        // Transfer mode ?
                        ReadCOMPort();
                    }
                }
                finally
                {
                    // Disposing before the events lets ProcessFirmwareUpdate start its own session
                    // and lets its rescan update state, since both depend on serialCOM being null.
                    if (serialCOM != null)
                    {
                        serialCOM.Dispose();
                        serialCOM = null;
                    }
                }
            }
            catch (AccessDeniedException ex)
            {
                myException = ex;
                defaultLogger.Info(ex.Message);
            }
            catch (BadCRCException ex)
            {
                myException = ex;
            }
            catch (USBCOntrollerException ex)
            {
                myException = new USBCOntrollerException("ProcessDeviceActivity" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                                    ex.Severity, ex);
            }
            catch (Exception ex)
            {
                myException = new USBCOntrollerException("ProcessDeviceActivity" + Properties.Resources.SLV_001_01_USB_Failed,
                                                                    ExceptionSeverity.WarningInformation, ex);
            }
            finally
            {
                OnReadCompleted(frmEmpty, new USBControllerEventArgs(EventType.ReadOperation, myException));
                if (deviceState == DPNCheckState.BootLoaderMode)
                {
                    // Passes this read's error along; OnPrepareDeviceWrite does nothing unless the
                    // status is successful.
                    USBController.OnPrepareDeviceWrite(frmEmpty, new USBControllerEventArgs(EventType.PrepareWriteOperation, myException));
                }
            }
        }
        /// <summary>
        /// Sends a command as ASCII with a trailing NUL, e.g. "T" goes out as 2 bytes, then pauses
        /// 60 ms for the device. A short write throws an exception whose message depends on the
        /// command, but "SERIALR" returns before that check. Otherwise it returns true, so it can
        /// sit at the end of a loop condition.
        /// </summary>
        static private bool SignalDevice(string sendChar)
        {
            int noWrittenBytes = 0;
            string command = sendChar;

            sendChar += "\0";
            char[] charValue = sendChar.ToCharArray();

            byte[] signal = System.Text.Encoding.ASCII.GetBytes(charValue);

            serialCOM.Write(signal, out noWrittenBytes);
            System.Threading.Thread.Sleep(60);
            if (command == "SERIALR")
            {
                defaultLogger.Info("DPNCHECK: Get Device S/N#");
                return true;
            }
            if (noWrittenBytes != charValue.Length)
            {
                defaultLogger.Info("DPNCHECK: SignalDevice->{0}", "NMX command");
                switch (command)
                {
                    case ("COMAPP"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Transfer_Of__Data, ExceptionSeverity.WarningInformation);
                    case ("BADCRC"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Transfer_Of_Data_Invalid_crc, ExceptionSeverity.WarningInformation);
                    case ("BADCRC2"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Transfer_Of_Data_Invalid_crc, ExceptionSeverity.WarningInformation);
                    case ("OK"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Data_Is_Validated, ExceptionSeverity.WarningInformation);
                    case ("T"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Check_State, ExceptionSeverity.WarningInformation);
                    case ("U"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_For_FW_Update, ExceptionSeverity.WarningInformation);
                    case ("G"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Load_New_Firmware, ExceptionSeverity.WarningInformation);
                    case ("BSL"):
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Unable_To_Write_Boot_Loader_Mode, ExceptionSeverity.WarningInformation);
                    default:
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Trying_To_Signal_She_Device, ExceptionSeverity.WarningInformation);
                }
            }
            return true;
        }

        /// <summary>
        /// Splits an array into consecutive chunks of groupSize with a shorter last chunk: 250000
        /// bytes in groups of 100000 give 100000, 100000 and 50000. An array shorter than groupSize
        /// becomes one chunk, and an empty array gives an empty list.
        /// </summary>
        static IList<T[]> GroupArray<T>(this T[] array, int groupSize)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (groupSize <= 0)
                throw new ArgumentException(Properties.Resources.SLV_001_01_USB_Group_Size_Must_Be_Greater, "groupSize");

            IList<T[]> chunks = new List<T[]>();

            // Don't copy any data if the group size is greater than the list size.
            if (array.Length < groupSize)
                groupSize = array.Length;

            T[] chunk = new T[groupSize];

            for (int i = 0; i < array.Length; i++)
            {
                // Each multiple of groupSize starts a new chunk sized to what is left, capped at
                // groupSize.
                if (i % groupSize == 0)
                {
                    // Create a new chunk and add it to our list of chunks.
                    if ((array.Length - i) < groupSize)
                    {
                        chunk = new T[array.Length - i];
                    }
                    else
                    {
                        chunk = new T[groupSize];
                    }
                    chunks.Add(chunk);
                }

                // The position within the chunk is i modulo groupSize, e.g. i = 100005 lands at
                // index 5 of the second chunk.
                chunk[i % groupSize] = array[i];
            }

            return chunks;
        }
        /// <summary>
        /// Does one read of up to expectedBytes, stores what arrived as a new chunk trimmed to its
        /// length, sets bufferReadBytes to that count and pauses 60 ms; a zero or negative size
        /// does nothing and leaves bufferReadBytes unchanged.
        /// </summary>
        static private void WaitForRXBuffer(int expectedBytes)
        {
            if (expectedBytes > 0)
            {
                int readNoBytes = 0;
                byte[] readRXBuffer = new byte[expectedBytes];
                serialCOM.Read(readRXBuffer, out readNoBytes);
                bufferReadBytes = readNoBytes;
                if (expectedBytes > readNoBytes)
                {
                    byte[] readRXBuffer2 = new byte[readNoBytes];
                    Array.Copy(readRXBuffer, readRXBuffer2, readNoBytes);
                    bufferRead.Add(readRXBuffer2);
                }
                else if (expectedBytes > 0)
                {
                    bufferRead.Add(readRXBuffer);
                }
                System.Threading.Thread.Sleep(60);
            }
        }
        /// <summary>
        /// Adds the bytes from indexPacketStart up to, but not including, indexPacketCRC into a
        /// 16-bit sum that wraps past 65535, and compares it with the two bytes at indexPacketCRC
        /// read in machine byte order; for bytes 0x10, 0x20 and 0x30 the sum is 0x0060. A
        /// second-generation packet whose sum is zero is accepted without comparing.
        /// </summary>
        static private bool ValidateCRCCurrentPacket(byte[] buffer, ModelDevice modelDevice, int indexPacketStart, int indexPacketCRC)
        {
            ushort checkSumCalc = 0;
            ushort crc = BitConverter.ToUInt16(buffer, indexPacketCRC);

            for (int index = indexPacketStart; index < indexPacketCRC; index++)
            {
                checkSumCalc += BufferRead[index];
            }

            if ((modelDevice == ModelDevice.SecondGenerationDevice) && (checkSumCalc == 0))
            {
                return true;
            }
            else
            {
                if (crc != checkSumCalc)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks the data only once more than 2 bytes arrived, and reports valid otherwise.
        /// MemoryMap.MapUsbBufferPktIndex supplies the generation and a packet index, and the CRC
        /// is taken to start one byte before that index. For second-generation data, a second
        /// packet starts 2 bytes after the first CRC and ends with a CRC in the last 2 bytes. With
        /// index 101 and 300 bytes, bytes 0 to 99 are checked against 100 and 101, and bytes 102 to
        /// 297 against 298 and 299.
        /// </summary>
        static private bool ValidateCRCPacket()
        {
            bool isCRCValid = true;
            if (bufferReadBytes > 2)
            {
                ModelDevice devGen = ModelDevice.FirstGenerationDevice;
                int indexPacketStart = 0;
                int indexPacketCRC = 0;
       
                MemoryMap.MapUsbBufferPktIndex(BufferRead, ref devGen, ref indexPacketCRC);

                indexPacketCRC = (indexPacketCRC - 1);

                isCRCValid = ValidateCRCCurrentPacket(BufferRead, devGen, indexPacketStart, indexPacketCRC);

                if (isCRCValid && (devGen == ModelDevice.SecondGenerationDevice))
                {
                    int indexPacketStart2 = (indexPacketCRC + 2);
                    indexPacketCRC = (BufferRead.Length - 2);
                    isCRCValid = ValidateCRCCurrentPacket(BufferRead, devGen, indexPacketStart2, indexPacketCRC);
                }
            }
            return isCRCValid;
        }
        /// <summary>
        /// Asks for the serial number to pick the generation, then asks for the mode. Only in
        /// transfer mode does it ask for the expected size and read the data, with up to 3
        /// attempts. The CRC retry command is sent only after a failed check while fewer than 3
        /// attempts were made, because the loop condition evaluates it last. After 3 bad reads it
        /// throws BadCRCException, and a good read is acknowledged with "OK".
        /// ReadFromDeviceException is swallowed.
        /// </summary>
        static private void ReadCOMPort()
        {
            try
            {
                if (IsDeviceConnectedCached)
                {
                    int devGen = first_version_device;

                    if (serialCOM == null)
                    {
                        serialCOM = new SerialCom(deviceCOMPort);
                        serialCOM.Open();
                        serialCOM.Flush();
                    }

                    // Which DPNCheck generation is connected to the COM port ?
                    devGen = CheckDeviceSerialNumber();
                    defaultLogger.Info("DPNCHECK: whatGenIsThis->{0}", devGen);

                    // Check current state of the Device
                    CheckDeviceState();

                    // In other modes the method returns without reading, leaving deviceState for
                    // ProcessDeviceActivity to check.
                    if (deviceState == DPNCheckState.TransferMode)
                    {
                        int counterRetries = 0;
                        bool isCRCValid = true;
                        // A size of zero makes WaitForRXBuffer read nothing.
                        int expectedBytes = ExpectedMemoryMapBytes(devGen);
                        defaultLogger.Info("DPNCHECK: expectedBytes->{0}", expectedBytes);
                        string badCRC = (devGen == first_version_device) ? "BADCRC" : "BADCRC2";
                        do
                        {
                            if (devGen == first_version_device)
                            {
                                defaultLogger.Info("DPNCHECK: Command->{0}", "Get Device data");
                                SignalDevice("COMAPP");
                            }
                            else
                            {
                                defaultLogger.Info("DPNCHECK: Command->{0}", "Get Device data");
                                SignalDevice("COMAPP2");
                            }

                            bufferRead.Clear(); // a retry replaces the refused read
                            WaitForRXBuffer(expectedBytes);
                            // No bytes means the device sent nothing; the loop ends with
                            // isCRCValid keeping its last value.
                            if (bufferReadBytes == 0)
                                break;

                            isCRCValid = ValidateCRCPacket();
                            // Example: a bad first read makes this 1, sends the CRC command and
                            // reads again; a third bad read makes it 3 and the loop ends without
                            // sending the command.
                            counterRetries++;

                        }
                        while ((!isCRCValid) && (counterRetries < 3) && (SignalDevice(badCRC)));

                        if (!isCRCValid)
                        {
                            defaultLogger.Info("CRC validation is invalid. Buffer data may not be accurate - " + badCRC);
                            throw new BadCRCException(Properties.Resources.SLV_001_01_USB_Buffer_Data_May_Mot_Be_Accurate, ExceptionSeverity.WarningInformation, Properties.Resources.SLV_001_01_USB_CRC_Validation_Error);
                        }
                        defaultLogger.Info("DPNCHECK: ReadCOMPort() - SignalDevice('OK')");
                        // normal operation
                        SignalDevice("OK");
                    }
                }
            }
            catch (ReadFromDeviceException)
            {
            }

        }
        /// <summary>
        /// Splits bufferWrite into 100000-byte blocks and makes sure the device is in boot loader
        /// mode. Then, up to 3 times, it sends "U", requires an ACK, writes every block and reads
        /// the reply. After a final ACK it switches the device back to transfer mode with "G". Any
        /// mode or reply it cannot reach ends in an exception, naming the last status where one
        /// exists.
        /// </summary>
        static private void WriteCOMPort()
        {
            int retries = 0;

            if (IsDeviceConnectedCached)
            {
                if (serialCOM == null)
                {
                    serialCOM = new SerialCom(deviceCOMPort);
                    serialCOM.Open();
                    serialCOM.Flush();
                }

                IList<byte[]> blockArray = GroupArray<byte>(bufferWrite, 100000);
                VerifyBootLoaderMode();
                // Throws before any block is sent when the device stays out of boot loader mode.
                if (deviceState != DPNCheckState.BootLoaderMode)
                {
                    throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Failed_To_Go_Into_Boot_Loader, ExceptionSeverity.WarningInformation);
                }
                do
                {
                    // Send "U"
                    InitializeBootLoaderMode();
                    // A missing or NAK reply to "U" ends the write at once, with no retry.
                    if (deviceReply != DPNCheckReply.ACK)
                    {
                        // unable to initialize boot loader mode
                        throw new USBCOntrollerException(deviceStatus.ToString() + Properties.Resources.SLV_001_01_USB_Failed_To_Initialize_Device_Memory,
                                                                        ExceptionSeverity.WarningInformation);
                    }

                    // Write ProcessFWBlocks into the device
                    ProcessFWBlocks(blockArray);

                    // With no readable status after the blocks, "q" is sent before the next
                    // attempt.
                    if (deviceStatus == DPNCheckStatus.None)
                    {
                        SignalDevice("q");
                    }

                    retries++;
                }
                while ((deviceReply != DPNCheckReply.ACK) && (retries < 3));

                if (deviceReply != DPNCheckReply.ACK)
                {
                    // With no status a generic failure message is used; otherwise the status name
                    // prefixes the message.
                    if (deviceStatus == DPNCheckStatus.None)
                    {
                        throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Firmware_Update_To_The_Device, ExceptionSeverity.WarningInformation);
                    }
                    throw new USBCOntrollerException(deviceStatus.ToString() + Properties.Resources.SLV_001_01_USB_Failed_To_Load_The_Firmware, ExceptionSeverity.WarningInformation);
                }

                // Sends "G" only if the device is not already back in transfer mode.
                VerifyTransferMode();
                if (deviceState != DPNCheckState.TransferMode)
                {
                    throw new USBCOntrollerException(deviceStatus.ToString() + Properties.Resources.SLV_001_01_USB_Failed_To_Go_Into_Transfer_Mode, ExceptionSeverity.WarningInformation);
                }
            }
        }
        /// <summary>
        /// Writes the blocks in order, adding each write's count to bufferWriteBytes, and reads one
        /// reply after the last block; a short write sends "q" and throws at once, so later blocks
        /// are not sent.
        /// </summary>
        static private void ProcessFWBlocks(IList<byte[]> blockArray)
        {
            int blockArrayRange = 0;
            int noWrittenBytes = 0;
            deviceReply = DPNCheckReply.None;
            bufferWriteBytes = 0;

            foreach (byte[] buffer in blockArray)
            {
                serialCOM.Write(buffer, out noWrittenBytes);
                bufferWriteBytes += noWrittenBytes;
                if (noWrittenBytes != buffer.Length)
                {
                    SignalDevice("q");
                    throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_Firmware_Update_To_The_Device,
                                                                        ExceptionSeverity.WarningInformation);
                }
                blockArrayRange++;
            }
            CheckDeviceReply();
        }
        /// <summary>
        /// Clearing deviceReply first means a stale ACK cannot satisfy WriteCOMPort; if the device
        /// is not in boot loader mode nothing is sent, the reply stays None and WriteCOMPort
        /// throws.
        /// </summary>
        static private void InitializeBootLoaderMode()
        {
            deviceReply = DPNCheckReply.None;
            if ((deviceState == DPNCheckState.BootLoaderMode) && (deviceReply == DPNCheckReply.None))
            {
                SignalDevice("U");
                CheckDeviceReply();
            }
        }
        /// <summary>
        /// Sends "BSL" only when the device is not already in boot loader mode, then asks again;
        /// the caller reads deviceState for the outcome.
        /// </summary>
        static private void VerifyBootLoaderMode()
        {
            // Check whether the DPNCheck is already in the BSL Mode - to determine what FW should be flashed
            CheckDeviceState();

            if (deviceState != DPNCheckState.BootLoaderMode)
            {
                // Otherwise let it go into BSL Mode
                SignalDevice("BSL");

                CheckDeviceState();
            }
        }
        /// <summary>
        /// Same pattern with "G" for transfer mode.
        /// </summary>
        static private void VerifyTransferMode()
        {
            // Check whether the DPNCheck is already in the TRM Mode - to determine what FW was flashed - new version or old version
            CheckDeviceState();

            if (deviceState != DPNCheckState.TransferMode)
            {
                SignalDevice("G");

                CheckDeviceState();
            }
        }
        /// <summary>
        /// Asks for the memory-map size with MMB or MMB2 and reads a 2-byte signed value in machine
        /// byte order, e.g. bytes 0x10 0x04 give 1040 on a little-endian host. It tries up to 4
        /// times and returns 0 when nothing arrives; a single received byte is still accepted, with
        /// the other byte left at 0.
        /// </summary>
        static private int ExpectedMemoryMapBytes(int devGen)
        {
            int expectedBytes = 0;
            int errorsCounter = 0;

            while (errorsCounter <= 3)
            {
                byte[] readRXBuffer = new byte[2];
                int readNoBytes = 0;
                if (devGen == 1)
                {
                    SignalDevice("MMB");
                }
                else
                {
                    SignalDevice("MMB2");
                }
                System.Threading.Thread.Sleep(1);
                serialCOM.Read(readRXBuffer, out readNoBytes);

                if (readNoBytes > 0)
                {
                    short valueBytes = BitConverter.ToInt16(readRXBuffer, 0);
                    expectedBytes = Convert.ToInt32(valueBytes);
                    break;
                }
                // if 2 were not received then ask another time maximum 4 times
                errorsCounter++;
            }

            return expectedBytes;
        }

        /// <returns>DevGen</returns>
        static private int CheckDeviceSerialNumber()
        {
            // Sends SERIALR, whose write count is not checked, and reads up to 30 bytes. The chars
            // at offsets 9 and 10 being '1' and '5' mark generation 2, and anything else,
            // including an empty read, gives generation 1. The 8 bytes from offset 9 are logged as
            // the serial number.
            int devGen = first_version_device;
            byte[] readRXBuffer = new byte[30];
            int readNoBytes = 0;

            SignalDevice("SERIALR");
            System.Threading.Thread.Sleep(1);
            serialCOM.Read(readRXBuffer, out readNoBytes);

            char valueSS = System.Convert.ToChar(readRXBuffer[9]);
            char valueBD = System.Convert.ToChar(readRXBuffer[10]);
            
            if ((valueSS == '1') && (valueBD == '5'))
            {
                devGen = 2;
                defaultLogger.Info("DPNCheck second generation device is connected: S/N# " + System.Text.Encoding.UTF8.GetString(readRXBuffer, 9, 8));
            }
            else
            {
                devGen = 1;
                defaultLogger.Info("DPNCheck first generation device is connected: S/N# " + System.Text.Encoding.UTF8.GetString(readRXBuffer, 9, 8));
            }

            return devGen;
        }
        /// <summary>
        /// Sends "T" and reads one mode byte, with up to 4 attempts; the first byte received ends
        /// the loop even if it is unknown, which yields None, and no reply at all also yields None.
        /// </summary>
        static private void CheckDeviceState()
        {
            DPNCheckState checkState = DPNCheckState.None;
            int errorsCounter = 0;

            while (errorsCounter <= 3)
            {
                byte[] readRXBuffer = new byte[1];
                int readNoBytes = 0;

                SignalDevice("T");
                System.Threading.Thread.Sleep(1);
                serialCOM.Read(readRXBuffer, out readNoBytes);

                if (readNoBytes > 0)
                {
                    switch (readRXBuffer[0])
                    {
                        case (byte)(DPNCheckState.StandByMode):
                            checkState = DPNCheckState.StandByMode;
                            break;
                        case (byte)(DPNCheckState.TransferMode):
                            checkState = DPNCheckState.TransferMode;
                            break;
                        case (byte)(DPNCheckState.BootLoaderMode):
                            checkState = DPNCheckState.BootLoaderMode;
                            break;
                        default:
                            checkState = DPNCheckState.None;
                            break;
                    }
                    break;
                }
                // if 1 not received then ask another time maximum 4 times
                errorsCounter++;
            }
            deviceState = checkState;
        }
        /// <summary>
        /// Same mode probe as CheckDeviceState, but on its own short-lived SerialCom for
        /// deviceCOMPort, since polling runs while serialCOM is null and SignalDevice writes
        /// through that field. It writes "T" plus NUL without the 60 ms pause or the write-count
        /// check. The finally stores the result even when opening or writing throws, so after an
        /// error deviceState is None.
        /// </summary>
        static private void CheckDeviceStateDuringPolling()
        {
            DPNCheckState checkState = DPNCheckState.None;
            SerialCom com = null;

            try
            {
                com = new SerialCom(deviceCOMPort, 10);
                com.Open();
                com.Flush();

                int errorsCounter = 0;

                while (errorsCounter <= 3)
                {
                    byte[] readRXBuffer = new byte[1];
                    int readNoBytes = 0;

                    int noWrittenBytes = 0;

                    string sendChar = "T\0";
                    char[] charValue = sendChar.ToCharArray();

                    byte[] signal = System.Text.Encoding.ASCII.GetBytes(charValue);

                    com.Write(signal, out noWrittenBytes);
                    System.Threading.Thread.Sleep(1);
                    com.Read(readRXBuffer, out readNoBytes);

                    if (readNoBytes > 0)
                    {
                        switch (readRXBuffer[0])
                        {
                            case (byte)(DPNCheckState.StandByMode):
                                checkState = DPNCheckState.StandByMode;
                                break;
                            case (byte)(DPNCheckState.TransferMode):
                                checkState = DPNCheckState.TransferMode;
                                break;
                            case (byte)(DPNCheckState.BootLoaderMode):
                                checkState = DPNCheckState.BootLoaderMode;
                                break;
                            default:
                                checkState = DPNCheckState.None;
                                break;
                        }
                        break;
                    }
                    errorsCounter++;
                }
            }
            finally
            {
                deviceState = checkState;
                if (com != null)
                {
                    com.Dispose();
                    com = null;
                }
            }

        }
        /// <summary>
        /// Reads a 2-byte reply without sending anything, with up to 4 attempts 1 ms apart; only a
        /// read of both bytes counts. The first byte gives ACK, NAK or None and the second gives
        /// the status; after 4 empty or 1-byte reads both stay None.
        /// </summary>
        static private void CheckDeviceReply()
        {
            DPNCheckReply devReply = DPNCheckReply.None;
            DPNCheckStatus devStatus = DPNCheckStatus.None;
            int errorsCounter = 0;

            while (errorsCounter <= 3)
            {
                byte[] readRXBuffer = new byte[2];
                int readNoBytes = 0;
                serialCOM.Read(readRXBuffer, out readNoBytes);

                if (readNoBytes > 1)
                {
                    switch (readRXBuffer[0])
                    {
                        case (byte)(DPNCheckReply.ACK):
                            devReply = DPNCheckReply.ACK;
                            break;
                        case (byte)(DPNCheckReply.NAK):
                            devReply = DPNCheckReply.NAK;
                            break;
                        default:
                            devReply = DPNCheckReply.None;
                            break;
                    }
                    switch (readRXBuffer[1])
                    {
                        case (byte)(DPNCheckStatus.OK):
                            devStatus = DPNCheckStatus.OK;
                            break;
                        case (byte)(DPNCheckStatus.ERROR_CHECKSUM):
                            devStatus = DPNCheckStatus.ERROR_CHECKSUM;
                            break;
                        case (byte)(DPNCheckStatus.ERROR_MEM_NOT_ERASED):
                            devStatus = DPNCheckStatus.ERROR_MEM_NOT_ERASED;
                            break;
                        case (byte)(DPNCheckStatus.ERROR_MEM_CANT_WRITE):
                            devStatus = DPNCheckStatus.ERROR_MEM_CANT_WRITE;
                            break;
                        case (byte)(DPNCheckStatus.ERROR_ADDRESS_INVALID):
                            devStatus = DPNCheckStatus.ERROR_ADDRESS_INVALID;
                            break;
                        case (byte)(DPNCheckStatus.ERROR_ADDRESS_NOT_RECEIVED):
                            devStatus = DPNCheckStatus.ERROR_ADDRESS_NOT_RECEIVED;
                            break;
                        case (byte)(DPNCheckStatus.Error7):
                            devStatus = DPNCheckStatus.Error7;
                            break;
                        case (byte)(DPNCheckStatus.Error8):
                            devStatus = DPNCheckStatus.Error8;
                            break;
                        case (byte)(DPNCheckStatus.Error9):
                            devStatus = DPNCheckStatus.Error9;
                            break;
                        default:
                            devStatus = DPNCheckStatus.None;
                            break;
                    }
                    break;
                }
                System.Threading.Thread.Sleep(1);
                errorsCounter++;
            }
            deviceReply = devReply;
            deviceStatus = devStatus;
        }
        /// <summary>
        /// Scans COM1 to COM256. Each port that CheckCOMPort opens is asked for its product string,
        /// and a case-insensitive match on the expected name plus a successful serial-number query
        /// counts as a device; the scan stops at the second match. State changes only while no
        /// session is open: no match marks the device disconnected, one match records the port and
        /// serial and probes the mode to set the power flag, and more than one shows a dialog and
        /// throws.
        /// </summary>
        static private void PollCOMPort()
        {
            // iterate only reasonably over available COM ports
            int numberOfCOMPorts = 256;
            string originalComPort = "-1";
            int connectedDevices = 0;

            IntPtr pHandleCP210X_PTR = (IntPtr)MyAPI.INVALID_HANDLE_VALUE;

            SerialCom com = new SerialCom();

            byte[] DeviceString = new byte[(2 * 630)];
            byte[] DeviceSerialNoString = new byte[63];


            // Length slot shared by both MyAPI queries; the serial-number query overwrites what
            // the product query left, and that value sizes the serial char array.
            byte bufferLength = (byte)(0);
            char[] charSerialNoString = new char[63];


            try
            {
                for (int i = 1; i <= numberOfCOMPorts; i++)
                {
                    string originalPort = String.Format("COM{0}", i);
                    pHandleCP210X_PTR = com.CheckCOMPort(originalPort);
                    // A fresh buffer per port keeps text from an earlier port out of the
                    // comparison.
                    DeviceString = new byte[(2 * 63)];


                    if (pHandleCP210X_PTR != (IntPtr)MyAPI.INVALID_HANDLE_VALUE)
                    {
                        if (MyAPI.CP210xRT_GetDeviceProductString(pHandleCP210X_PTR, DeviceString, ref bufferLength, true) == MyAPI.CP210x_SUCCESS)
                        {
                            System.Threading.Thread.Sleep(60);

                            if ((String.Compare(System.Text.Encoding.ASCII.GetString(DeviceString).Trim(), "NCSTAT DPNCHECK", true) == 0) &&
                                (MyAPI.CP210xRT_GetDeviceSerialNumber(pHandleCP210X_PTR, DeviceSerialNoString, ref bufferLength, true) == MyAPI.CP210x_SUCCESS))
                            {
                                System.Threading.Thread.Sleep(60);
                                // Each byte is widened to a char, e.g. a length of 8 copies 8
                                // bytes.
                                charSerialNoString = new char[(int)(bufferLength)];
                                for (int index = 0; index < bufferLength; index++)
                                {
                                    charSerialNoString[index] = Convert.ToChar(DeviceSerialNoString[index]);
                                }
                                originalComPort = originalPort;
                                connectedDevices++;
                            }
                        }

                        // The handle is closed after each port, so only one port is open at a
                        // time.
                        com.Dispose();
                        pHandleCP210X_PTR = (IntPtr)MyAPI.INVALID_HANDLE_VALUE;
                    }
                    // A second match is enough to reject the setup, so the remaining ports are
                    // skipped.
                    if (connectedDevices > 1)
                        break;
                }
                // A non-null serialCOM means a read or write owns the port, and the scan result is
                // ignored.
                if (serialCOM == null)
                {
                    isMultipleDevicesConnected = false;
                    if (String.Compare(originalComPort, "-1") != 0)
                    {
                        if (connectedDevices != 1)
                        {
                            isMultipleDevicesConnected = true;
                            // Switches the culture to Japanese before reading the dialog strings
                            // from resources, and throws after the user dismisses the dialog.
                            CommonLibrary.SLCultureInfo.SetCulture("ja-JP");
                            string caption = Properties.Resources.SLV_001_01_USB_Multi_Title;
                            DialogResult result = MessageBox.Show(Properties.Resources.SLV_001_01_USB_Multi, caption, MessageBoxButtons.OK, MessageBoxIcon.Question);
                            throw new USBCOntrollerException(Properties.Resources.SLV_001_01_USB_There_Are_Multiple_DPNCheck_Devices, ExceptionSeverity.WarningInformation);
                        }
                        else
                        {
                            isDeviceConnected = true;
                            deviceCOMPort = originalComPort;
                            deviceSerialNum = charSerialNoString;
                            // determine whether it is powered or not
                            CheckDeviceStateDuringPolling();
                            if (deviceState != DPNCheckState.None)
                            {
                                isDevicePoweredOn = true;
                            }
                            else
                            {
                                isDevicePoweredOn = false;
                            }
                        }
                    }
                    else
                    {
                        // isDevicePoweredOn keeps its old value here; callers combine it with
                        // isDeviceConnected, so the device still reads as unavailable.
                        isDeviceConnected = false;
                    }
                }
            }
            catch (USBCOntrollerException dex)
            {
                // Adds this method's name to the message and keeps the inner severity.
                USBCOntrollerException newEx = new USBCOntrollerException("USBController.PollCOMPort()" +
                                                  Properties.Resources.SLV_001_01_USB_Failed, dex.Severity, dex);
                defaultLogger.Error("Error1: " + newEx.Message);
                throw newEx;
            }
            catch (Exception ex)
            {
                defaultLogger.Error("Error2: " + ex.Message);
                throw;
            }
            finally
            {
                // Reached only when an exception left the loop between opening a port and closing
                // it.
                if (pHandleCP210X_PTR != (IntPtr)MyAPI.INVALID_HANDLE_VALUE)
                {
                    defaultLogger.Info("DPNCHECK: Finally ptr " + pHandleCP210X_PTR.ToString());
                    com.Dispose();
                    pHandleCP210X_PTR = (IntPtr)MyAPI.INVALID_HANDLE_VALUE;
                }

            }
        }
        /// <summary>
        /// Rewrites the first UpperFilters entry of the device's key under the local machine USB
        /// enumeration tree: false writes one fixed driver name and true the other, and the value
        /// is written only when it differs. Any error, such as missing rights, is ignored, and
        /// every opened key is closed in the finally.
        /// </summary>
        static private void ToggleSerialEnumeration(bool isEnabled)
        {
            RegistryKey regRootKey = null;
            RegistryKey regDevRootKey = null;
            RegistryKey regDevRootKeyWithSerialNo = null;

            try
            {
                // Disable\Enable USB Serial enumeration service
                regRootKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB\\");

                if ((regRootKey != null) && (regRootKey.SubKeyCount > 0))
                {
                    // Spaces in the serial become underscores in place, so deviceSerialNum keeps
                    // the underscores afterwards.
                    for (int i = 0; i < deviceSerialNum.Length; i++)
                    {
                        if (deviceSerialNum[i] == ' ')
                        {
                            deviceSerialNum[i] = '_';
                        }
                    }


                    // The first attempt uses the interface-style key, e.g.
                    // Vid_ABC&Pid_12&Mi_00\0001_00\ for VID 0xABC, PID 0x12 and serial 0001,
                    // opened with full control.
                    string regKeyValue = String.Format(@"Vid_{0}&Pid_{1}&Mi_00\{2}_00\", deviceVID.ToString("X"), devicePID.ToString("X"), new string(deviceSerialNum));
                    regDevRootKeyWithSerialNo = regRootKey.OpenSubKey(regKeyValue, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);

                    // The key must exist and have subkeys; otherwise the plain Vid_&Pid_\serial\
                    // form is tried with narrower rights.
                    if ((regDevRootKeyWithSerialNo != null) && (regDevRootKeyWithSerialNo.SubKeyCount > 0))
                    {
                        string[] subKeyValueArray = (string[])regDevRootKeyWithSerialNo.GetValue("UpperFilters");

                        if (subKeyValueArray != null)
                        {
                            // Only the first entry is replaced; other entries in the multi-string
                            // stay as they are, and an empty array is left alone.
                            if ((subKeyValueArray.Length != 0 && subKeyValueArray[0] != "silabser") && !isEnabled)
                            {
                                subKeyValueArray[0] = "silabser";
                                regDevRootKeyWithSerialNo.SetValue("UpperFilters", subKeyValueArray);
                            }
                            else if ((subKeyValueArray.Length != 0 && subKeyValueArray[0] != "silabenm") && isEnabled)
                            {
                                subKeyValueArray[0] = "silabenm";
                                regDevRootKeyWithSerialNo.SetValue("UpperFilters", subKeyValueArray);
                            }
                        }
                    }
                    else
                    {
                        regKeyValue = String.Format(@"Vid_{0}&Pid_{1}\{2}\", deviceVID.ToString("X"), devicePID.ToString("X"), new string(deviceSerialNum));
                        regDevRootKey = regRootKey.OpenSubKey(regKeyValue, RegistryKeyPermissionCheck.ReadWriteSubTree,
                                                              RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.SetValue | RegistryRights.ReadPermissions);
                        if (regDevRootKey != null && regDevRootKey.SubKeyCount > 0)
                        {
                            string[] subKeyValueArray2 = (string[])regDevRootKey.GetValue("UpperFilters");

                            if (subKeyValueArray2 != null)
                            {
                                if ((subKeyValueArray2.Length != 0 && subKeyValueArray2[0] != "silabser") && !isEnabled)
                                {
                                    subKeyValueArray2[0] = "silabser";
                                    regDevRootKey.SetValue("UpperFilters", subKeyValueArray2);
                                }
                                else if ((subKeyValueArray2.Length != 0 && subKeyValueArray2[0] != "silabenm") && isEnabled)
                                {
                                    subKeyValueArray2[0] = "silabenm";
                                    regDevRootKey.SetValue("UpperFilters", subKeyValueArray2);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (regRootKey != null)
                {
                    regRootKey.Close();
                }
                if (regDevRootKey != null)
                {
                    regDevRootKey.Close();
                }
                if (regDevRootKeyWithSerialNo != null)
                {
                    regDevRootKeyWithSerialNo.Close();
                }
            }
        }
    }
}
