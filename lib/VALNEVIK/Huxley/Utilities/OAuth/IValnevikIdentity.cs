namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>The online identity a user signs in with.</summary>
    public interface IValnevikIdentity
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool RememberMe { get; set; }
    }
}
