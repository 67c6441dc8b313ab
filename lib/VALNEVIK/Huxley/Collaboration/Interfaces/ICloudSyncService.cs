using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The online service that local copies of online company files sync with.</summary>
    public interface ICloudSyncService
    {
        /// <summary>Sets the online file up to sync with a local copy; again, after a sync that could not go on, when reprovisioning.</summary>
        void ProvisionForSync(Guid companyFileId, bool reprovision);
    }
}
