/*
 * Declares one check that takes a username, domain and password and answers yes or no.
 */
namespace Renrerio.AppLib.SLReporter.Auth;

internal interface IAuthorizationService
{
    bool Authorize(string username, string domain, string password);
}
