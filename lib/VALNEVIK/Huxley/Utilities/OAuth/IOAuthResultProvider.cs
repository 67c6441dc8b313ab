namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>Keeps the sign-in result of each online service for the session.</summary>
    public interface IOAuthResultProvider
    {
        AuthenticationResult GetOAuthResult(OAuthResource resource);
        void SetOAuthResult(OAuthResource resource, AuthenticationResult result);
    }
}
