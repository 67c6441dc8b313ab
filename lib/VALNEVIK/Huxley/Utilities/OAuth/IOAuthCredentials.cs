namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>The user name and password a user signs in to an online service with.</summary>
    public interface IOAuthCredentials
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool RememberMe { get; set; }
    }
}
