// Stands in for the online sync service that local copies of online company files sync with. It
// cannot be reached here, so no online file can be set up to sync.
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudSyncService : ICloudSyncService
    {
        public void ProvisionForSync(Guid companyFileId, bool reprovision)
        {
            throw new System.ServiceModel.EndpointNotFoundException("The online sync service cannot be reached.");
        }
    }
}
