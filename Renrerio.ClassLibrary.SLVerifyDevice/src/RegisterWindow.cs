/*
 * Turns Windows device-change messages into DeviceConnected events for one device interface class.
 * The constructor stores the class id and forces a handle. OnHandleCreated registers a filter for
 * that class against the handle, and OnHandleDestroyed unregisters it. WndProc lets the base form
 * handle each message first, then picks out arrival and removal-complete notices and raises the
 * event with the device path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Renrerio.ClassLibrary.SLVerifyDevice.Properties;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    /// <summary>
    /// Hidden window that registers for arrival and removal notices of one device interface class
    /// (Dbt.cs) and raises DeviceConnected for each, with the device path as ASCII bytes in the
    /// event buffer and IsDeviceConnected true on arrival.
    /// </summary>
    public class RegisterWindow : Form
    {
        public delegate void RegisterWindowEventHandler(object sender, USBControllerEventArgs e);

        public event RegisterWindowEventHandler DeviceConnected;

        /// <summary>
        /// Set in the constructor before CreateHandle, because OnHandleCreated builds the filter
        /// from it.
        /// </summary>
        private readonly Guid deviceClassId;

        /// <summary>
        /// Zero while no registration is held, so OnHandleDestroyed unregisters at most once.
        /// </summary>
        private IntPtr notificationHandle = IntPtr.Zero;

        public RegisterWindow(Guid deviceClassId)
        {
            this.deviceClassId = deviceClassId;
            this.ShowInTaskbar = false;
            // The window is never shown, so its handle is made here: notices go to that handle.
            this.CreateHandle();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Dbt.DEV_BROADCAST_DEVICEINTERFACE filter = new Dbt.DEV_BROADCAST_DEVICEINTERFACE();
            filter.Dbcc_size = Marshal.SizeOf(filter);
            filter.Dbcc_devicetype = Dbt.DBT_DEVTYP_DEVICEINTERFACE;
            filter.Dbcc_classguid = this.deviceClassId;
            // The filter is copied to unmanaged memory only for the registration call; the finally
            // block frees it even when marshalling or registration throws.
            IntPtr filterPtr = Marshal.AllocHGlobal(filter.Dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, filterPtr, false);
                this.notificationHandle = Dbt.RegisterDeviceNotification(this.Handle, filterPtr, Dbt.DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            finally
            {
                Marshal.FreeHGlobal(filterPtr);
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (this.notificationHandle != IntPtr.Zero)
            {
                Dbt.UnregisterDeviceNotification(this.notificationHandle);
                this.notificationHandle = IntPtr.Zero;
            }
            base.OnHandleDestroyed(e);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            int eventCode = m.WParam.ToInt32();
            // Only WM_DEVICECHANGE with a broadcast structure and an arrival or removal-complete
            // code goes on; every other message was already handled by the base call.
            if ((m.Msg != Dbt.WM_DEVICECHANGE) || (m.LParam == IntPtr.Zero) ||
                ((eventCode != Dbt.DBT_DEVICEARRIVAL) && (eventCode != Dbt.DBT_DEVICEREMOVECOMPLETE)))
            {
                return;
            }

            USBControllerEventArgs args;
            try
            {
                Dbt.DEV_BROADCAST_HDR header = (Dbt.DEV_BROADCAST_HDR)Marshal.PtrToStructure(m.LParam, typeof(Dbt.DEV_BROADCAST_HDR));
                // Only the header is read first; only device interface notices are read again as
                // the structure that carries the name.
                if (header.Dbch_devicetype != Dbt.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    return;
                }
                Dbt.DEV_BROADCAST_DEVICEINTERFACE_1 notice = (Dbt.DEV_BROADCAST_DEVICEINTERFACE_1)Marshal.PtrToStructure(m.LParam, typeof(Dbt.DEV_BROADCAST_DEVICEINTERFACE_1));
                // Only the text before the first NUL character is kept as the path.
                string devicePath = new string(notice.Dbcc_name).Split('\0')[0];
                args = new USBControllerEventArgs(EventType.USBConnected, null);
                args.Buffer = Encoding.ASCII.GetBytes(devicePath);
            }
            catch (Exception ex)
            {
                args = new USBControllerEventArgs(EventType.USBConnected, new USBCOntrollerException("RegisterWindow.WndProc()" + Resources.SLV_001_01_USB_Failed, ExceptionSeverity.WarningInformation, ex));
            }
            // Both arrival and removal use EventType.USBConnected, so this flag is what tells them
            // apart, even when the notice could not be read.
            args.SetDeviceConnected(eventCode == Dbt.DBT_DEVICEARRIVAL);
            this.DeviceConnected?.Invoke(this, args);
        }
    }
}
