/*
 * Runs background work for the reporter on a 500 ms Windows Forms timer. Raw reads from the USB
 * device arrive through USBController events and are copied into dpnCheckBuffers under a
 * SemaphoreSlim. Each tick first turns the oldest buffer into a new test through the study
 * service. Only on a tick with no USB buffer does it take one TaskRequest, filled by Enqueue, from
 * a locked queue and run it. The constructor subscribes to USB events and starts the device
 * window, but ticking begins only after Start is called.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using NLog;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SLVerifyDevice;
using Renrerio.ClassLibrary.SysCoreLib;
using System.Linq;
using System.Threading.Tasks;
using Application = System.Windows.Application;
using Timer = System.Windows.Forms.Timer;

namespace Renrerio.AppLib.SLReporter
{
    public class TaskManager : ITaskManager
    {

        private const int ARRAY_INDEXING_ALIGNMENT = 1;

        private readonly IApplicationService applicationService;
        private readonly IStudyService studyService;
        private readonly IStudyServiceHelper studyServiceHelper;

        private Queue<TaskRequest> queue;
        private Timer tmrTaskManager;
        /// <summary>
        /// Counts idle ticks. Every 16th tick with no buffer and no request pumps messages and
        /// resets the count, which is about every 8 seconds at 500 ms.
        /// </summary>
        private int cycleCounter;
        private const int TASK_MANAGER_INTERVAL_MILLISECONDS = 500;
        /// <summary>
        /// Initial and maximum count of 1, so it works as a mutex that can be awaited; a lock
        /// statement cannot contain an await.
        /// </summary>
        private readonly SemaphoreSlim dpnCheckBufferSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Filled by ReadCompleted and drained oldest first by ProcessUsbInterfaceBufferIfAny, each
        /// time while holding the semaphore.
        /// </summary>
        private List<byte[]> dpnCheckBuffers = new List<byte[]>();
        private static NLog.Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");

        public TaskManager(IApplicationService applicationService, IStudyService studyService, IStudyServiceHelper studyServiceHelper)
        {
            this.applicationService = applicationService;
            this.studyService = studyService;
            this.studyServiceHelper = studyServiceHelper;
            queue = new Queue<TaskRequest>();
            // Created disabled; nothing is processed until Start.
            tmrTaskManager = new Timer
            {
                Interval = TASK_MANAGER_INTERVAL_MILLISECONDS,
                Enabled = false
            };
            tmrTaskManager.Tick += TmrTaskManagerOnTick;
            StartUsbListener();
        }

        /// <summary>
        /// Listens for USB connection changes
        /// </summary>
        private void StartUsbListener()
        {
            // USBController's events are static, so they are subscribed on the type. Handlers are
            // attached before the device window is created.
            USBController.DeviceConnected += USBController_DeviceConnected;
            USBController.ReadCompleted += USBController_ReadCompleted;
            USBController.WriteCompleted += USBController_WriteCompleted;
            USBController.WindowClosed += USBController_WindowClosed;

            // The CreateWindow function must be called from a secondary thread
            var usbControllerTask = Task.Factory.StartNew(() =>
            {
                USBController.CreateWindow();
            });
        }
        

        public void Start()
        {
            tmrTaskManager.Start();
        }

        public void Enqueue(TaskRequest request)
        {
            lock (queue)
            {
                // A request already waiting, by TaskRequest's equality, is not queued again.
                if (!queue.Contains(request))
                {
                    queue.Enqueue(request);
                }
            }
        }

        private async void TmrTaskManagerOnTick(object sender, EventArgs e)
        {
            // The timer is stopped for the whole tick so a slow await cannot let another tick
            // start. After ConfigureAwait(false) the code may be on a pool thread, so both Stop
            // and the final Start go through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(tmrTaskManager.Stop);
            System.Windows.Forms.Application.DoEvents();

            // USB data takes priority: the queue is served only on ticks where no buffer was
            // taken.
            var dpnCheckDeviceProcessed = await ProcessUsbInterfaceBufferIfAny().ConfigureAwait(false);
            if (!dpnCheckDeviceProcessed)
            {
                TaskRequest request = null;
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        request = queue.Dequeue();
                    }
                }

                if (request != null)
                {
                    await RunTaskCommandAsync(request).ConfigureAwait(false);
                }
                else if (Application.Current != null)
                {
                    if(++cycleCounter > 15)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        cycleCounter = 0;
                    }
                }
            }
            Application.Current.Dispatcher.Invoke(tmrTaskManager.Start);
        }

        /// <summary>
        /// Handles processing the USB buffer
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ProcessUsbInterfaceBufferIfAny()
        {
            byte[] buffer = null;
            var app = (App)Application.Current;
            _ = applicationService.MainWindow.PageTestMgr;

            // With an empty list, the semaphore is released and false is returned so the tick
            // falls through to the task queue.
            await dpnCheckBufferSemaphore.WaitAsync().ConfigureAwait(false);
            if (!dpnCheckBuffers.Any())
            {
                dpnCheckBufferSemaphore.Release();
                return false;
            }

            try
            {

                // The oldest buffer goes first. The first call starts as a first-generation device
                // with packet end 0 and no id; the returned test reports the actual model and
                // where its packet ended.
                buffer = dpnCheckBuffers[0];
                dpnCheckBuffers.RemoveAt(0);
                ModelDevice modelDevice = ModelDevice.FirstGenerationDevice;
                int indexPacketEnd = 0;
                string id = string.Empty;
                var newTest = await studyService.CreateNewTestAsync(buffer, DateTime.Now, modelDevice, indexPacketEnd, id, studyServiceHelper).ConfigureAwait(false);
                // if it is DPN Device and 2nd test is attached in 1st one
                if (newTest.ModelDevice == ModelDevice.SecondGenerationDevice && buffer.Length > newTest.IndexPacketEnd + 1)
                {
                    // For a second-generation device with bytes past IndexPacketEnd, the rest
                    // becomes a second test created under the first test's Id. For example, with
                    // length 200 and IndexPacketEnd 99, 200 > 100, so bytes 100 to 199 are passed
                    // on.
                    var newBuffer = GetTwoPaket(buffer, newTest.IndexPacketEnd);
                    newTest.IndexPacketEnd = 0;
                    await studyService.CreateNewTestAsync(newBuffer, DateTime.Now, newTest.ModelDevice, newTest.IndexPacketEnd, newTest.Id, studyServiceHelper).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The popup runs on the UI thread. Unless it returns true, the buffer is put
                    // back at the end of the list to be tried on a later tick.
                    if (new PopupInformation(string.Format("{0} - {1}", app.FindResource("m_UploadFileStoreFailed"), ex.Message), app.FindResource("m_DPNStore").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Error).ShowDialog() != true)
                    {
                        dpnCheckBuffers.Add(buffer);
                    }
                });
            }
            finally
            {
                dpnCheckBufferSemaphore.Release();
            }

            // True whenever a buffer was taken, even if storing it failed, so that tick skips the
            // task queue.
            return buffer != null;
        }

        private async Task RunTaskCommandAsync(TaskRequest request)
        {
            var app = (App)Application.Current;
            var testManager = applicationService.MainWindow.PageTestMgr;

            // Watcher events wait 30 ms and then refresh the app's cached list. ShowFileImage and
            // any unlisted command do nothing.
            switch (request.TaskCommand)
            {
                case TaskCmd.PhyProfilesWatcherEvent:
                    await Task.Delay(TimeSpan.FromMilliseconds(30)).ConfigureAwait(false);
                    app.PhysicianProfiles.Refresh();
                    break;
                case TaskCmd.TechniciansWatcherEvent:
                    await Task.Delay(TimeSpan.FromMilliseconds(30)).ConfigureAwait(false);
                    app.Technicians.Refresh();
                    break;
                case TaskCmd.FileWatcherEvent:
                    testManager.ProcessArchiveWatcherEvent(request.TaskInfo);
                    break;
                case TaskCmd.ShowFileImage:
                    break;
            }
        }

        #region USBController Event Handlers

        private void USBController_DeviceConnected(object sender, USBControllerEventArgs e)
        {
            ((App)Application.Current).IsDeviceConnected = e.IsDeviceConnected;
            if (e.IsDeviceConnected)
            {
                defaultLogger.Info("Device connected");
            }
            else
            {
                defaultLogger.Info("Device disconnected");
            }
        }

        private void USBController_ReadCompleted(object sender, USBControllerEventArgs e)
        {
            var app = (App)Application.Current;
            // Any completed read, successful or not, marks the device as connected.
            app.IsDeviceConnected = true;

            if (e.Status == EventStatus.Successfull)
            {
                // Empty or null reads are dropped. The synchronous Wait is used because this event
                // handler is not async.
                if (e.ByteLength > 0 && e.Buffer != null)
                {
                    dpnCheckBufferSemaphore.Wait();

                    try
                    {
                        // Convert the buffer to a byte array
                        var bytes = new byte[e.ByteLength];
                        // The bytes are copied into a new array before being queued for the timer
                        // tick.
                        e.Buffer.CopyTo(bytes, 0);
                        dpnCheckBuffers.Add(bytes);
                    }
                    finally
                    {
                        dpnCheckBufferSemaphore.Release();
                    }
                    
                }
            }
            else
            {
                // A failure whose exception carries a title shows that custom message. Otherwise a
                // generic read-failed message with the COM port name and the exception text is
                // shown.
                if (!string.IsNullOrEmpty(e.Exception.GetTitle))
                {
                    Application.Current.Dispatcher.Invoke(() => new PopupInformation(e.Exception.GetCustomMessage, e.Exception.GetTitle, MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog());
                    return;
                }

                // Inform the user that reading the port failed.
                Application.Current.Dispatcher.Invoke(() => new PopupInformation(string.Format(app.FindResource("m_ReadOnPortFailed").ToString(), USBController.COMPortName) + " - " + Environment.NewLine + e.Exception.Message, app.FindResource("m_UsbController").ToString(), MessageBoxButton.OK, MessageBoxImage.Error).ShowDialog());
            }
        }

        private void USBController_WriteCompleted(object sender, USBControllerEventArgs e)
        {
        }

        /// <summary>
        /// Closing the device window marks the device as disconnected.
        /// </summary>
        private void USBController_WindowClosed(object sender, USBControllerEventArgs e)
        {
            ((App)Application.Current).IsDeviceConnected = false;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Returns the bytes after indexPacketEnd: reverse, cut the length to Length -
        /// (indexPacketEnd + 1), then reverse back. With the 6 bytes ABCDEF and indexPacketEnd 2,
        /// reversing gives FEDCBA, cutting to 3 gives FED, and reversing gives DEF. Array.Reverse
        /// works in place on the array passed in; Array.Resize then copies into a new array.
        /// </summary>
        private byte[] GetTwoPaket(byte[] buffer, int indexPacketEnd)
        {
            var newBuffer = buffer;
            Array.Reverse(newBuffer);
            Array.Resize(ref newBuffer, newBuffer.Length - (indexPacketEnd + 1));
            Array.Reverse(newBuffer);
            return newBuffer;
        }

        #endregion
    }
}
