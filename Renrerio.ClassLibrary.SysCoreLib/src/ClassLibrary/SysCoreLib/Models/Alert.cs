/*
 * Immutable event data pairing an AlertType with a message, raised through
 * AlertService.AlertPublished.
 */
using System;
using Renrerio.ClassLibrary.SysCoreLib.Enums;

namespace Renrerio.ClassLibrary.SysCoreLib.Models
{
    public class Alert : EventArgs
    {
        public AlertType Type { get; }
        public string Message { get; }
        public Alert(AlertType type, string message)
        {
            Type = type;
            Message = message;
        }
    }
}
