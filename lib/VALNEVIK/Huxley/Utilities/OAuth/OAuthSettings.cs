namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>The sign-in settings of each online service.</summary>
    public class OAuthSettings : IOAuthSettings
    {
        private OAuthSettings(OAuthResource resource)
        {
            Resource = resource;
        }

        public static IOAuthSettings BankFeed { get; } = new OAuthSettings(OAuthResource.BankFeed);

        public OAuthResource Resource { get; }
    }
}
