/*
 * Each call works on the company file the presenter has active at that moment; nothing about the
 * file is cached. A fresh link service is built per call over one shared sync-file operations
 * object.
 */
using System;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// Checks the open online file out, links it to its local copy in the sync folder (the copy its
    /// link names, else one named after the file), and syncs through the online file server's client.
    /// </summary>
    public class SyncDownOnlineCompanyFileProgressBarContext : UIContext, ISyncDownOnlineCompanyFileProgressBarContext
    {
        private readonly FileSyncService _sync = new FileSyncService();
        private readonly SyncFileOperations _syncFiles = new SyncFileOperations();

        public SyncDownOnlineCompanyFileProgressBarContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Read on every use, so each call acts on the file active then, not the one open when the
        /// context was made.
        /// </summary>
        private IUICompanyFile CompanyFile => Presenter.ActiveCompanyFile;

        /// <summary>
        /// When the link service returns null, it falls back to a sync-folder path named after the
        /// file's online display name plus .myox; a file shown as Shop gives Shop.myox.
        /// </summary>
        private string LocalFilePath => new SyncLinkCreationService(_syncFiles).GetLocalFilePathForOnlineFile(CompanyFile.Id) ?? _syncFiles.EnsureSyncFolderPath(CompanyFile.GetCloudFileDisplayName() + ".myox");

        /// <summary>
        /// The same instance that GetSyncDetails uses.
        /// </summary>
        public IFileSyncService GetFileSyncService() => _sync;

        public void CheckOutCompanyFile()
        {
            CreateCollabService<ICloudFileClientService>().CheckOutCompanyFile(CompanyFile.Id);
        }

        public void UpdateLinkFile()
        {
            new SyncLinkCreationService(_syncFiles).AddSyncLinkEntry(CompanyFile.Id, CompanyFile.GetDataFileGuid(), LocalFilePath);
        }

        public SyncDetails GetSyncDetails()
        {
            var links = new SyncLinkCreationService(_syncFiles);
            return _sync.DetermineSyncDetailsFromCompanyFile(CompanyFile.Id, links);
        }

        public void RemoveSyncLinkEntry()
        {
            new SyncLinkCreationService(_syncFiles).RemoveSyncLinkEntry(CompanyFile.Id, LocalFilePath);
        }

        public void UpdateLastSynced()
        {
            // Stamps local time, not UTC.
            new SyncLinkCreationService(_syncFiles).UpdateLastSynced(CompanyFile.Id, DateTime.Now);
        }
    }
}
