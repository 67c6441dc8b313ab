using System;

namespace Huxley.Sync.Client
{
    /// <summary>Makes a local copy of a company file ready to sync with its online file.</summary>
    public interface IProvisionCoordinator
    {
        void ProvisionForSync(string localFilePath, Guid companyFileId);
        void ReprovisionFromSync(string localFilePath, Guid companyFileId);
        void MarkLocalFileAsReadOnly(string localFilePath);
    }
}
