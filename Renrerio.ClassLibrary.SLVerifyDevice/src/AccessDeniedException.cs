using System;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    /// <summary>
    /// Thrown when the device's COM port cannot be opened because another program holds it;
    /// USBCOntrollerException handlers also catch it.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : USBCOntrollerException
    {
        public AccessDeniedException(string customMessage, ExceptionSeverity severity, string title) : base(customMessage, severity, title) { }
    }
}
