/*
 * Gives the company-file upgrade its settings, as a new MigrateMyoFileSettings on every call.
 */
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Upgrades older-format company files.</summary>
    public class MigrateMyoFileServiceHelper : IMigrateMyoFileServiceHelper
    {
        public MigrateMyoFileServiceHelper(CompanyFileDatabase database)
        {
        }

        public IMigrateMyoFileSettings GetMigrateMyoFileSettings()
        {
            // Nothing is read from the company file, so every call returns a separate default
            // object.
            return new MigrateMyoFileSettings();
        }
    }
}
