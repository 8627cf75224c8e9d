/*
 * Declares another serializable USBCOntrollerException subtype; it adds no state and its
 * constructor passes message, severity and title straight to the base.
 */
using System;
using System.Security.Permissions;
using CommonLibrary;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    [Serializable]
    public class ReadFromDeviceException : USBCOntrollerException
    {
        public ReadFromDeviceException(string customMessage, ExceptionSeverity severity, string title) : base(customMessage, severity, title) { }
    }
}
