/*
 * Prepares the local copy of an online company file for syncing by asking the cloud sync service
 * to provision it, either for the first time or again. It can also mark the local file read-only.
 * Both public provision calls pass through one private check that the local file exists.
 */
using System;
using System.IO;
using VALNEVIK.Huxley.Collaboration.Interfaces;

namespace Huxley.Sync.Client
{
    public class ProvisionCoordinator : IProvisionCoordinator
    {
        private readonly ICloudSyncService _cloudSyncService;

        public ProvisionCoordinator(ICloudSyncService cloudSyncService)
        {
            _cloudSyncService = cloudSyncService;
        }

        public void ProvisionForSync(string localFilePath, Guid companyFileId)
        {
            Provision(localFilePath, companyFileId, false);
        }

        public void ReprovisionFromSync(string localFilePath, Guid companyFileId)
        {
            Provision(localFilePath, companyFileId, true);
        }

        /// <summary>Only a local copy that is there can be set up to sync.</summary>
        private void Provision(string localFilePath, Guid companyFileId, bool reprovision)
        {
            // The check runs before the service call, so a missing file throws
            // FileNotFoundException with its path and the cloud service is never asked.
            if (!File.Exists(localFilePath))
            {
                throw new FileNotFoundException("The local copy of the online company file is not there.", localFilePath);
            }
            _cloudSyncService.ProvisionForSync(companyFileId, reprovision);
        }

        public void MarkLocalFileAsReadOnly(string localFilePath)
        {
            // The flag is ORed into the current attributes so the others stay; for example,
            // Archive stays set alongside ReadOnly.
            File.SetAttributes(localFilePath, File.GetAttributes(localFilePath) | FileAttributes.ReadOnly);
        }
    }
}
