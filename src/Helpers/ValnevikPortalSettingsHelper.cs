/*
 * Looks up the portal entry for a compliance region in application configuration and opens a
 * browser at a URL taken from that entry.
 */
using System;
using System.IO;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.Utilities.Configuration;
using VALNEVIK.Huxley.Utilities.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class ValnevikPortalSettingsHelper : IValnevikPortalSettingsHelper
    {
        public IValnevikPortalCountryConfiguration GetCountryPortalSettingsFromConfig(ComplianceRegion complianceRegion)
        {
            // Scans entries in order and returns the first whose Name equals the region's enum
            // name exactly, case-sensitively; no match throws InvalidDataException.
            for (var i = 0; i < ValnevikPortalSettingsConfigurationSection.Configuration.Countries.Count; i++)
            {
                var configCountry = ValnevikPortalSettingsConfigurationSection.Configuration.Countries[i];

                if (configCountry.Name.Equals(complianceRegion.ToString()))
                {
                    return configCountry;
                }
            }

            throw new InvalidDataException("The application config file country is not a valid compliance region.");
        }

        public void LaunchWebBrowser(ComplianceRegion complianceRegion, Func<IValnevikPortalCountryConfiguration, string> propGetter)
        {
            var portalSettings = GetCountryPortalSettingsFromConfig(complianceRegion);
            // The caller's selector picks the URL and may format it, for example the
            // suspended-subscription page with the serial number inserted.
            Win32Wrapper.LaunchWebBrowser(propGetter(portalSettings));
        }
    }
}
