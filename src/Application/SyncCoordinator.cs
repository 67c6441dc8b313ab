/*
 * Runs upload-and-download syncs of an online company file's local copy, either on a timer or when
 * BeginSync is called directly. StartAutoSync checks the link file, the interval, the sync details
 * and the file version, and only when all pass does it start a timer whose ticks call BeginSync.
 * The _inProcess flag, guarded by _locker, lets only one sync run at a time. Progress events from
 * the sync service are forwarded to subscribers. On success or cancellation the flag is cleared
 * and the timer is restarted for automatic runs, and a successful run also records its start time
 * as the last sync. CancelSync tears down the timer and the subscription.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
	using System;
	using System.Diagnostics;
	using System.Threading.Tasks;
	using System.Timers;

	using global::Huxley.Sync.Client;
	using global::Huxley.Sync.Client.Providers;

	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.Collaboration.Interfaces;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Controllers.Application.Startup;
	using VALNEVIK.Huxley.Utilities;
	using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

	public class SyncCoordinator : ISyncCoordinator
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Created on the first successful StartAutoSync and set to null by CancelSync. Once it is
		/// null, StartTimer can no longer restart ticks.
		/// </summary>
		private Timer _timer;

		private readonly IFileSyncService _syncService;
		private readonly ISyncLinkCreationService _syncLinkCreationService;
		private readonly IUICompanyFile _companyFile;
		/// <summary>
		/// True from BeginSync until a SyncSuccessful or SyncCancelled progress event arrives. It
		/// is read and written only under _locker.
		/// </summary>
		private bool _inProcess;
		/// <summary>
		/// Captured before the sync starts, so the recorded last-synced time is the start of the
		/// run, not its end.
		/// </summary>
		private DateTime _syncStartDateTime;
		private bool _isDifferentVersion;
		private bool _onlineFileWasRestored;
		private readonly TaskScheduler _uiTaskScheduler;
		private readonly ISyncFileOperations _syncFileOperations;

		#region ISyncCoordinator implementation
		public Guid OnlineCompanyFileIdStoredInLinkFile { get; private set; }

		public bool IsAutoSync { get; private set; }

		public SyncDetails SyncDetails { get; private set; }

		public bool IsAutoSyncAvailable { get; private set; }

		/// <summary>
		/// True only after auto sync was found enabled and one of the later checks failed: the link
		/// file id did not match, sync details were missing, or the version differs. On a first
		/// call a non-positive interval also leaves SyncDetails null, so that case counts as well.
		/// </summary>
		public bool IsNotSyncableLocalFile => IsAutoSyncAvailable && (_onlineFileWasRestored || SyncDetails == null || _isDifferentVersion);

		public event EventHandler<CloudSyncProviderProgressEventArgs> CloudSyncProviderProgress;
		#endregion

		public SyncCoordinator(IFileSyncService syncService, ISyncLinkCreationService syncLinkCreationService, IUICompanyFile companyFile, ISyncFileOperations syncFileOperations, TaskScheduler uiTaskScheduler)
		{
			this._syncLinkCreationService = syncLinkCreationService;
			this._companyFile = companyFile;
			this._syncService = syncService;
			this._uiTaskScheduler = uiTaskScheduler;
			// CancelSync removes this subscription. After that, progress events are no longer
			// forwarded and no longer clear _inProcess.
			this._syncService.CloudSyncProviderProgress += this.OnCloudSyncProviderProgress;
			this._syncFileOperations = syncFileOperations;
		}

		/// <summary>
		/// Guards _inProcess, _timer and IsAutoSync, which are shared by timer threads and direct
		/// callers.
		/// </summary>
		private readonly object _locker = new object();

		public void StartAutoSync()
		{
			// sync is enabled only if file is checked out from cloud and local sync file exists and valid
			// with a matching link file entry and a non zero timer value
			if (!this._companyFile.IsOnlineFile)
			{
				return;
			}


			var dataFileGuid = this._companyFile.GetDataFileGuid();
			this.OnlineCompanyFileIdStoredInLinkFile = this._syncLinkCreationService.GetCompanyFileGuidForDataFileGuid(dataFileGuid);

			var autoSyncIsEnabled = this._syncLinkCreationService.IsAutoSyncEnabled(this.OnlineCompanyFileIdStoredInLinkFile);
			if (!autoSyncIsEnabled)
			{
				_logger.Information("AutoSync is not enabled for CompanyFile {0}", this.OnlineCompanyFileIdStoredInLinkFile);
				return;
			}

			// This is set before the remaining checks so that any later early return makes
			// IsNotSyncableLocalFile true.
			this.IsAutoSyncAvailable = true;
			var onlineCompanyFileId = this._companyFile.Id;
			if (this.OnlineCompanyFileIdStoredInLinkFile != onlineCompanyFileId)
			{
				_logger.Warning("companyFileId in link file {0} does not match online file CompanyFile {1}", this.OnlineCompanyFileIdStoredInLinkFile, onlineCompanyFileId);
				_onlineFileWasRestored = true;
				return;
			}


			// The interval is in seconds. For example, 300 becomes a 300000 ms timer interval, one
			// tick every five minutes.
			var currentTimerInterval = this._syncLinkCreationService.GetIntervalForOnlineFile(onlineCompanyFileId);
			if (currentTimerInterval <= 0)
			{
				return;
			}

			// company file was not created with sync enabled
			this.SyncDetails = this._syncService.DetermineSyncDetailsFromCompanyFile(this._companyFile.BusinessObject);
			if (this.SyncDetails == null)
			{
				_logger.Warning("SyncDetails are missing in link file for company file {0}", onlineCompanyFileId);
				return;
			}

			this._isDifferentVersion = CSMDIParentController.IsLocalFileVersionDifferentToOnline(
				this._syncFileOperations,
				this._syncLinkCreationService,
				this._companyFile.Application.CreateCollabService<ICloudFileClientService>(),
				onlineCompanyFileId);

			if (this._isDifferentVersion)
			{
				return;
			}

			// On a repeated call the existing timer is restarted. This keeps the Elapsed handler
			// attached only once.
			if (this._timer == null)
			{
				this._timer = new Timer
							  {
								  Interval = currentTimerInterval * 1000
							  };

				this._timer.Elapsed += this.OnTimerElapsed;
			}

			this._timer.Start();
			_logger.Information("Starting auto sync with interval {0}.", currentTimerInterval);
		}

		public void CancelSync()
		{
			_logger.Debug("Cancelling sync");

			lock (this._locker)
			{
				if (this._timer != null)
				{
					this._timer.Elapsed -= this.OnTimerElapsed;
					this._timer.Stop();
					this._timer.Dispose();
				}

				this._timer = null;
			}

			this._syncService.CloudSyncProviderProgress -= this.OnCloudSyncProviderProgress;
			if (this._syncService.InProcess)
			{
				this._syncService.CancelSync();
			}
		}

		/// <summary>
		/// The System.Timers.Timer here has no SynchronizingObject, so ticks arrive on thread pool
		/// threads and can overlap with a running sync or with each other.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			lock (this._locker)
			{
				if (this._inProcess)
				{
					return;
				}

				// since we locked the thread, if the timer has already elapsed another tick job is executing we should not continue with this tick of the timer.
				// also we may stop from elapsing if another thread starts the timer while this thread's thick is executing on the UI thread. its
				// not redundunt.
				this._timer?.Stop();
				// IsAutoSync marks the run as timer-driven, so StartTimer resumes ticks once the
				// run finishes.
				this.IsAutoSync = true;
			}
			// If starting the sync throws, a synthetic SyncCancelled event is raised. It goes
			// through the normal completion path, which clears _inProcess and restarts the timer
			// instead of leaving the coordinator stuck.
			try
			{
				this.BeginSync(this.SyncDetails);
			}
			catch (Exception exception)
			{
				_logger.ErrorException("Failed to sync.", exception);
				if (this._syncService.InProcess)
				{
					this._syncService.CancelSync();
				}

				this.OnCloudSyncProviderProgress(this, new CloudSyncProviderProgressEventArgs(SyncStatus.SyncCancelled));
			}
		}

		/// <summary>
		/// A call made while another sync runs is dropped. If the call came from a tick, the timer
		/// is restarted so the next tick retries.
		/// </summary>
		public void BeginSync(SyncDetails syncDetails)
		{
			lock (this._locker)
			{
				if (this._inProcess)
				{
					if (this.IsAutoSync)
					{
						this.StartTimer();
					}

					return;
				}

				this._inProcess = true;
			}
			_logger.Debug("Sync is progressing");

			this._syncStartDateTime = DateUtility.NowForClient();
			this.SyncDetails = syncDetails;
			// The UI task scheduler is passed on to the sync service. Completion is reported back
			// through CloudSyncProviderProgress.
			this._syncService.BeginSync(syncDetails, SyncDirection.UploadAndDownload, this._uiTaskScheduler);
		}

		private void OnCloudSyncProviderProgress(object sender, CloudSyncProviderProgressEventArgs e)
		{
			// UpdateLastSynced uses SyncDetails.CompanyFileId, so it relies on SyncDetails being
			// set by StartAutoSync or BeginSync.
			if (e.JobStatus == SyncStatus.SyncSuccessful)
			{
				// after each successful sync record the sync time.
				this._syncLinkCreationService.UpdateLastSynced(this.SyncDetails.CompanyFileId, this._syncStartDateTime);
			}

			this.CloudSyncProviderProgress?.Invoke(sender, e);

			// Other statuses are only forwarded. Only these two end the run.
			if (e.JobStatus == SyncStatus.SyncSuccessful || e.JobStatus == SyncStatus.SyncCancelled)
			{
				_logger.Information("Sync is completed");
				lock (this._locker)
				{
					this._inProcess = false;
					this.StartTimer();
					// IsAutoSync is reset after StartTimer on purpose, because StartTimer restarts
					// the timer only while it is still true.
					this.IsAutoSync = false;
				}
			}
		}

		/// <summary>
		/// This does nothing after CancelSync (timer null), for manual runs, or when the timer is
		/// already running.
		/// </summary>
		private void StartTimer()
		{
			if (this.IsAutoSync && this._timer != null && !this._timer.Enabled)
			{
				this._timer.Start();
			}
		}
	}
}
