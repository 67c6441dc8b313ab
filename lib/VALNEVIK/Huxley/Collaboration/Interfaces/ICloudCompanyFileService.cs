/*
 * Declares the service that creates and upgrades online company file databases. PercentComplete
 * reports progress, and CreateDatabase returns settings as well as taking them.
 */
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.BusinessLayer.Framework.Core;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The online service that makes online company files.</summary>
    public interface ICloudCompanyFileService : IServiceBase
    {
        event PercentCompleteEventHandler PercentComplete;
        void UpgradeDatabase(System.Guid companyFileId, string userName, string password, int majorVersion, int minorVersion);
        INewCompanyFileSettings CreateDatabase(INewCompanyFileSettings settings, NewCompanyFileSettingsHelperProxy helper);
    }
}
