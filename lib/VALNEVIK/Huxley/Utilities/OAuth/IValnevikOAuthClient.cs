using AR.Common.oAuth;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>Signs a user in to the identity server; a refused sign-in throws AR.Common.oAuth.OAuthException.</summary>
    public interface IValnevikOAuthClient
    {
        IAccessToken AuthenticateUser(string userName, string password);
        IAccessToken RefreshToken(IAccessToken token);
    }
}
