/*
 * Contract for running an authentication and returning its AuthenticationResult.
 */
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    public interface IAuthenticationLauncher
    {
        AuthenticationResult Authenticate();
    }
}
