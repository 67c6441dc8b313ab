/*
 * Maps sync status values to localized status-bar messages, with uploading and downloading sharing
 * one message. Each SyncHelper builds its own table, and the indexer throws KeyNotFoundException
 * for a status not listed.
 */
using System.Collections.Generic;
using Huxley.Sync.Client;
using Huxley.Sync.Client.Providers;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    internal class SyncHelper
    {
        internal readonly IDictionary<SyncStatus, string> SyncDownStatusMapper =
            new Dictionary<SyncStatus, string>
                {
                    {SyncStatus.Start, Languages.MDIParentForm_StartSyncMsg},
                    {SyncStatus.UploadingChanges, Languages.MDIParentForm_UploadDownloadSyncChanges},
                    {SyncStatus.DownloadingChanges, Languages.MDIParentForm_UploadDownloadSyncChanges},
                    {SyncStatus.Complete, Languages.MDIParentForm_EndSyncStatusBarMsg},
                    {SyncStatus.Failed, Languages.MDIParentForm_SyncFailedStatusBarMsg}
                };
    }
}
