namespace VALNEVIK.Huxley.LiveServices.Services.MigrationServices
{
    /// <summary>Where the online migration service is and the signed-in user's session token for it.</summary>
    public class CloudMigrationConfiguration
    {
        public CloudMigrationConfiguration(string serviceUrl, string sessionToken)
        {
            ServiceUrl = serviceUrl;
            SessionToken = sessionToken;
        }

        public string ServiceUrl { get; }

        public string SessionToken { get; }
    }
}
