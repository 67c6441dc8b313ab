// Part of the working replacement of the online company file service (see CloudFileClientService): it makes
// new online company files for a serial number entitled to them, and none is (the licence server activates
// no serial), so making one is refused as for a serial not linked to the account; upgrading an online file
// it keeps leaves it at its schema, there being no newer one here.
using System;
using System.ServiceModel;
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
            OnlineCompanyFileStore.SignedInUser();
            throw new FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.InvalidSerialNumber, "Serial number " + settings.SerialNumber + " is not activated.");
        }

        public void UpgradeDatabase(Guid companyFileId, string userName, string password, int majorVersion, int minorVersion)
        {
            OnlineCompanyFileStore.Get(companyFileId);
        }
    }
}
