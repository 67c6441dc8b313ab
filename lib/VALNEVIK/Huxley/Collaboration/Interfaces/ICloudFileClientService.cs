/*
 * Declares the calls made to the online company file service: listing files and users, checking
 * serial numbers and versions, check-out, backup, download, upload, upgrade and restore. Long
 * tasks are split into a Begin call and a status call, which the caller repeats with the id it
 * holds.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The online service that keeps company files in the cloud and knows their users.</summary>
    public interface ICloudFileClientService
    {
        /// <summary>The signed-in user and whether each of the given company files is available to them, or null.</summary>
        ValnevikUser GetLoggedOnUser(Guid[] companyFileIds);
        bool IsClientVersionSupported(string clientVersion);
        string GetSerialNumberForCompanyFile(Guid companyFileId);
        IEnumerable<CloudFileDisplayInfo> ListCompanyFiles();
        bool CanCreateOnlineFilesForSerialNumber(string serialNumber);
        bool ValidateCompanyFileCanBeMigratedForSerialNumber(string serialNumber, int cdfId);
        string GetCompanyFileUsersLoggedOn(Guid companyFileId);
        /// <summary>
        /// Returns the company file id as a string, while the other members take it as a Guid.
        /// </summary>
        string GetCompanyFileIdByDataFileGuid(Guid dataFileGuid);
        /// <summary>
        /// The caller makes the request id, and the same id then goes to
        /// GetOnlineBackupRequestStatus and CancelOnlineBackup.
        /// </summary>
        void BeginPrepareCompanyFileOnlineBackup(Guid companyFileId, string backupName, Guid requestId);
        OnlineBackupRequestStatus GetOnlineBackupRequestStatus(Guid requestId);
        void CancelOnlineBackup(Guid companyFileId, Guid requestId);
        CompanyFileRestoreValidationInfo GetCompanyFileRestoreValidationInfo(Guid companyFileId);
        void UpdateCompanyFileCompanyName(Guid companyFileId, string companyName);
        /// <summary>
        /// UndoCheckOutCompanyFile takes the same company file id as this call.
        /// </summary>
        void CheckOutCompanyFile(Guid companyFileId);
        void UndoCheckOutCompanyFile(Guid companyFileId);
        /// <summary>
        /// Here the service makes the id and returns it for CheckCompanyFileDownloadReady.
        /// </summary>
        Guid BeginPrepareCompanyFileDownload(Guid companyFileId);
        CompanyFileDownloadInfo CheckCompanyFileDownloadReady(Guid requestId);
        /// <summary>
        /// The upload is then followed through UpdateUploadStatus with a row key Guid and through
        /// IsUploadFinished with the company file id.
        /// </summary>
        CompanyFileUploadInfo BeginUploadCompanyFile(NewCloudCompanyFileSettings settings, Version schemaVersion);
        void UpdateUploadStatus(Guid rowKey);
        bool IsUploadFinished(Guid companyFileId);
        void RegisterOnlineCompanyFile(Guid companyFileId);
        void MarkCompanyFileAsMigrating(Guid companyFileId);
        void ValidateCompanyFileCanBeCreated(NewCloudCompanyFileSettings settings);
        CompanyFileSubscriptionInfo GetSubscriptionInfoForCompanyFile(Guid companyFileId);
        CheckOutDetails GetCheckOutDetails(Guid companyFileId);
        bool HasAdminRole(Guid companyFileId);
        void BeginUpgradeCompanyFile(Guid companyFileId, string myUsername, string companyFilePassword, Version version, string applicationLicenceXml);
        /// <summary>
        /// Backups are listed by data file Guid, but a restore starts from a company file id and an
        /// int backup id.
        /// </summary>
        IEnumerable<OnlineBackupEntry> ListOnlineBackups(Guid dataFileGuid);
        Guid BeginRestoreFromBackup(Guid companyFileId, int backupId);
        /// <summary>
        /// The restore makes a new company file, whose id comes back through the out parameter.
        /// </summary>
        bool IsOnlineRestoreFinished(Guid operationId, out Guid newCompanyFileId);
    }
}
