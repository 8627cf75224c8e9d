/*
 * Adds a GetString extension that turns a SecureString into an ordinary managed string. It copies
 * the contents into an unmanaged Unicode buffer and reads them back.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    [ComVisible(false)]
    public static class ExtendSecureString
    {
        /// <summary>
        /// Parameter name reported when the SecureString argument is null.
        /// </summary>
        private const string SECURESTRING = "secureString";

        //http://msdn.microsoft.com/en-us/library/system.runtime.interopservices.secureStringToBSTR
        public static string GetString(this SecureString secureString)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException(SECURESTRING);
            }

            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // Runs even when copying or reading throws, zeroing and freeing the unmanaged
                // buffer so the plain text is not left there.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }   
}
