using System;
using System.Threading;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    /// <summary>
    /// Raises OnTimerTick every Interval milliseconds from Start until Stop, or until
    /// MaxTimeInSeconds have passed since Start. The next tick is timed from the end of the last
    /// one, so ticks never overlap.
    /// </summary>
    public class CustomTimer
    {
        public delegate void Tick();

        public event Tick OnTimerTick;

        private readonly Timer timer;
        private readonly object sync = new object();
        private DateTime startedAt;
        private bool isRunning = false;

        public CustomTimer()
        {
            this.timer = new Timer(Elapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Milliseconds between ticks.
        /// </summary>
        public int Interval { get; set; } = 1000;

        /// <summary>
        /// The timer stops by itself this many seconds after Start; 0 or less means no limit.
        /// </summary>
        public long MaxTimeInSeconds { get; set; } = 0;

        public void Start()
        {
            lock (this.sync)
            {
                this.startedAt = DateTime.UtcNow;
                this.isRunning = true;
                this.timer.Change(this.Interval, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (this.sync)
            {
                this.isRunning = false;
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void Elapsed(object state)
        {
            lock (this.sync)
            {
                if (this.isRunning && (this.MaxTimeInSeconds > 0) && ((DateTime.UtcNow - this.startedAt).TotalSeconds >= this.MaxTimeInSeconds))
                {
                    this.isRunning = false;
                }
                if (!this.isRunning)
                {
                    return;
                }
            }

            this.OnTimerTick?.Invoke();

            lock (this.sync)
            {
                if (this.isRunning)
                {
                    this.timer.Change(this.Interval, Timeout.Infinite);
                }
            }
        }
    }
}
