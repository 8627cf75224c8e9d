using System;
using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.SysCoreLib.Enums
{
    /// <summary>
    /// Flags: values are powers of two and may be combined, e.g. SystemAdmin | QualityControl = 5.
    /// </summary>
    [ComVisible(false)]
    [Flags()]
    public enum EventLogNotify
    {
        /// <summary>
        /// Eevent log entry is not sent anywhere
        /// </summary>
        None = 0,
        /// <summary>
        /// Event log entry is sent to System administrators
        /// </summary>
        SystemAdmin = 1,
        /// <summary>
        /// Event log entry is sent to Customer Services
        /// </summary>
        CustomerService = 2, //2
        /// <summary>
        /// Event log entry is sent to QC from Engineering
        /// </summary>
        QualityControl = 4 //4
    }   
}
