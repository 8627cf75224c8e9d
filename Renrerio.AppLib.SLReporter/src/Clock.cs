using System;
using Renrerio.AppLib.SLReporter.Interfaces;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Offers methods to get the current time and day.
    /// </summary>
    public class Clock : IClock
    {
        /// <inheritdoc />
        public DateTime Now()
        {
            // Local time, not UTC. Callers that depend on IClock can be given another
            // implementation.
            return DateTime.Now;
        }

        /// <inheritdoc />
        public DateTime Today()
        {
            // Local midnight of the current date.
            return DateTime.Today;
        }
    }
}
