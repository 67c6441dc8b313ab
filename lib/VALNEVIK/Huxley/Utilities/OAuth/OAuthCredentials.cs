/*
 * A plain holder for a user name, a password and the remember-me choice used at sign-in.
 */
namespace VALNEVIK.Huxley.Utilities.OAuth
{
    public class OAuthCredentials : IOAuthCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
}
