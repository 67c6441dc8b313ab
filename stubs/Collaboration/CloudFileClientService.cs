// Working replacement of the online company file service, which can't be had here. It serves the user
// signed in through the sign-in stand-in (IdamClient) and keeps online company files in the folder
// OnlineServerFolder names (see OnlineCompanyFileStore): an upload makes an online file of what the blob
// store was sent, it lists the files it keeps, marks one checked out and back, prepares it for download,
// keeps and restores its backups (a restore's checks answered from the file kept and the signed-in
// user), and knows who opened it. The licence server activates no serial number, so no serial is
// entitled to online files: making one for a serial is refused, a file's subscription (and so a
// restore's entitlement check) answers as for none, and registering an uploaded file's entitlement is
// refused (src then leaves the file in its migrating state).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities.Online;
using Store = VALNEVIK.Huxley.Collaboration.Services.OnlineCompanyFileStore;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudFileClientService : ICloudFileClientService
    {
        /// <summary>The user whose sign-in token the session holds, with which of the given files the service keeps; null when nobody is signed in.</summary>
        public ValnevikUser GetLoggedOnUser(Guid[] companyFileIds)
        {
            var user = OnlineServerFolder.UserOf(Store.SessionToken());
            if (user == null)
            {
                return null;
            }
            var id = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(user.ToLowerInvariant())));
            return new ValnevikUser { Username = user, UserIdentifier = id, CompanyFileAvailability = companyFileIds.Distinct().ToDictionary(f => f, f => Store.Find(f) != null ? CompanyFileAvailability.Present : CompanyFileAvailability.Missing) };
        }

        public bool IsClientVersionSupported(string clientVersion)
        {
            return true;
        }

        /// <summary>No serial number is activated, so none is on record for a file.</summary>
        public string GetSerialNumberForCompanyFile(Guid companyFileId)
        {
            return null;
        }

        /// <summary>The files kept, to a signed-in user; none to anybody else.</summary>
        public IEnumerable<CloudFileDisplayInfo> ListCompanyFiles()
        {
            return OnlineServerFolder.Accepts(Store.SessionToken()) ? Store.All().Where(r => r.UploadFinished).Select(r => r.Info).ToList() : new List<CloudFileDisplayInfo>();
        }

        /// <summary>The file's users who signed in to it and are still signed in online, a line each.</summary>
        public string GetCompanyFileUsersLoggedOn(Guid companyFileId)
        {
            var users = Store.Get(companyFileId).Users.Where(u => OnlineServerFolder.Accepts(u.Value)).Select(u => u.Key).ToList();
            return users.Count == 0 ? null : string.Join("\n", users);
        }

        public string GetCompanyFileIdByDataFileGuid(Guid dataFileGuid)
        {
            return Store.All().FirstOrDefault(r => r.Info.DataFileGuid == dataFileGuid)?.Info.Id.ToString();
        }

        /// <summary>Keeps a copy of the file as it is now among its backups.</summary>
        public void BeginPrepareCompanyFileOnlineBackup(Guid companyFileId, string backupName, Guid requestId)
        {
            Store.Get(companyFileId);
            Store.SignedInUser();
            Store.Change(companyFileId, r =>
            {
                var entry = new OnlineBackupEntry { Id = r.Backups.Select(b => b.Id).DefaultIfEmpty().Max() + 1, Name = backupName, CreatedDate = DateTime.Now };
                File.Copy(Store.PathOf(Store.DataBlob(companyFileId)), Store.PathOf(Store.BackupBlob(companyFileId, entry.Id)));
                entry.BlobSize = new FileInfo(Store.PathOf(Store.BackupBlob(companyFileId, entry.Id))).Length;
                r.Backups.Add(entry);
            });
            Request(requestId, VALNEVIK.Huxley.UI.Framework.Enums.BackupRestoreResult.Succeeded.ToString());
        }

        public OnlineBackupRequestStatus GetOnlineBackupRequestStatus(Guid requestId)
        {
            return new OnlineBackupRequestStatus { Status = Request(requestId) ?? throw new InvalidOperationException("The online service has no backup request " + requestId + ".") };
        }

        /// <summary>A backup is kept as soon as it is asked for, so there is none under way to cancel.</summary>
        public void CancelOnlineBackup(Guid companyFileId, Guid requestId)
        {
            Store.Get(companyFileId);
        }

        /// <summary>From the file kept and the user signed in: whether they administer any file and this one, whether its upload finished, and its entitlement as its subscription answers (none).</summary>
        public CompanyFileRestoreValidationInfo GetCompanyFileRestoreValidationInfo(Guid companyFileId)
        {
            var record = Store.Get(companyFileId);
            var user = Store.SignedInUser();
            var others = record.Users.Where(u => u.Key != user && OnlineServerFolder.Accepts(u.Value)).Select(u => u.Key).ToList();
            return new CompanyFileRestoreValidationInfo
            {
                LoggedOnUsers = others.Count == 0 ? null : string.Join("\n", others),
                HasAnyAdminRole = Store.All().Any(r => r.Owner == user),
                IsAdminToCompanyFile = record.Owner == user,
                CompanyFileStatus = record.UploadFinished ? CompanyFileStatus.Active : CompanyFileStatus.Inactive,
                IsCompanyFileActive = record.UploadFinished,
                IsEntitlementActive = GetSubscriptionInfoForCompanyFile(companyFileId).EntitlementStatus == EntitlementStatus.Active
            };
        }

        /// <summary>No serial number is activated (the licence server refuses every activation), so none is a signed-in user's to make online files with.</summary>
        public void ValidateCompanyFileCanBeCreated(NewCloudCompanyFileSettings settings)
        {
            throw new FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.InvalidSerialNumber, "Serial number " + settings.SerialNumber + " is not activated.");
        }

        /// <summary>As for a file whose serial number has no subscription: nobody administers it and its entitlement has lapsed.</summary>
        public CompanyFileSubscriptionInfo GetSubscriptionInfoForCompanyFile(Guid companyFileId)
        {
            var record = Store.Get(companyFileId);
            return new CompanyFileSubscriptionInfo { UserRole = SubscriptionUserRole.NonSubscriptionUser, EntitlementStatus = EntitlementStatus.Expired, DataFileGuid = record.Info.DataFileGuid ?? Guid.Empty };
        }

        public CheckOutDetails GetCheckOutDetails(Guid companyFileId)
        {
            var record = Store.Get(companyFileId);
            return new CheckOutDetails { IsCheckedOut = record.CheckedOutBy != null, CheckOutRevision = record.CheckOutRevision, CheckedInOutUser = record.CheckedOutBy };
        }

        /// <summary>The user who uploaded the file administers it.</summary>
        public bool HasAdminRole(Guid companyFileId)
        {
            return Store.Find(companyFileId)?.Owner == OnlineServerFolder.UserOf(Store.SessionToken());
        }

        /// <summary>Files are kept at the schema they were uploaded at; there is no newer one here to upgrade them to.</summary>
        public void BeginUpgradeCompanyFile(Guid companyFileId, string myUsername, string companyFilePassword, Version version, string applicationLicenceXml)
        {
            Store.Get(companyFileId);
        }

        public bool CanCreateOnlineFilesForSerialNumber(string serialNumber)
        {
            return false;
        }

        public bool ValidateCompanyFileCanBeMigratedForSerialNumber(string serialNumber, int cdfId)
        {
            return false;
        }

        public void UpdateCompanyFileCompanyName(Guid companyFileId, string companyName)
        {
            Store.Change(companyFileId, r => r.Info.CompanyName = companyName);
        }

        /// <summary>Checks the file out to the user signed in; refused while it is checked out to another.</summary>
        public void CheckOutCompanyFile(Guid companyFileId)
        {
            var user = Store.SignedInUser();
            Store.Change(companyFileId, r =>
            {
                if (r.CheckedOutBy != null && r.CheckedOutBy != user)
                {
                    throw new FaultException<CompanyFileAlreadyCheckedOutFault>(new CompanyFileAlreadyCheckedOutFault(), "The company file is checked out by " + r.CheckedOutBy + ".");
                }
                r.CheckedOutBy = user;
                r.CheckOutRevision = r.Revision;
            });
        }

        public void UndoCheckOutCompanyFile(Guid companyFileId)
        {
            Store.SignedInUser();
            Store.Change(companyFileId, r => r.CheckedOutBy = null);
        }

        /// <summary>The file's content is kept ready to download; the request names the file.</summary>
        public Guid BeginPrepareCompanyFileDownload(Guid companyFileId)
        {
            Store.SignedInUser();
            Store.Get(companyFileId);
            var requestId = Guid.NewGuid();
            Request(requestId, companyFileId.ToString());
            return requestId;
        }

        public CompanyFileDownloadInfo CheckCompanyFileDownloadReady(Guid requestId)
        {
            var companyFileId = Request(requestId);
            return companyFileId == null
                ? new CompanyFileDownloadInfo { Status = CompanyFileDownloadStatus.Failed }
                : new CompanyFileDownloadInfo { Status = CompanyFileDownloadStatus.Ready, BlobContainerUri = Store.DataBlob(Guid.Parse(companyFileId)), BlobSharedAccessKey = Store.SessionToken() };
        }

        /// <summary>A new online file of the settings given, whose content the blob store is then sent under the signed-in user's token;
        /// its version is that of the program uploading it, which its files are written at.</summary>
        public CompanyFileUploadInfo BeginUploadCompanyFile(NewCloudCompanyFileSettings settings, Version schemaVersion)
        {
            var user = Store.SignedInUser();
            var id = Guid.NewGuid();
            Store.Save(new OnlineCompanyFileRecord
            {
                Owner = user,
                Info = new CloudFileDisplayInfo
                {
                    Id = id, CompanyName = settings.CompanyName, DisplayName = settings.CloudFileDisplayName, Version = typeof(CloudFileClientService).Assembly.GetName().Version.ToString(2), ProductLevel = settings.ProductCode,
                    RegionCode = settings.RegionCode, SerialNumber = settings.SerialNumber, SchemaVersionMajor = schemaVersion.Major, HasAdminRights = true, DataFileGuid = settings.DataFileGuid, LastAccessed = DateTime.Now
                }
            });
            return new CompanyFileUploadInfo { ContainerUri = Store.DataBlob(id), SharedAccessKey = Store.SessionToken(), RowKey = id };
        }

        /// <summary>The upload is finished once the blob store holds the file's content.</summary>
        public void UpdateUploadStatus(Guid rowKey)
        {
            Store.Change(rowKey, r => r.UploadFinished = File.Exists(Store.PathOf(Store.DataBlob(rowKey))));
        }

        public bool IsUploadFinished(Guid companyFileId)
        {
            return Store.Get(companyFileId).UploadFinished;
        }

        /// <summary>Entitlement comes with an activated serial number, and none is.</summary>
        public void RegisterOnlineCompanyFile(Guid companyFileId)
        {
            Store.Get(companyFileId);
            throw new FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.InsufficientEntitlements, "The file's serial number is not activated, so no entitlement is registered for it.");
        }

        public void MarkCompanyFileAsMigrating(Guid companyFileId)
        {
            Store.Change(companyFileId, r => r.Migrating = true);
        }

        /// <summary>The backups kept of the file.</summary>
        public IEnumerable<OnlineBackupEntry> ListOnlineBackups(Guid dataFileGuid)
        {
            var record = Store.All().FirstOrDefault(r => r.Info.DataFileGuid == dataFileGuid);
            return record == null ? new List<OnlineBackupEntry>() : Store.SignedInUser() != null ? record.Backups : null;
        }

        /// <summary>The file becomes a new online file (a new id) of the backup's content, keeping its backups; the old id is gone.</summary>
        public Guid BeginRestoreFromBackup(Guid companyFileId, int backupId)
        {
            var record = Store.Get(companyFileId);
            Store.SignedInUser();
            if (record.Backups.All(b => b.Id != backupId))
            {
                throw new InvalidOperationException("The online service has no backup " + backupId + " of company file " + companyFileId + ".");
            }
            var newId = Guid.NewGuid();
            var oldFolder = Store.Folder(companyFileId);
            Directory.Move(oldFolder, Store.Folder(newId));
            record.Info.Id = newId;
            record.Users.Clear();
            record.Revision++;
            Store.Save(record);
            File.Copy(Store.PathOf(Store.BackupBlob(newId, backupId)), Store.PathOf(Store.DataBlob(newId)), true);
            File.Delete(Path.Combine(Store.Folder(newId), "online.hux"));
            var operationId = Guid.NewGuid();
            Request(operationId, newId.ToString());
            return operationId;
        }

        public bool IsOnlineRestoreFinished(Guid operationId, out Guid newCompanyFileId)
        {
            var newId = Request(operationId) ?? throw new InvalidOperationException("The online service has no restore operation " + operationId + ".");
            newCompanyFileId = Guid.Parse(newId);
            return true;
        }

        /// <summary>What a request the service was given came to: kept when given, read back when asked.</summary>
        private static string Request(Guid requestId, string outcome = null)
        {
            var path = Path.Combine(OnlineServerFolder.For("CompanyFileRequests"), requestId.ToString("N"));
            if (outcome != null)
            {
                File.WriteAllText(path, outcome);
            }
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
