using AR.Common.oAuth;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>Signs a user in to the identity server by name and password.</summary>
    public interface IOAuthAuthenticator
    {
        ITokenInfo Authenticate(string userName, string password);
    }
}
