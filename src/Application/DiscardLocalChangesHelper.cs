/*
 * Undoes the local checkout of an online company file and puts its local sync copy back to the
 * snapshot state. Do resets the two result flags, gets the local path from the link service, and
 * stops early when the file is not checked out locally. Otherwise it clears the checkout and
 * restores from the snapshot, first handing the file to DiscardSyncFile when asked. If the restore
 * throws, SyncFileCleaner takes over: it removes the link entry and tries to delete the sync file.
 * The flags then tell callers which of these happened.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
	using System;

	using global::Huxley.Sync.Client;

	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

	public class DiscardLocalChangesHelper : IDiscardLocalChangesHelper
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		private readonly ISyncFileOperations _syncFileOperations;
		private readonly ISyncLinkCreationService _syncLinkService;

		public DiscardLocalChangesHelper(ISyncFileOperations syncFileOperations, ISyncLinkCreationService syncLinkService)
		{
			_syncFileOperations = syncFileOperations;
			_syncLinkService = syncLinkService;
		}

		public bool SyncFileRemoved { get; private set; }

		public bool SyncFileMovedToRecovered { get; private set; }

		public static IDiscardLocalChangesHelper Create(ISyncFileOperations syncFileOperations, ISyncLinkCreationService syncLinkService)
		{
			return new DiscardLocalChangesHelper(syncFileOperations, syncLinkService);
		}

		/// <summary>
		/// The flags are reset on every call, so a reused instance never reports an earlier call's
		/// outcome. When the file is not checked out locally, both flags stay false and nothing is
		/// changed.
		/// </summary>
		public void Do(Guid onlineCompanyFileId, bool copySyncToRecovered = true)
		{
			SyncFileRemoved = false;
			SyncFileMovedToRecovered = false;

			var localFilePath = _syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId);
			var isCheckedOutLocally = _syncLinkService.IsCompanyFileCheckedOut(localFilePath);
			if (!isCheckedOutLocally)
			{
				return;
			}

			// The checkout is cleared before any file work, so it stays cleared even when the
			// discard and the restore below both fail.
			_syncLinkService.UndoCheckOutOnlineFile(onlineCompanyFileId);
			RestoreSyncCompanyFileFromSnapshot(onlineCompanyFileId, localFilePath, copySyncToRecovered);
		}

		private void RestoreSyncCompanyFileFromSnapshot(Guid onlineCompanyFileId, string localFilePath, bool copySyncToRecovered)
		{
			if (copySyncToRecovered)
			{
				try
				{
					_syncFileOperations.DiscardSyncFile(localFilePath);
					// Clearing the local copy of the flag stops the fallback cleaner from
					// discarding the same file a second time. For example, if the discard succeeds
					// and the restore then throws, Clean is called with false.
					copySyncToRecovered = false;
					SyncFileMovedToRecovered = true;
				}
				catch (Exception exception)
				{
					// A failed discard is only logged, and the restore is still attempted.
					// SyncFileMovedToRecovered stays false.
					_logger.WarningException(string.Format("Failed to copy sync company file to recovered folder. Filepath: {0}", localFilePath), exception);
				}
			}

			try
			{
				_syncFileOperations.RestoreSyncCompanyFileFromSnapshot(localFilePath);
			}
			catch (Exception exception)
			{
				_logger.WarningException(string.Format("Failed to restore sync company file from snapshot. Filepath: {0}", localFilePath), exception);

				// let's at least remove the entry in link file and attempt to delete sync file 
				var syncFileCleaner = new SyncFileCleaner(_syncFileOperations, _syncLinkService);
				syncFileCleaner.Clean(onlineCompanyFileId, localFilePath, copySyncToRecovered);
				// This is the only place SyncFileRemoved is set, so it can be true only when the
				// restore failed and the cleaner managed to delete the file.
				SyncFileRemoved = syncFileCleaner.SyncFileRemoved;
				// The OR keeps a true from the earlier discard even when the cleaner itself moved
				// nothing.
				SyncFileMovedToRecovered = SyncFileMovedToRecovered || syncFileCleaner.SyncFileMovedToRecovered;
			}
		}
	}
}
