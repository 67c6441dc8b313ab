/*
 * Four fixed instances give the settings for each online resource. Only Resource and Scope differ
 * between them; the base address, client id, secret and expiry threshold are the same for all
 * four.
 */
namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>The sign-in settings of each online service.</summary>
    public class OAuthSettings : IOAuthSettings
    {
        /// <summary>
        /// Private, so the four static instances are the only ones that exist.
        /// </summary>
        private OAuthSettings(OAuthResource resource, string scope)
        {
            Resource = resource;
            Scope = scope;
        }

        public static IOAuthSettings CompanyFile { get; } = new OAuthSettings(OAuthResource.CompanyFile, "companyfile");

        public static IOAuthSettings BankFeed { get; } = new OAuthSettings(OAuthResource.BankFeed, "bankfeeds");

        public static IOAuthSettings MSuperLogin { get; } = new OAuthSettings(OAuthResource.MSuperService, "msuper");

        /// <summary>
        /// Shares its scope with MSuperLogin, so only Resource tells the two apart.
        /// </summary>
        public static IOAuthSettings MSuperAuthorisation { get; } = new OAuthSettings(OAuthResource.MSuperAuthorisationService, "msuper");

        public OAuthResource Resource { get; }

        public string BaseUrl => "https://identity.huxley.invalid/";

        public string ClientId => "huxley-desktop";

        public string ClientSecret => string.Empty;

        public string Scope { get; }

        /// <summary>A token this close to its expiry is renewed before use.</summary>
        public int TokenExpiryThresholdSeconds => 60;
    }
}
