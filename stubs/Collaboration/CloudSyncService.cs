// Part of the working replacement of the online company file service (see CloudFileClientService): the
// sync service sets up an online file it keeps for its local copies to sync with; the replacement keeps
// no more sync state than the file's record (see FileSyncService), so it only finds the file.
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudSyncService : ICloudSyncService
    {
        public void ProvisionForSync(Guid companyFileId, bool reprovision)
        {
            OnlineCompanyFileStore.SignedInUser();
            OnlineCompanyFileStore.Get(companyFileId);
        }
    }
}
