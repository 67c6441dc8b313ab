using System.Configuration;

namespace VALNEVIK.Huxley.Utilities.Configuration
{
    /// <summary>
    /// The "valnevikPortalSettings" section of the program's config file: the customer portal
    /// addresses of each country. Without the section there are no countries.
    /// </summary>
    public class ValnevikPortalSettingsConfigurationSection : ConfigurationSection
    {
        public static ValnevikPortalSettingsConfigurationSection Configuration =>
            ConfigurationManager.GetSection("valnevikPortalSettings") as ValnevikPortalSettingsConfigurationSection ?? new ValnevikPortalSettingsConfigurationSection();

        [ConfigurationProperty("countries")]
        [ConfigurationCollection(typeof(ValnevikPortalCountryCollection), AddItemName = "country")]
        public ValnevikPortalCountryCollection Countries => (ValnevikPortalCountryCollection)this["countries"];
    }
}
