// Stand-in for the online company file service, which can't be reached here. Nobody is signed in
// to it, it lists no company files, it knows no serial numbers and entitles none to online files.
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudFileClientService : ICloudFileClientService
    {
        /// <summary>The user whose sign-in token the session holds; null when nobody is signed in.</summary>
        public ValnevikUser GetLoggedOnUser(Guid[] companyFileIds)
        {
            var user = OnlineServerFolder.UserOf(IdamClient.Instance.GetTokenInfo()?.AccessToken.SessionToken);
            if (user == null)
            {
                return null;
            }
            var id = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(user.ToLowerInvariant())));
            return new ValnevikUser { Username = user, UserIdentifier = id, CompanyFileAvailability = companyFileIds.Distinct().ToDictionary(f => f, f => CompanyFileAvailability.Present) };
        }

        public bool IsClientVersionSupported(string clientVersion)
        {
            return true;
        }

        public string GetSerialNumberForCompanyFile(Guid companyFileId)
        {
            return null;
        }

        public IEnumerable<CloudFileDisplayInfo> ListCompanyFiles()
        {
            return Enumerable.Empty<CloudFileDisplayInfo>();
        }

        /// <summary>It keeps no company files, so nobody is logged on to one through it.</summary>
        public string GetCompanyFileUsersLoggedOn(Guid companyFileId)
        {
            return null;
        }

        public string GetCompanyFileIdByDataFileGuid(Guid dataFileGuid)
        {
            return null;
        }

        public void BeginPrepareCompanyFileOnlineBackup(Guid companyFileId, string backupName, Guid requestId)
        {
            throw NotFound(companyFileId);
        }

        public OnlineBackupRequestStatus GetOnlineBackupRequestStatus(Guid requestId)
        {
            throw new InvalidOperationException("The online service has no backup request " + requestId + ".");
        }

        public void CancelOnlineBackup(Guid companyFileId, Guid requestId)
        {
            throw NotFound(companyFileId);
        }

        private static Exception NotFound(Guid companyFileId)
        {
            return new System.ServiceModel.FaultException<CompanyFileNotFoundFault>(new CompanyFileNotFoundFault(), "The online service has no company file " + companyFileId + ".");
        }

        public CompanyFileRestoreValidationInfo GetCompanyFileRestoreValidationInfo(Guid companyFileId)
        {
            throw NotFound(companyFileId);
        }

        /// <summary>No serial number is activated (the licence server refuses every activation), so none is a signed-in user's to make online files with.</summary>
        public void ValidateCompanyFileCanBeCreated(NewCloudCompanyFileSettings settings)
        {
            throw new System.ServiceModel.FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.InvalidSerialNumber, "Serial number " + settings.SerialNumber + " is not activated.");
        }

        public CompanyFileSubscriptionInfo GetSubscriptionInfoForCompanyFile(Guid companyFileId)
        {
            throw NotFound(companyFileId);
        }

        public CheckOutDetails GetCheckOutDetails(Guid companyFileId)
        {
            throw NotFound(companyFileId);
        }

        /// <summary>Nobody is signed in, so nobody administers an online file.</summary>
        public bool HasAdminRole(Guid companyFileId)
        {
            return false;
        }

        public void BeginUpgradeCompanyFile(Guid companyFileId, string myUsername, string companyFilePassword, Version version, string applicationLicenceXml)
        {
            throw NotFound(companyFileId);
        }

        public bool CanCreateOnlineFilesForSerialNumber(string serialNumber)
        {
            return false;
        }

        public bool ValidateCompanyFileCanBeMigratedForSerialNumber(string serialNumber, int cdfId)
        {
            throw Unreachable();
        }

        /// <summary>It keeps no company files, so there is none to rename.</summary>
        public void UpdateCompanyFileCompanyName(Guid companyFileId, string companyName)
        {
            throw new InvalidOperationException("The online service has no company file " + companyFileId + ".");
        }

        private static Exception Unreachable()
        {
            return new System.ServiceModel.EndpointNotFoundException("The online company file service cannot be reached.");
        }

        public void CheckOutCompanyFile(Guid companyFileId)
        {
            throw Unreachable();
        }

        public void UndoCheckOutCompanyFile(Guid companyFileId)
        {
            throw Unreachable();
        }

        public Guid BeginPrepareCompanyFileDownload(Guid companyFileId)
        {
            throw Unreachable();
        }

        public CompanyFileDownloadInfo CheckCompanyFileDownloadReady(Guid requestId)
        {
            throw Unreachable();
        }

        public CompanyFileUploadInfo BeginUploadCompanyFile(NewCloudCompanyFileSettings settings, Version schemaVersion)
        {
            throw Unreachable();
        }

        public void UpdateUploadStatus(Guid rowKey)
        {
            throw Unreachable();
        }

        public bool IsUploadFinished(Guid companyFileId)
        {
            throw Unreachable();
        }

        public void RegisterOnlineCompanyFile(Guid companyFileId)
        {
            throw Unreachable();
        }

        public void MarkCompanyFileAsMigrating(Guid companyFileId)
        {
            throw Unreachable();
        }

        /// <summary>It keeps no backups of any company file.</summary>
        public IEnumerable<OnlineBackupEntry> ListOnlineBackups(Guid dataFileGuid)
        {
            return Enumerable.Empty<OnlineBackupEntry>();
        }

        public Guid BeginRestoreFromBackup(Guid companyFileId, int backupId)
        {
            throw NotFound(companyFileId);
        }

        public bool IsOnlineRestoreFinished(Guid operationId, out Guid newCompanyFileId)
        {
            throw new InvalidOperationException("The online service has no restore operation " + operationId + ".");
        }
    }
}
