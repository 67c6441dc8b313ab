using System;
using System.Linq;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.Collaboration.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public partial class CSMDIParentController
    {
        /// <summary>
        /// Whether the local synced copy of the online file was last written by another program
        /// version (major.minor) than the online file has now. A copy that is missing, or an online
        /// file the online service does not list with a version, counts as different: the copy
        /// cannot be synced with it.
        /// </summary>
        public static bool IsLocalFileVersionDifferentToOnline(ISyncFileOperations syncFileOperations, ISyncLinkCreationService syncLinkService,
            ICloudFileClientService cloudFileClientService, Guid onlineCompanyFileId)
        {
            var localFilePath = syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId);
            var onlineFile = cloudFileClientService.ListCompanyFiles().FirstOrDefault(f => f.Id == onlineCompanyFileId);
            Version onlineVersion;
            if (localFilePath == null || !syncFileOperations.SyncFileExists(localFilePath) || onlineFile == null || !Version.TryParse(onlineFile.Version, out onlineVersion))
            {
                return true;
            }

            var metaData = GetLocalCompanyFileMetaData(syncFileOperations.EnsureSyncFolderPath(localFilePath));
            return metaData["MajorVersion"] != onlineVersion.Major.ToString() || metaData["MinorVersion"] != onlineVersion.Minor.ToString();
        }
    }
}
