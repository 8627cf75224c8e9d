/*
 * Checks two device-side pieces. The first is a CustomTimer whose OnTimerTick handler records
 * elapsed times under a lock until Stop is called. The second is the USBController's static read
 * path: a made-up packet is pushed into its private static buffers by reflection, checked by
 * ValidateCRCPacket, and then handed to ReadCompleted subscribers through OnReadCompleted. Because
 * the controller's fields and event are static, the test changes shared state and unsubscribes its
 * handler when done.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Renrerio.ClassLibrary.SLVerifyDevice;
using Xunit;

namespace DPNCheck.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void CustomTimerTicksAtItsIntervalUntilStopped()
        {
            var ticks = new List<long>();
            var clock = Stopwatch.StartNew();
            var timer = new CustomTimer { Interval = 100 };
            // The handler and the test thread both touch the list, so both take the same lock.
            timer.OnTimerTick += () => { lock (ticks) ticks.Add(clock.ElapsedMilliseconds); };
            timer.Start();
            // Waits up to 5 s for three ticks instead of sleeping a fixed time, so a slow run
            // still passes.
            Assert.True(SpinWait.SpinUntil(() => { lock (ticks) return ticks.Count >= 3; }, 5000));
            timer.Stop();
            int count;
            lock (ticks) count = ticks.Count;
            // 300 ms is three intervals, so any tick after Stop would change the count.
            Thread.Sleep(300);
            Assert.Equal(count, ticks.Count);
            // The first tick comes no sooner than about one interval (10 ms slack), and the first
            // and third ticks are at least two intervals apart.
            Assert.True(ticks[0] >= 90 && ticks[2] - ticks[0] >= 180, string.Join(",", ticks));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UsbReadFailingItsCrcIsRefusedAndOneThatPassesIsHandedOn(bool corrupt)
        {
            // product, device, test, noise, S wave and stim cycle sections (ids 0-5), then the 2-byte sum
            byte[] usb = new byte[61];
            int[] sizes = { 4, 13, 31, 3, 7, 1 };
            // Puts each section's id at its first byte. The offsets are 0, 4, 17, 48, 51 and 58,
            // the 59 section bytes fill indexes 0–58, and the ids add up to 15.
            for (int id = 0, at = 0; id < sizes.Length; at += sizes[id++]) usb[at] = (byte)id;
            usb[3] = 1; // product byte 3 > 0: the short test section
            // The 15 from the ids plus the 1 at byte 3 gives 16, with byte 60 left at 0.
            usb[59] = 16; // sum of the bytes before it
            // Bumping byte 20, inside the test section, makes the byte sum 17, so it no longer
            // matches 16.
            if (corrupt) usb[20]++;
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            var controller = typeof(USBController);
            ((List<byte[]>)controller.GetField("bufferRead", flags).GetValue(null)).Add(usb);
            // The byte count is set together with the buffer, to the packet's 61 bytes.
            controller.GetField("bufferReadBytes", flags).SetValue(null, usb.Length);
            bool isValid = (bool)controller.GetMethod("ValidateCRCPacket", flags).Invoke(null, null);

            byte[] handedOn = null;
            USBController.USBControllerEventHandler onRead = (s, e) => handedOn = e.Buffer;
            USBController.ReadCompleted += onRead;
            // Raising the event directly runs the read-completed path with no device present. The
            // args carry a null buffer, so the bytes the handler receives must come from the
            // controller's own state.
            USBController.OnReadCompleted(null, new USBControllerEventArgs(EventType.ReadOperation, null));
            // ReadCompleted is static, so the handler is removed to keep it from outliving the
            // test.
            USBController.ReadCompleted -= onRead;
            Assert.Equal(!corrupt, isValid);
            Assert.Equal(usb, handedOn);
        }
    }
}
