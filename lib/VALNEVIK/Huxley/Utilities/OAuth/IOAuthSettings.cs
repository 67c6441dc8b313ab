namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>How the program signs in to one online service.</summary>
    public interface IOAuthSettings
    {
        OAuthResource Resource { get; }
        string BaseUrl { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string Scope { get; }
        int TokenExpiryThresholdSeconds { get; }
    }
}
