/*
 * Reads per-region portal settings from configuration. LaunchWebBrowser takes a selector function,
 * so the caller picks which string from those settings to open.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.Utilities.Configuration;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IValnevikPortalSettingsHelper
    {
        IValnevikPortalCountryConfiguration GetCountryPortalSettingsFromConfig(ComplianceRegion complianceRegion);
        void LaunchWebBrowser(ComplianceRegion complianceRegion, Func<IValnevikPortalCountryConfiguration, string> propGetter);
    }
}
