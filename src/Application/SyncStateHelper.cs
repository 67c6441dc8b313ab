/*
 * Answers whether the active company file can be synced and whether it is checked out locally,
 * using the UI context's presenter and a link service created on each call. An online file is
 * always syncable. A local file also needs local file access, a data file GUID in its licence, and
 * a path that the file operations treat as a sync file for which the link service reports sync
 * enabled.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
	using System;

	using global::Huxley.Sync.Client;

	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.Utilities.Context;

	public class SyncStateHelper : ISyncStateHelper
	{
		private readonly IUIContext _context;
		private readonly ISyncFileOperations _syncFileOperations;

		public SyncStateHelper(IUIContext context) : this (context, null)
		{			
		}

		public SyncStateHelper(IUIContext context, ISyncFileOperations syncFileOperations)
		{
			_context = context;
			// A null argument, which the one-argument constructor always passes, falls back to a
			// new SyncFileOperations.
			_syncFileOperations = syncFileOperations ?? new SyncFileOperations();
		}

		public bool IsSyncMenuAvailable()
		{
			// The sync menu appears only for syncable files that are not already checked out
			// locally.
			return this.IsSyncAvailable() && !this.IsCompanyFileCheckedoutLocally();
		}

		public bool IsSyncAvailable()
		{
			var activeCompanyFile = this._context.Presenter.ActiveCompanyFile;

			if (activeCompanyFile == null)
			{
				return false;
			}

			// Online files return true without the licence or path checks below.
			if (activeCompanyFile.IsOnlineFile)
			{
				return true;
			}

			if (!activeCompanyFile.IsLocalFileAccess)
			{
				return false;
			}

			var licence = activeCompanyFile.Licence;
			if (!licence.DataFileGuid.HasValue)
			{
				return false;
			}

			var libraryPath = activeCompanyFile.LibraryPath;
			return this.IsSyncFile(libraryPath);
		}

		public bool IsSyncFile(string localFilePath)
		{
			if (this.IsInSyncFolder(localFilePath))
			{
				var checkOutService = this._context.CreateService<ISyncLinkCreationService>(true);
				return checkOutService.IsSyncEnabled(localFilePath);
			}

			return false;
		}

		public bool IsSyncFileUri(string companyFileUri)
		{
			// Cloud and network-mode URIs are rejected before any path check.
			if (CompanyFileConstants.IsCloudFile(companyFileUri) || CompanyFileConstants.IsNetworkModeFile(companyFileUri))
			{
				return false;
			}

			return this.IsSyncFile(companyFileUri);
		}

		public bool IsInSyncFolder(string companyFileName)
		{

			return this._syncFileOperations.IsAssumedToBeSyncFile(companyFileName);
		}

		public bool IsCompanyFileCheckedOutLocally(Guid companyFileId)
		{
			var syncLinkService = this._context.CreateService<ISyncLinkCreationService>(true);
			return syncLinkService.GetOnlineCompanyFileCheckOutStatus(companyFileId);
		}

		/// <summary>
		/// Online files use the checkout status held for their id. Local files must be in the sync
		/// folder and checked out by path. Any other file returns false.
		/// </summary>
		public bool IsCompanyFileCheckedoutLocally()
		{
			var activeCompanyFile = this._context.Presenter.ActiveCompanyFile;
			if (activeCompanyFile == null || !(activeCompanyFile.IsOnlineFile || activeCompanyFile.IsLocalFileAccess))
			{
				return false;
			}

			var syncLinkService = this._context.CreateService<ISyncLinkCreationService>(true);
			if (!activeCompanyFile.IsOnlineFile)
			{
				var isInSyncFolder = this.IsInSyncFolder(activeCompanyFile.LibraryPath);
				return isInSyncFolder && syncLinkService.IsCompanyFileCheckedOut(activeCompanyFile.LibraryPath);
			}

			return syncLinkService.GetOnlineCompanyFileCheckOutStatus(activeCompanyFile.Id);
		}
	}
}
