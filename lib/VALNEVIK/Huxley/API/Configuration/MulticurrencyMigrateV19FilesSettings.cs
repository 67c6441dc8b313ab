using System;
using System.Configuration;
using System.Linq;

namespace VALNEVIK.Huxley.API.Configuration
{
    /// <summary>The multicurrency features (scan report names) that an older file may use and still be moved online.</summary>
    public static class MulticurrencyMigrateV19FilesSettings
    {
        /// <summary>The comma separated names of the program's setting "MulticurrencyMigrateV19EnabledFeatures"; none without it.</summary>
        public static string[] GetEnabledFeatureNames()
        {
            return (ConfigurationManager.AppSettings["MulticurrencyMigrateV19EnabledFeatures"] ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(name => name.Trim()).ToArray();
        }
    }
}
