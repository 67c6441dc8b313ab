/*
 * Hands out the settings object used to migrate a Myo file.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.MigratorService
{
    public interface IMigrateMyoFileServiceHelper : IServiceBase
    {
        IMigrateMyoFileSettings GetMigrateMyoFileSettings();
    }
}
