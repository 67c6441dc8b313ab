// Stand-in for the online identity server that users sign in to with their online account. It
// cannot be reached from here, so every sign-in and token refresh fails as an unreachable server would.
using AR.Common.oAuth;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    public class ValnevikOAuthClient : IValnevikOAuthClient
    {
        public ValnevikOAuthClient(string baseUrl, string clientId, string clientSecret, string scope)
        {
        }

        public IAccessToken AuthenticateUser(string userName, string password)
        {
            throw new OAuthException(OAuthErrorCode.AuthorisationExceptionNetworking, "The sign-in server cannot be reached.");
        }

        public IAccessToken RefreshToken(IAccessToken token)
        {
            throw new OAuthException(OAuthErrorCode.AuthorisationExceptionNetworking, "The sign-in server cannot be reached.");
        }
    }
}
