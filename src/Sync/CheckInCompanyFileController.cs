/*
 * Runs the dialog that checks a company file in to its online copy by starting an export sync and
 * turning each reported sync status into a step out of ten. After initialization, the online file
 * id is read from the first entity parameter and the sync service is obtained. StartSync then
 * works out the sync details, subscribes to progress and begins the sync with the scheduler
 * captured at construction. Cancel-button changes are raised only when enablement actually flips.
 * The dialog is asked to close on completion, fault, cancellation or no content.
 */
using System;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using Huxley.Sync.Client.Providers;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public class CheckInCompanyFileController : BaseControllerBusinessObject<CheckInCompanyFile, UICheckInCompanyFile>
    {
        /// <summary>
        /// Progress values from the status handler run 1, 2, 4, 6, 8 and finally this total.
        /// </summary>
        private const int TotalProgressSteps = 10;

        private Guid _onlineCompanyFileId;

        private bool _cancelEnabled;
        private readonly TaskScheduler _uiTaskScheduler;
        private IFileSyncService _syncService;

        /// <summary>
        /// TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException when
        /// the creating thread has no synchronization context, so this constructor must run on such
        /// a thread, such as the UI thread.
        /// </summary>
        public CheckInCompanyFileController() : this(TaskScheduler.FromCurrentSynchronizationContext())
        {
        }

        /// <summary>
        /// Lets a caller supply the scheduler handed to BeginSync in place of the one taken from
        /// the synchronization context.
        /// </summary>
        internal CheckInCompanyFileController(TaskScheduler taskScheduler)
        {
            _uiTaskScheduler = taskScheduler;
        }

        public event EventHandler<CloseDialogEventArgs> CloseDialogRequested;

        public event EventHandler<ProgressCancelEventArgs> CancelButtonEnableChanged;

        public new ICheckInCompanyFileContext Context
        {
            get { return (ICheckInCompanyFileContext)base.Context; }
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            DataRecord.TotalProgress = TotalProgressSteps;

            // The unboxing cast throws if the first parameter is not a Guid.
            _onlineCompanyFileId = (Guid)EntInfo.Parameters[0];
            _syncService = Context.GetFileSyncService();
        }

        public void StartSync()
        {
            DataRecord.CurrentProgress = 0;
            DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_IdentifyingChanges;

            var syncLinkService = Context.GetSyncLinkCreationService();
            var details = _syncService.DetermineSyncDetailsFromCompanyFile(_onlineCompanyFileId, syncLinkService);

            // The handler is attached before BeginSync so that status events raised once the sync
            // starts are not missed. Each call to StartSync adds another subscription.
            _syncService.CloudSyncProviderProgress += OnCloudSyncProviderProgress;
            _syncService.BeginSync(details, SyncDirection.Export, _uiTaskScheduler);
        }

        public void Cancel()
        {
            _syncService.TryCancel();
        }

        /// <summary>
        /// Cancel stays enabled through Determining, Uploading and Preparing, and is disabled from
        /// Applying onward. Terminal statuses close the dialog without changing the button.
        /// </summary>
        private void OnCloudSyncProviderProgress(object sender, CloudSyncProviderProgressEventArgs e)
        {
            switch (e.JobStatus)
            {
                case SyncStatus.Determining:
                    DataRecord.CurrentProgress = 1;
                    DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_IdentifyingChanges;
                    CancelButtonEnableChange(true);
                    break;
                case SyncStatus.Uploading:
                    DataRecord.CurrentProgress = 2;
                    DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_UploadingChanges;
                    CancelButtonEnableChange(true);
                    break;
                case SyncStatus.Preparing:
                    DataRecord.CurrentProgress = 4;
                    DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_PreparingChanges;
                    CancelButtonEnableChange(true);
                    break;
                case SyncStatus.Applying:
                    DataRecord.CurrentProgress = 6;
                    DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_ApplyingChanges;
                    CancelButtonEnableChange(false);
                    break;
                case SyncStatus.CleaningUp:
                    DataRecord.CurrentProgress = 8;
                    DataRecord.ProgressDescription = Languages.CheckInCompanyFile_ProgressState_CheckingIn;
                    CancelButtonEnableChange(false);
                    break;
                case SyncStatus.Completed:
                    DataRecord.CurrentProgress = TotalProgressSteps;
                    DataRecord.ProgressDescription = string.Empty;
                    RequestCloseDialog(true);
                    break;
                case SyncStatus.Faulted:
                    // Faulted and NoContent both pass on whatever exception the event carries.
                    RequestCloseDialog(false, e.Exception);
                    break;
                case SyncStatus.Cancelled:
                    // User cancellation is reported as a failure with a dedicated exception type,
                    // so the dialog's handler can tell it apart from a fault.
                    RequestCloseDialog(false, new UserCancelledSyncException());
                    break;
                case SyncStatus.NoContent:
                    RequestCloseDialog(false, e.Exception);
                    break;
                default:
                    break;
            }
        }

        private void RequestCloseDialog(bool syncSuccessful, Exception exception = null)
        {
            var handler = CloseDialogRequested;
            if (handler != null)
                handler(this, new CloseDialogEventArgs(syncSuccessful, exception));
        }

        /// <summary>
        /// _cancelEnabled starts false, so the first Determining status raises the event with true,
        /// while later Uploading and Preparing statuses raise nothing.
        /// </summary>
        private void CancelButtonEnableChange(bool enableButton)
        {
            if (_cancelEnabled == enableButton)
            {
                return;
            }

            _cancelEnabled = enableButton;

            var handler = CancelButtonEnableChanged;
            if (handler != null)
                handler(this, new ProgressCancelEventArgs(enableButton));
        }

        /// <summary>
        /// Carries the sync outcome to the dialog: success flag plus an optional exception, which
        /// is null on success.
        /// </summary>
        public class CloseDialogEventArgs : EventArgs
        {
            public bool SyncSuccessful { get; private set; }
            public Exception Exception { get; private set; }

            public CloseDialogEventArgs(bool syncSuccessful, Exception exception)
            {
                SyncSuccessful = syncSuccessful;
                Exception = exception;
            }
        }

        public class ProgressCancelEventArgs : EventArgs
        {
            public bool CancelButtonEnabled { get; private set; }

            public ProgressCancelEventArgs(bool enableButton)
            {
                CancelButtonEnabled = enableButton;
            }
        }
    }

    /// <summary>
    /// Stands for a sync the user cancelled. The protected constructor supports standard
    /// serialization of the [Serializable] type.
    /// </summary>
    [Serializable]
    public class UserCancelledSyncException : Exception
    {
        public UserCancelledSyncException()
        {
        }

        public UserCancelledSyncException(string message) : base(message)
        {
        }

        public UserCancelledSyncException(string message, Exception inner) : base(message, inner)
        {
        }

        protected UserCancelledSyncException(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
