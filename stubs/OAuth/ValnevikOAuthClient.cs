// Stand-in for the online identity server that users sign in to with their online account, which
// can't be reached here. It signs in the user who gives a name (an empty one is refused) and issues a
// token through OnlineServerFolder, which the other online stand-ins accept; a token refreshes while
// its session lasts.
using System;
using AR.Common.oAuth;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    public class ValnevikOAuthClient : IValnevikOAuthClient
    {
        public ValnevikOAuthClient(string baseUrl, string clientId, string clientSecret, string scope)
        {
        }

        public IAccessToken AuthenticateUser(string userName, string password)
        {
            var token = OnlineServerFolder.SignIn(userName);
            if (token == null)
            {
                throw new OAuthException(OAuthErrorCode.InvalidUserCredentials, "Enter your user name to sign in.");
            }
            return new OnlineTokenInfo(userName, token).AccessToken;
        }

        /// <summary>A new token for the user of a token still accepted; the old one ends.</summary>
        public IAccessToken RefreshToken(IAccessToken token)
        {
            var user = OnlineServerFolder.UserOf(token?.RefreshToken);
            if (user == null)
            {
                throw new OAuthException(OAuthErrorCode.TOKEN_FAILURE, "The session has ended; sign in again.");
            }
            OnlineServerFolder.SignOut(token.RefreshToken);
            return AuthenticateUser(user, null);
        }
    }

    /// <summary>A user's token from the sign-in stand-ins, good for an hour.</summary>
    public class OnlineTokenInfo : ITokenInfo, IAccessToken
    {
        public OnlineTokenInfo(string userId, string token)
        {
            UserId = userId;
            SessionToken = RefreshToken = token;
            ExpiryUtc = DateTime.UtcNow.AddHours(1);
        }

        public string UserId { get; }
        public IAccessToken AccessToken => this;
        public string SessionToken { get; }
        public string RefreshToken { get; }
        public DateTime ExpiryUtc { get; }
        public bool HasExpired => ExpiryUtc <= DateTime.UtcNow;
    }
}
