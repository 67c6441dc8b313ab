// Stands in for the online service that makes online company files. It cannot be reached here,
// so making an online file fails with that message.
using System;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.BusinessLayer.Framework.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudCompanyFileService : ICloudCompanyFileService
    {
        public CloudCompanyFileService(CompanyFileDatabase database)
        {
        }

        public event PercentCompleteEventHandler PercentComplete;

        public INewCompanyFileSettings CreateDatabase(INewCompanyFileSettings settings, NewCompanyFileSettingsHelperProxy helper)
        {
            throw new InvalidOperationException("The online service cannot be reached, so no online company file can be made.");
        }

        public void UpgradeDatabase(Guid companyFileId, string userName, string password, int majorVersion, int minorVersion)
        {
            throw new InvalidOperationException("The online service cannot be reached, so no online company file can be upgraded.");
        }
    }
}
