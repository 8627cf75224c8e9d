/*
 * A single process-wide instance, built once in the static constructor, passes each published
 * Alert to every handler subscribed to AlertPublished; with no subscribers, publishing does
 * nothing.
 */
using System;
using Renrerio.ClassLibrary.SysCoreLib.Models;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    public sealed class AlertService
    {
        static AlertService()
        {
            Instance = new AlertService();
        }

        private AlertService()
        {
        }

        public static AlertService Instance { get; }

        public event EventHandler<Alert> AlertPublished;

        public void PublishAlert(Alert alert)
        {
            AlertPublished?.Invoke(this, alert);
        }
    }
}
