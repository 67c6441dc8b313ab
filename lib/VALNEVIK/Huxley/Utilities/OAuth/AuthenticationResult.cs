namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>What signing in to an online service gave.</summary>
    public class AuthenticationResult
    {
    }
}
