/*
 * Checks Windows credentials by calling the LogonUser API through P/Invoke, then comparing the
 * supplied user name with the current process identity's name without its domain. GetService hands
 * out one lazily created instance, and callers reach Authorize through the IAuthorizationService
 * interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;


namespace Renrerio.AppLib.SLReporter.Auth
{
    internal class WindowsAuthorizationService : IAuthorizationService
    {
        #region Fields

        /// <summary>
        /// Interactive logon type and default logon provider, as passed to LogonUser.
        /// </summary>
        const int LOGON_TYPE = 2;
        const int LOGON_PROVIDER = 0;
        static WindowsAuthorizationService service;

        #endregion

        #region Methods

        [DllImport("advapi32.dll", EntryPoint = "LogonUser")]
        private static extern bool LogonUser(
          string username,
          string domain,
          string password,
          int logonType,
          int logonProvider,
          ref IntPtr phToken);

        #endregion

        #region Constructors

        WindowsAuthorizationService() { }

        #endregion

        #region Methods

        public static WindowsAuthorizationService GetService()
        {
            return service ?? (service = new WindowsAuthorizationService());
        }

        protected virtual bool Authorize(string username, string domain, string password)
        {
            var authorized = false;
            var tokenHandle = IntPtr.Zero;

            try
            {
                authorized = LogonUser(username, domain, password, LOGON_TYPE, LOGON_PROVIDER, ref tokenHandle);
                if (authorized)
                {
                    var userName = WindowsIdentity.GetCurrent().Name;
                    userName = RemoveDomainFromUsername(userName);
                    // Success also requires the supplied name to match, ignoring case, the account
                    // the process runs under.
                    authorized = username.ToLower().Equals(userName.ToLower());
                }
            }
            catch (Exception error)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message.
                throw new Exception(error.Message);
            }

            return authorized;
        }

        string RemoveDomainFromUsername(string username)
        {
            var symbols = new[] { '\\', '\\' };
            var chunks = username.Split(symbols);
            return chunks[1];
        }

        /// <summary>
        /// Explicit interface member, so the check is reached through IAuthorizationService or
        /// through the protected virtual method.
        /// </summary>
        bool IAuthorizationService.Authorize(string username, string domain, string password)
        {
            return Authorize(username, domain, password);
        }

        #endregion
    }
}
