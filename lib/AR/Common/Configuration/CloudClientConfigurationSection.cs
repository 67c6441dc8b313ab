using System.Configuration;

namespace AR.Common.Configuration
{
    /// <summary>
    /// The "cloudClient" section of the program's config file: how long to wait for the online
    /// service to make an online company file from an uploaded one (300 seconds without the section),
    /// and the identity server that online users sign in to.
    /// </summary>
    public class CloudClientConfigurationSection : ConfigurationSection
    {
        public static CloudClientConfigurationSection Configuration =>
            ConfigurationManager.GetSection("cloudClient") as CloudClientConfigurationSection ?? new CloudClientConfigurationSection();

        [ConfigurationProperty("createCompanyFileFromUploadedTimeoutSeconds", DefaultValue = 300)]
        public int CreateCompanyFileFromUploadedTimeoutSeconds => (int)this["createCompanyFileFromUploadedTimeoutSeconds"];

        [ConfigurationProperty("valnevikIdentityProviderUrl", DefaultValue = "https://identity.huxley.invalid/")]
        public string ValnevikIdentityProviderUrl => (string)this["valnevikIdentityProviderUrl"];
    }
}
