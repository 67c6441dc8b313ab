// Part of the working replacement of the online company file service (see CloudFileClientService):
// what the service keeps of each online company file, in a folder of its own under OnlineServerFolder
// ("CompanyFiles/<id>"): a record (file.json), the file itself (data.zip, as uploaded or checked in)
// and its backups (backup-<n>.zip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class OnlineCompanyFileRecord
    {
        public CloudFileDisplayInfo Info { get; set; }
        /// <summary>The user who uploaded the file, who administers it.</summary>
        public string Owner { get; set; }
        public bool Migrating { get; set; }
        public bool UploadFinished { get; set; }
        public int Revision { get; set; }
        public string CheckedOutBy { get; set; }
        public int CheckOutRevision { get; set; }
        /// <summary>The file's users who signed in to it, with the token of the online session they did it in.</summary>
        public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();
        public List<OnlineBackupEntry> Backups { get; set; } = new List<OnlineBackupEntry>();
    }

    public static class OnlineCompanyFileStore
    {
        public const string Server = "CompanyFiles";

        public static string Folder(Guid id) => Path.Combine(OnlineServerFolder.For(Server), id.ToString("N"));

        /// <summary>The file's content as the blob store keeps it, relative to the online folder.</summary>
        public static string DataBlob(Guid id) => Path.Combine(Server, id.ToString("N"), "data.zip");

        public static string BackupBlob(Guid id, int backupId) => Path.Combine(Server, id.ToString("N"), "backup-" + backupId + ".zip");

        public static string PathOf(string blob) => Path.Combine(OnlineServerFolder.Path, blob);

        /// <summary>The user signed in through the sign-in stand-in; the service serves nobody else.</summary>
        public static string SignedInUser()
        {
            return OnlineServerFolder.UserOf(SessionToken()) ?? throw new UnauthorizedAccessException("Nobody is signed in to the online service.");
        }

        public static string SessionToken() => IdamClient.Instance.GetTokenInfo()?.AccessToken.SessionToken;

        public static OnlineCompanyFileRecord Find(Guid id)
        {
            var path = Path.Combine(Folder(id), "file.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<OnlineCompanyFileRecord>(File.ReadAllText(path)) : null;
        }

        public static OnlineCompanyFileRecord Get(Guid id)
        {
            return Find(id) ?? throw new System.ServiceModel.FaultException<CompanyFileNotFoundFault>(new CompanyFileNotFoundFault(), "The online service has no company file " + id + ".");
        }

        public static void Save(OnlineCompanyFileRecord record)
        {
            Directory.CreateDirectory(Folder(record.Info.Id));
            File.WriteAllText(Path.Combine(Folder(record.Info.Id), "file.json"), JsonConvert.SerializeObject(record, Formatting.Indented));
        }

        public static void Change(Guid id, Action<OnlineCompanyFileRecord> change)
        {
            var record = Get(id);
            change(record);
            Save(record);
        }

        /// <summary>The online file's working copy, which a user opening it works on (made from its content when missing).</summary>
        public static string OpenOnline(Guid id)
        {
            SignedInUser();
            Get(id);
            var working = Path.Combine(Folder(id), "online.hux");
            if (!File.Exists(working))
            {
                using (var zip = ZipFile.OpenRead(PathOf(DataBlob(id))))
                {
                    zip.Entries.Single().ExtractToFile(working, true);
                }
            }
            return working;
        }

        /// <summary>The file's user who signed in to it, for the session they signed in online with.</summary>
        public static void SignedIn(Guid id, string fileUserName)
        {
            Change(id, r => r.Users[fileUserName] = SessionToken());
        }

        /// <summary>The working copy, changed online, becomes the file's content.</summary>
        public static void Keep(Guid id)
        {
            var data = PathOf(DataBlob(id));
            File.Delete(data);
            using (var zip = ZipFile.Open(data, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Path.Combine(Folder(id), "online.hux"), "online.hux");
            }
            Change(id, r => r.Revision++);
        }

        /// <summary>The local copy's content becomes the file's, for the user who checked it out, and the file is checked in.</summary>
        public static void CheckIn(Guid id, string localFilePath)
        {
            var user = SignedInUser();
            Change(id, r =>
            {
                if (r.CheckedOutBy != user)
                {
                    throw new InvalidOperationException("The company file is not checked out to " + user + ".");
                }
                var data = PathOf(DataBlob(id));
                File.Delete(data);
                using (var zip = ZipFile.Open(data, ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(localFilePath, Path.GetFileName(localFilePath));
                }
                File.Delete(Path.Combine(Folder(id), "online.hux"));
                r.CheckedOutBy = null;
                r.Revision++;
            });
        }

        /// <summary>Writes the file's content over a local copy.</summary>
        public static void CopyTo(Guid id, string localFilePath)
        {
            SignedInUser();
            Get(id);
            // A copy changed since the online content was last put there keeps its changes.
            if (File.Exists(localFilePath) && File.GetLastWriteTimeUtc(localFilePath) >= File.GetLastWriteTimeUtc(PathOf(DataBlob(id))))
            {
                return;
            }
            using (var zip = ZipFile.OpenRead(PathOf(DataBlob(id))))
            {
                zip.Entries.Single().ExtractToFile(localFilePath, true);
            }
        }

        public static IEnumerable<OnlineCompanyFileRecord> All()
        {
            return Directory.GetDirectories(OnlineServerFolder.For(Server)).Select(d => Find(Guid.ParseExact(Path.GetFileName(d), "N"))).Where(r => r != null);
        }
    }
}
