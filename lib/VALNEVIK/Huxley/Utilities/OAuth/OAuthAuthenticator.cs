using AR.Common.oAuth;
using VALNEVIK.Huxley.ServiceModel.TokenCache;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>
    /// Signs a user in through the identity server's client. A user who signs in this way replaces
    /// whoever signed in before, so the company file sign-ins kept for the earlier user are dropped.
    /// </summary>
    public class OAuthAuthenticator : IOAuthAuthenticator
    {
        private readonly IAuthenticationCache _authenticationCache;
        private readonly IValnevikOAuthClient _client;

        public OAuthAuthenticator(IAuthenticationCache authenticationCache, IValnevikOAuthClient client)
        {
            _authenticationCache = authenticationCache;
            _client = client;
        }

        /// <summary>The user's tokens; null when the server gave none. A refused sign-in throws OAuthException.</summary>
        public ITokenInfo Authenticate(string userName, string password)
        {
            var accessToken = _client.AuthenticateUser(userName, password);
            if (accessToken == null)
            {
                return null;
            }
            _authenticationCache.ClearCompanyFileCache();
            return new TokenInfo { UserId = userName, AccessToken = accessToken };
        }

        private class TokenInfo : ITokenInfo
        {
            public string UserId { get; set; }
            public IAccessToken AccessToken { get; set; }
        }
    }
}
