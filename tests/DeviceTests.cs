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
            timer.OnTimerTick += () => { lock (ticks) ticks.Add(clock.ElapsedMilliseconds); };
            timer.Start();
            Assert.True(SpinWait.SpinUntil(() => { lock (ticks) return ticks.Count >= 3; }, 5000));
            timer.Stop();
            int count;
            lock (ticks) count = ticks.Count;
            Thread.Sleep(300);
            Assert.Equal(count, ticks.Count);
            Assert.True(ticks[0] >= 90 && ticks[2] - ticks[0] >= 180, string.Join(",", ticks));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UsbReadIsHandedOnOnlyWhenItsCrcPasses(bool corrupt)
        {
            byte[] usb = { 1, 2, 3, 4, 5, 15, 0 };
            if (corrupt) usb[2]++;
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            var controller = typeof(USBController);
            ((List<byte[]>)controller.GetField("bufferRead", flags).GetValue(null)).Add(usb);
            controller.GetField("bufferReadBytes", flags).SetValue(null, usb.Length);
            bool isValid = (bool)controller.GetMethod("ValidateCRCPacket", flags).Invoke(null, null);

            byte[] handedOn = null;
            USBController.USBControllerEventHandler onRead = (s, e) => handedOn = e.Buffer;
            USBController.ReadCompleted += onRead;
            USBController.OnReadCompleted(null, new USBControllerEventArgs(EventType.ReadOperation, null));
            USBController.ReadCompleted -= onRead;
            Assert.Equal(!corrupt, isValid);
            Assert.Equal(usb, handedOn);
        }
    }
}
