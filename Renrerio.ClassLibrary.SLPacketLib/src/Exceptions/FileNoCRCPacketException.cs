/*
 * Exception whose message is always the localized s_FileNoCRCPacket text; it takes no arguments
 * and carries no inner exception.
 */
using System;
using Renrerio.ClassLibrary.SLPacketLib.Resources.Localization;

namespace Renrerio.ClassLibrary.SLPacketLib.Exceptions
{
    public class FileNoCRCPacketException : Exception
    {
        public FileNoCRCPacketException() : base(Language.s_FileNoCRCPacket)
        {
        }
    } 
}
