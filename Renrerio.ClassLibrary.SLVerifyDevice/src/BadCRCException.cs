/*
 * Declares a serializable USBCOntrollerException subtype whose one constructor forwards its
 * message, severity and title unchanged to the base class.
 */
using System;
using System.Security.Permissions;
using CommonLibrary;

namespace Renrerio.ClassLibrary.SLVerifyDevice
{
    [Serializable]
    public class BadCRCException : USBCOntrollerException
    {
        public BadCRCException(string customMessage, ExceptionSeverity severity, string title) : base(customMessage, severity, title) { }
    }
}
