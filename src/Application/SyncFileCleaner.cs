/*
 * Removes a company file's entry from the link file and then its local sync file, optionally
 * handing the file to DiscardSyncFile first. Two flags report whether the file was moved to the
 * recovered folder or removed. A small extension class adds a path-resolving overload for removing
 * link entries.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
	using System;
	using System.IO;

	using global::Huxley.Sync.Client;

	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

	public class SyncFileCleaner
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		private readonly ISyncFileOperations _syncFileOperations;
		private readonly ISyncLinkCreationService _syncLinkService;

		public SyncFileCleaner(ISyncFileOperations syncFileOperations, ISyncLinkCreationService syncLinkService)
		{
			_syncFileOperations = syncFileOperations;
			_syncLinkService = syncLinkService;
		}

		public bool SyncFileRemoved { get; set; }

		public bool SyncFileMovedToRecovered { get; private set; }

		/// <summary>
		/// The local path is looked up through the link service before delegating to the full
		/// overload.
		/// </summary>
		public void Clean(Guid onlineCompanyFileId, bool copySyncToRecovered = false)
		{
			var localFilePath = _syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId);
			Clean(onlineCompanyFileId, localFilePath, copySyncToRecovered);
		}

		public void Clean(Guid onlineCompanyFileId, string localFilePath, bool copySyncToRecovered = false)
		{
			// The link entry is removed first, so it is gone even if every file operation below
			// fails.
			_syncLinkService.RemoveSyncLinkEntry(onlineCompanyFileId, localFilePath);
			// The file operations take the bare file name, not the full path. For example,
			// C:\Sync\Books.dat becomes Books.dat.
			var fileName = Path.GetFileName(localFilePath);
			// A missing file ends the call here, with both flags left unchanged.
			if (!_syncFileOperations.SyncFileExists(fileName))
			{
				_logger.Information("Successfully removed {0} entry from link file. Sync local file was missing: {1}", onlineCompanyFileId, localFilePath);
				return;
			}

			if (copySyncToRecovered)
			{
				try
				{
					_syncFileOperations.DiscardSyncFile(fileName);
					SyncFileMovedToRecovered = true;
				}
				catch (Exception exception)
				{
					// A failed discard is only logged, and removal is still attempted.
					_logger.WarningException(string.Format("Failed to copy sync company file to Recovered. Filepath: {0}", localFilePath), exception);
				}
			}

			try
			{
				// The file is checked again after the discard step. A file that is no longer
				// present is not removed again but still counts as removed.
				if (_syncFileOperations.SyncFileExists(fileName))
				{
					_syncFileOperations.RemoveSyncFile(fileName);
				}

				SyncFileRemoved = true;
			}
			catch (Exception exception)
			{
				_logger.WarningException(string.Format("Failed to remove sync company file. Filepath: {0}", localFilePath), exception);
			}

			// This message is logged even when removal failed above.
			_logger.Information("Successfully cleaned local file: {0}, for a given online file: {1}", localFilePath, onlineCompanyFileId);
		}
	}

	public static class SyncLinkCreationServiceHelper
	{
		/// <summary>
		/// Looks up the local path for the id and removes that link entry, without touching the
		/// sync file.
		/// </summary>
		public static void RemoveSyncLinkEntry(this ISyncLinkCreationService syncLinkService, Guid companyFileId)
		{
			var localFilePath = syncLinkService.GetLocalFilePathForOnlineFile(companyFileId);
			syncLinkService.RemoveSyncLinkEntry(companyFileId, localFilePath);			
		}
	}
} 
