namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>How the program signs in to one online service.</summary>
    public interface IOAuthSettings
    {
        OAuthResource Resource { get; }
    }
}
