/*
 * Binds one country entry of the configuration section to the portal addresses interface. Each
 * property reads its XML attribute through the base indexer, so values come from the loaded
 * configuration.
 */
using System.Configuration;

namespace VALNEVIK.Huxley.Utilities.Configuration
{
    /// <summary>A country entry of the portal settings section of the program's config file.</summary>
    public class ValnevikPortalCountryElement : ConfigurationElement, IValnevikPortalCountryConfiguration
    {
        /// <summary>
        /// The name is the required key the collection uses to tell countries apart, so an entry
        /// without it fails to load.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name => (string)this["name"];

        /// <summary>
        /// The address attributes are optional and may be left out of an entry.
        /// </summary>
        [ConfigurationProperty("cloudResetPasswordUrl")]
        public string CloudResetPasswordUrl => (string)this["cloudResetPasswordUrl"];

        [ConfigurationProperty("gracePeriodUrl")]
        public string GracePeriodUrl => (string)this["gracePeriodUrl"];

        [ConfigurationProperty("postGracePeriodUrl")]
        public string PostGracePeriodUrl => (string)this["postGracePeriodUrl"];

        [ConfigurationProperty("expiredUrl")]
        public string ExpiredUrl => (string)this["expiredUrl"];

        [ConfigurationProperty("suspendedUrl")]
        public string SuspendedUrl => (string)this["suspendedUrl"];

        [ConfigurationProperty("newEntitlementUrl")]
        public string NewEntitlementUrl => (string)this["newEntitlementUrl"];

        [ConfigurationProperty("checkinOnInactiveSubscriptionUrl")]
        public string CheckinOnInactiveSubscriptionUrl => (string)this["checkinOnInactiveSubscriptionUrl"];
    }
}
