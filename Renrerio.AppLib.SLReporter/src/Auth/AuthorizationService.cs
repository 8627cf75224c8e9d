/*
 * Gives one shared instance that forwards a credential check to whichever IAuthorizationService
 * the caller supplies and returns its result unchanged.
 */
namespace Renrerio.AppLib.SLReporter.Auth
{
    internal class AuthorizationService
    {
        #region Fields

        static AuthorizationService service;

        #endregion

        #region Constructors

        AuthorizationService() { }

        #endregion

        #region Methods

        public static AuthorizationService GetService()
        {
            // Created on the first call; later calls return the same instance.
            return service ?? (service = new AuthorizationService());
        }

        public bool Authorize(string username, string domain, string password, IAuthorizationService authorizationService)
        {
            return authorizationService.Authorize(username, domain, password);
        }

        #endregion
    }
}
