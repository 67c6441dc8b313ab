/*
 * Drives the progress screen for pulling a cloud company file down to a local sync copy.
 * StartSyncing runs a chain that checks out the file and updates the link file on the thread pool,
 * then on the UI scheduler fetches sync details and begins a sync-down whose progress events
 * advance a progress indicator bound to the model. A ValnevikSyncException reported by the sync
 * triggers a reprovision: the checkout is undone, the local file is reprovisioned and StartSyncing
 * runs again. Any other error, and the final success, detach the progress handler and raise
 * DownloadFailed or DownloadCompleted.
 */
using System;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using System.ServiceModel;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class SyncDownOnlineCompanyFileProgressBarController : BaseController
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private IFileSyncService _syncService;
        private ProgressIndicator _progressIndicator;
        private readonly TaskScheduler _uiTaskScheduler;
        private IProvisionCoordinator _provisionCoordinator;

        /// <summary>
        /// Narrows the base context to the sync-down context; the cast throws if a different
        /// context type was assigned.
        /// </summary>
        public new ISyncDownOnlineCompanyFileProgressBarContext Context
        {
            get { return (ISyncDownOnlineCompanyFileProgressBarContext) base.Context; }
        }

        /// <summary>
        /// Captures the creating thread's synchronization context, so this must be constructed on
        /// the UI thread; FromCurrentSynchronizationContext throws when there is no current
        /// context.
        /// </summary>
        public SyncDownOnlineCompanyFileProgressBarController()
            : this(TaskScheduler.FromCurrentSynchronizationContext())
        {
        }

        /// <summary>
        /// A supplied coordinator is used in place of the one ProvisionCoordinator would otherwise
        /// build for the active company file.
        /// </summary>
        internal SyncDownOnlineCompanyFileProgressBarController(TaskScheduler uiTaskScheduler, IProvisionCoordinator provisionCoordinator = null)
        {
            _uiTaskScheduler = uiTaskScheduler;
            _provisionCoordinator = provisionCoordinator;
            Model = new UIDownloadOnlineCompanyFile();
        }

        public event Action<CheckoutFault> DownloadFailed;
        public event Action DownloadCompleted;

        public UIDownloadOnlineCompanyFile Model { get; private set; }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // StartSyncing and the progress handlers use this service, so they rely on
            // initialization having run first.
            _syncService = Context.GetFileSyncService();
        }

        /// <summary>
        /// Returns the fault-reporting continuation. The inner steps are attached to the outer
        /// task, so that task completes only after all of them and faults if any of them faults.
        /// </summary>
        public Task StartSyncing()
        {
            return Task.Factory.StartNew(() =>
            {
                // If checkout throws, the NotOnFaulted continuations below are skipped and the
                // fault flows to the outer task.
                Task.Factory.StartNew(() =>
                {
                    Context.CheckOutCompanyFile();
                }, System.Threading.CancellationToken.None, TaskCreationOptions.AttachedToParent, TaskScheduler.Default)
                    .ContinueWith(t =>
                    {
                        Context.UpdateLinkFile();
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled,
                                    TaskScheduler.Default)
                    .ContinueWith(t =>
                    {
                        // This step runs on the UI scheduler, so model updates and event
                        // subscription happen on the UI thread.
                        var syncDetails = GetSyncDetails();
                        // Without sync details, no sync is started: the link entry is removed and
                        // the failure is reported as Unknown.
                        if (syncDetails == null)
                        {
                            // Clean up
                            Context.RemoveSyncLinkEntry();
                            RaiseDownloadFailedEvent(CheckoutFault.Unknown);
                            return;
                        }

                        Model.IsDownloading = true;

                        // The error, success and retry paths each unsubscribe, so the retry path's
                        // call to StartSyncing adds a single subscription again.
                        _syncService.CloudSyncProviderProgress += HandleCloudSyncProviderProgress;
                        // A new indicator on each start means a retry does not continue counting
                        // from the previous attempt's increments.
                        _progressIndicator = new ProgressIndicator(4);
                        _progressIndicator.ValueChanged += HandleProgressIndicatorValueChanged;
                        _syncService.BeginSync(syncDetails, SyncDirection.SyncDown, _uiTaskScheduler);
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled, _uiTaskScheduler);
            }, System.Threading.CancellationToken.None)
            .ContinueWith(t =>
            {
                // Only faults are handled here; the first inner exception of the flattened
                // aggregate is reported as an Error status. Success is signalled by the sync
                // progress events instead.
                if (t.IsFaulted)
                {
                    HandleCloudSyncProviderProgress(global::Huxley.Sync.Client.Providers.SyncStatus.Error, t.Exception?.Flatten().InnerException);
                }
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.NotOnCanceled, _uiTaskScheduler);
        }

        private SyncDetails GetSyncDetails()
        {
            var syncDetails = Context.GetSyncDetails();
            if (syncDetails == null)
            {
                _logger.Error(Languages.CSMDIParent_SyncLocalFileNotFound);
                return null;
            }

            return syncDetails; 
        }

        /// <summary>
        /// Set when a reprovision starts and cleared only if it throws, so after one successful
        /// reprovision any later Valnevik sync error takes the normal failure path.
        /// </summary>
        private bool _retrying = false;

        private void HandleCloudSyncProviderProgress(object sender, CloudSyncProviderProgressEventArgs e)
        {
            // The handler is detached before retrying so further progress from the failed sync is
            // ignored; the retry is not awaited and runs on after this returns.
            if (!_retrying && e.Exception is global::Huxley.Sync.ValnevikSyncException)
            {
                _syncService.CloudSyncProviderProgress -= HandleCloudSyncProviderProgress;
                ReprovisionAndRetrySync();
            }
            else
            {
                HandleCloudSyncProviderProgress(e.JobStatus, e.Exception, e.LocalFileMissing);
            }
        }

        
        /// <summary>
        /// The checkout undo runs synchronously on the calling thread; reprovisioning then runs on
        /// the thread pool before StartSyncing restarts the whole chain. An exception from either
        /// step is reported as an Error status and no sync is restarted.
        /// </summary>
        private async Task ReprovisionAndRetrySync()
        {
            Action action = null;

            _retrying = true;
            Model.StatusMessage = "Reprovisioning...";

            try {
                // set underlying breadcrumb status to undo so we can re-provision
                var cloudFileClient = Context.Presenter.ActiveCompanyFile.Application.CreateCollabService<ICloudFileClientService>();
                cloudFileClient.UndoCheckOutCompanyFile(Context.Presenter.ActiveCompanyFile.Id);

                action = new Action(() =>
                {
                    // With no active company file, reprovisioning is skipped silently and
                    // StartSyncing still runs afterwards.
                    var provisionCoordinator = ProvisionCoordinator();
                    if (provisionCoordinator == null)
                        return;

                    var cf = Context.Presenter.ActiveCompanyFile;
                    // The sync details supply both the local file path and the company file id
                    // that reprovisioning needs.
                    var localSourceFilePath = cf.GetFileSyncService().DetermineSyncDetailsFromCompanyFile(cf.BusinessObject);
                    provisionCoordinator.ReprovisionFromSync(localSourceFilePath.LocalFilePath, localSourceFilePath.CompanyFileId);
                });
                await Task.Run(action);                
            }
            catch (Exception ex)
            {
                // on a failed retry report the failure through the normal error path
                _retrying = false;
                HandleCloudSyncProviderProgress(global::Huxley.Sync.Client.Providers.SyncStatus.Error, ex);
                return;
            }

            // Not awaited; any failure in the restarted chain is reported by StartSyncing's own
            // fault continuation.
            StartSyncing();

        }

        /// <summary>
        /// Returns null when there is no active company file, even if a coordinator was injected;
        /// otherwise it prefers the injected coordinator and builds one from a cloud sync service
        /// only when none was injected.
        /// </summary>
        private IProvisionCoordinator ProvisionCoordinator()
        {
            var cf = Context.Presenter.ActiveCompanyFile;
            if (cf == null)
                return null;

            var provisionCoordinator = _provisionCoordinator;

            if (provisionCoordinator == null)
            {
                var cloudFileClient = cf.Application.CreateCollabService<ICloudSyncService>();
                provisionCoordinator = new ProvisionCoordinator(cloudFileClient);
            }

            return provisionCoordinator;
        }

        /// <summary>
        /// The status message is set before the switch, so every status, Error included, updates
        /// the model text.
        /// </summary>
        private void HandleCloudSyncProviderProgress(global::Huxley.Sync.Client.Providers.SyncStatus syncStatus, Exception exception, bool localFileMissing = false)
        {
            var syncHelper = new SyncHelper();
            Model.StatusMessage = syncHelper.SyncDownStatusMapper[syncStatus];

            switch (syncStatus)
            {
                case global::Huxley.Sync.Client.Providers.SyncStatus.Error:
                    _syncService.CloudSyncProviderProgress -= HandleCloudSyncProviderProgress;
                    Model.IsDownloading = false;

                    // A missing local file takes priority: it is reported as a corrupted local
                    // file even when an exception is also present.
                    var checkoutFault = (localFileMissing ? CheckoutFault.FailedLocalFileIsCorrupted : GetCheckOutFault(exception));
                    RaiseDownloadFailedEvent(checkoutFault);
                    break;

                case global::Huxley.Sync.Client.Providers.SyncStatus.Success:
                    _syncService.CloudSyncProviderProgress -= HandleCloudSyncProviderProgress;
                    // Success counts as one more step before completion is raised.
                    _progressIndicator.IncrementProgress();
                    Model.IsDownloading = false;
                    Context.UpdateLastSynced();
                    RaiseDownloadCompleted();
                    break;

                default:
                    // Every other status is one step; the model percentage follows through
                    // HandleProgressIndicatorValueChanged.
                    _progressIndicator.IncrementProgress();
                    break;
            }
        }

        private void HandleProgressIndicatorValueChanged(object sender, EventArgs e)
        {
            Model.PercentageDone = _progressIndicator.ValueAsPercent;
        }

        private void RaiseDownloadCompleted()
        {
            if (DownloadCompleted != null)
                DownloadCompleted();
        }

        private void RaiseDownloadFailedEvent(CheckoutFault checkoutFault)
        {
            if (DownloadFailed != null)
                DownloadFailed(checkoutFault);
        }

        /// <summary>
        /// Logs the exception and tests the fault detail types in order, returning the first match.
        /// A ValnevikSyncFault maps to SyncPollingTimeout only when its detail is a
        /// polling-threshold fault; any other detail, or an exception matching none of the types,
        /// gives Unknown.
        /// </summary>
        private CheckoutFault GetCheckOutFault(Exception exception)
        {
            var fault = CheckoutFault.Unknown;
            if (exception != null)
            {
                _logger.ErrorException("Failed to sync", exception);

                if (exception is FaultException<CompanyFileAlreadyCheckedOutFault>)
                {
                    fault = CheckoutFault.CompanyFileAlreadyCheckedOut;
                }
                else if (exception is FaultException<UpgradeOrRestoreInProgressFault>)
                {
                    fault = CheckoutFault.UpgradeOrRestoreInProgress;
                }
                else if (exception is FaultException<DataCenterOfflineFault>)
                {
                    fault = CheckoutFault.DataCenterOffline;
                }
                else if (exception is FaultException<MaintenanceInProgressFault>)
                {
                    fault = CheckoutFault.CompanyFileIsInMaintenance;
                }
                else if (exception is FaultException<ValnevikSyncFault> valnevikSyncFault)
                {
                    if (valnevikSyncFault.Detail is SyncClientPollingThresholdExceededFault)
                        fault = CheckoutFault.SyncPollingTimeout;
                }
            }
            else
            {
                _logger.Error("Failed to sync.");
            }
            return fault;
        }
    }
}
