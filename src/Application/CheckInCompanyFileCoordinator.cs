/*
 * Checks a company file in from its local copy to the online file, starting either from an open
 * local file or from an online file id. CheckInAsync creates one CheckinResults object and one
 * cancellation source that every step shares. It chains these steps as attached child tasks:
 * preconditions, revision validation, the sync-up dialog, local bookkeeping and closing the file.
 * Each step is skipped once an earlier one faults or is canceled. A final continuation on the UI
 * scheduler turns the outcome into a success or error dialog. Steps that show dialogs run on the
 * UI scheduler, and the rest run on the default scheduler.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Huxley.Sync;
using Huxley.Sync.Client;
using Huxley.Sync.Provision;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Sync;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    /// <summary>
    /// No field is written after construction; the state for each check-in lives in the
    /// CheckinResults and cancellation source that each call creates.
    /// </summary>
    public class CheckInCompanyFileCoordinator : ICheckInCompanyFileCoordinator
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly ISyncFileOperations _syncFileOperations;
        private readonly IUIViewPresenter _uiViewPresenter;
        private readonly ISyncLinkCreationService _syncLinkService;
        /// <summary>
        /// Scheduler for the steps that show dialogs; the steps between them use
        /// TaskScheduler.Default.
        /// </summary>
        private readonly TaskScheduler _uiTaskScheduler;
        private readonly ICloudFileClientService _cloudFileClientService;
        private readonly ICheckoutRevisionValidator _checkoutRevisionValidator;
        /// <summary>
        /// Builds a provision service for a local file path; UpdateLocalSettings calls it with the
        /// path resolved during the precondition checks.
        /// </summary>
        private readonly Func<string, ISyncClientProvisionService> _syncClientProvisionServiceFactory;
        private IValnevikPortalSettingsHelper _portalSettingsHelper;

        public CheckInCompanyFileCoordinator(
            IMessageBoxAlert messageBoxAlert,
            ISyncLinkCreationService syncLinkService,
            ISyncFileOperations syncFileOperations,
            ICloudFileClientService cloudFileClientService,
            IUIViewPresenter uiViewPresenter,
            ICheckoutRevisionValidator checkoutRevisionValidator,
            Func<string, ISyncClientProvisionService> syncClientProvisionServiceFactory,
            IValnevikPortalSettingsHelper portalSettingsHelper,
            TaskScheduler uiTaskScheduler)
        {
            _messageBoxAlert = messageBoxAlert;
            _syncLinkService = syncLinkService;
            _syncFileOperations = syncFileOperations;
            _cloudFileClientService = cloudFileClientService;
            _uiViewPresenter = uiViewPresenter;
            _checkoutRevisionValidator = checkoutRevisionValidator;
            _syncClientProvisionServiceFactory = syncClientProvisionServiceFactory;
            _uiTaskScheduler = uiTaskScheduler;
            _portalSettingsHelper = portalSettingsHelper;
        }


        /// <summary>
        /// Closed-file mode: only the online id is known, so the precondition checks look up the
        /// local path from the sync links.
        /// </summary>
        public Task<CheckinResults> CheckInAsync(Guid onlineCompanyFileId)
        {
            return CheckInAsync(null, onlineCompanyFileId);
        }

        /// <summary>
        /// Open-file mode: the online id starts as Guid.Empty and is filled in from the local
        /// file's sync link before the subscription is queried.
        /// </summary>
        public Task<CheckinResults> CheckInAsync(IUICompanyFile localCompanyFile)
        {
            return CheckInAsync(localCompanyFile, Guid.Empty);
        }

        private Task<CheckinResults> CheckInAsync(IUICompanyFile localCompanyFile, Guid onlineCompanyFileId)
        {
            // Every step and the final continuation share this one source. Cancelling it from any
            // step also cancels the final continuation, so no success or failure dialog appears
            // and the returned task ends Canceled.
            var cancellationTokenSource = new CancellationTokenSource();
            // The mode depends only on whether a local file was passed. For example,
            // CheckInAsync(Guid) gives CompanyFileClosed with the id set, and CheckInAsync(file)
            // gives CompanyFileOpen with Guid.Empty.
            var checkInResults = new CheckinResults
                                {
                                    OnlineCompanyFileId = onlineCompanyFileId,
                                    CheckinMode = localCompanyFile == null ? CheckinMode.CompanyFileClosed : CheckinMode.CompanyFileOpen
                                };

            // The outer task finishes only after every attached child below finishes. Child
            // exceptions surface on it as nested AggregateExceptions, which ShowSuccessFailDialog
            // flattens.
            return Task.Factory.StartNew(() =>
            {
                // The precondition checks show message boxes, so they run on the UI scheduler.
                // NotOnFaulted and NotOnCanceled on each continuation below make a failing or
                // cancelled step skip all later steps.
                Task.Factory.StartNew(() => CheckPreconditions(localCompanyFile, checkInResults, cancellationTokenSource),
                    cancellationTokenSource.Token,TaskCreationOptions.AttachedToParent,_uiTaskScheduler)
                    .ContinueWith(prevTask => _checkoutRevisionValidator.ValidateCheckOutRevision(checkInResults, localCompanyFile),
                        cancellationTokenSource.Token,
                        TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled, TaskScheduler.Default)
                    .ContinueWith(prevTask =>
                    {   
                        // Runs on the UI scheduler because it opens the check-in dialog that
                        // performs the sync up.
                        DoSyncUp(checkInResults);
                    },
                        cancellationTokenSource.Token,
                        TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled,
                        _uiTaskScheduler)
                    .ContinueWith(prevTask =>
                    {
                        // Runs only after a successful sync up, so the local library is marked
                        // checked in only when the upload went through.
                        UpdateLocalSettings(checkInResults);
                    },
                        cancellationTokenSource.Token,
                        TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled,
                        TaskScheduler.Default)
                    .ContinueWith(prevTask => CloseLocalCompanyFile(localCompanyFile),
                        cancellationTokenSource.Token,
                        TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled,
                        TaskScheduler.Default);
            }, cancellationTokenSource.Token)
            .ContinueWith(prevTask => ShowSuccessFailDialog(prevTask, checkInResults, cancellationTokenSource),
                cancellationTokenSource.Token, TaskContinuationOptions.NotOnCanceled, _uiTaskScheduler); // Will throw any exception to the caller
        }


        /// <summary>
        /// Resolves the local path and the online id in whichever direction the mode needs, then
        /// runs the shared checks. In open mode the id lookup must come first, because the
        /// subscription query uses that id.
        /// </summary>
        private void CheckPreconditions(IUICompanyFile localCompanyFile, CheckinResults results, CancellationTokenSource cancellationTokenSource)
        {
            results.LocalFilePath = results.CheckinMode == CheckinMode.CompanyFileOpen
                ? localCompanyFile.LibraryPath
                : _syncLinkService.GetLocalFilePathForOnlineFile(results.OnlineCompanyFileId);
            if (results.CheckinMode == CheckinMode.CompanyFileOpen)
            {
                results.OnlineCompanyFileId = _syncLinkService.GetCompanyFileGuidForLocalFile(results.LocalFilePath);
            }

            CheckPreconditions(results, cancellationTokenSource);
        }

        /// <summary>
        /// Checks run in this order: role, entitlement, then the open-mode confirmation. The first
        /// failure shows its message, cancels the shared source and throws, so later checks and
        /// steps never run.
        /// </summary>
        private void CheckPreconditions(CheckinResults results, CancellationTokenSource cancellationTokenSource)
        {
            var subscriptionInfo = _cloudFileClientService.GetSubscriptionInfoForCompanyFile(results.OnlineCompanyFileId);

            CheckUserRole(cancellationTokenSource, subscriptionInfo.UserRole);

            CheckEntitlementStatus(cancellationTokenSource, subscriptionInfo);

            if (results.CheckinMode == CheckinMode.CompanyFileOpen)
            {
                // Only in open mode is the user asked to confirm; choosing Cancel aborts the whole
                // check-in through the shared source.
                var result = _messageBoxAlert.Show(MessageBoxAlertType.WarningIcon, Languages.CSMDIParent_CheckInReady, Languages.CSMDIParent_CheckInReadyTitle, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_CheckIn, null, Languages.MessageBoxAlert_Cancel, null, null);
                if (result == DialogResult.Cancel)
                {
                    cancellationTokenSource.Cancel();
                    // Throwing with the task's own token marks the precondition task Canceled
                    // rather than Faulted, so the chain stops without an error dialog.
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// Lets the check-in continue for partly or fully entitled files. It also continues for
        /// files over their user or data-size limit while DaysFromGracePeriod is zero or more.
        /// Every other status falls through to the inactive-subscription dialog.
        /// </summary>
        private void CheckEntitlementStatus(CancellationTokenSource cancellationTokenSource,
            CompanyFileSubscriptionInfo subscriptionInfo)
        {
            switch (subscriptionInfo.EntitlementStatus)
            {
                case EntitlementStatus.PartlyEntitled:
                case EntitlementStatus.FullyEntitled:
                    return;
                case EntitlementStatus.FullyEntitledExceedsUsers:
                case EntitlementStatus.FullyEntitledExceedsDataFileSize:
                    // For example, DaysFromGracePeriod 0 returns and continues, while -1 breaks to
                    // the dialog.
                    if (subscriptionInfo.DaysFromGracePeriod < 0)
                    {
                        break;
                    }
                    return;
                default:
                    break;
            }

            // Either button ends the check-in; OK also opens the region's subscription page first.
            var result = _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_SubscriptionNotActive, Languages.CSMDIParent_SubscriptionNotActive_Title, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_Update, null, Languages.MessageBoxAlert_Close, null, null);
            if (result == DialogResult.OK)
            {
                // The format string comes from the region's portal settings, with the serial
                // number as argument {0} and the data file guid as {1}.
                _portalSettingsHelper.LaunchWebBrowser(_uiViewPresenter.ProductProfile.ComplianceRegion, (c) => String.Format(c.CheckinOnInactiveSubscriptionUrl, subscriptionInfo.SerialNumber, subscriptionInfo.DataFileGuid));
            }
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Only a cloud administrator passes. A non-subscription user gets an authorization
        /// message, and any other role gets a message that the user must be a cloud admin.
        /// </summary>
        private void CheckUserRole(CancellationTokenSource cancellationTokenSource,
            SubscriptionUserRole userRole)
        {
            switch (userRole)
            {
                case SubscriptionUserRole.NonSubscriptionUser:
                    OnCheckUserRoleFailed(cancellationTokenSource, Languages.CheckInCompanyFile_AuthorizationFailed, Languages.CheckInCompanyFile_AuthorizationFailed_Title);
                    break;
                case SubscriptionUserRole.CloudAdministrator:
                    break;
                default:
                    OnCheckUserRoleFailed(cancellationTokenSource, Languages.CSMDIParent_CheckinUserMustBeCloudAdmin, Languages.CSMDIParent_CheckinUserMustBeCloudAdmin_Title);
                    break;
            }
        }

        /// <summary>
        /// Shows the message with a single close button, then cancels the shared source and throws,
        /// so the precondition task ends Canceled.
        /// </summary>
        private void OnCheckUserRoleFailed(CancellationTokenSource cancellationTokenSource, string messageText, string messageTitle)
        {
            _messageBoxAlert.Show(MessageBoxAlertType.WarningIcon, messageText, messageTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, null);
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// A revision conflict set by the validator faults this step; ShowSuccessFailDialog then
        /// returns the results without showing any dialog.
        /// </summary>
        private void DoSyncUp(CheckinResults checkinResults)
        {
            if (checkinResults.RevisionConflicts)
            {
                throw new ArgumentException("Invalid Check out revision");
            }

            var entityInfo = new EntityInfo(null, null, checkinResults.OnlineCompanyFileId);
            // The check-in dialog does the actual upload and reports back through
            // CheckInCompanyFileFormResults; any result other than OK faults the chain.
            var result = _uiViewPresenter.ShowUIViewDialog(UIViewType.CheckInCompanyFile, entityInfo) as CheckInCompanyFileFormResults;
            if (result == null || result.Result != System.Windows.Forms.DialogResult.OK)
            {
                if (result != null)
                {
                    // Rethrows the dialog's own exception so that ShowSuccessFailDialog can pick a
                    // message by its type.
                    throw result.Exception;
                }
                // Reached when the dialog returned no results of the expected type.
                throw new Exception("Sync up failed");
            }
        }

        /// <summary>
        /// Marks the local library as checked in and read-only, records the check-in, and stores
        /// the client's current time as last synced. It then deletes the local sync snapshot.
        /// </summary>
        private void UpdateLocalSettings(CheckinResults checkinResults)
        {
            var library = _syncClientProvisionServiceFactory(checkinResults.LocalFilePath);
            library.MarkAsCheckedInOutReadOnly();

            _syncLinkService.CheckInOnlineFile(checkinResults.OnlineCompanyFileId);
            _syncLinkService.UpdateLastSynced(checkinResults.OnlineCompanyFileId, DateUtility.NowForClient());
            _syncFileOperations.RemoveSyncCompanyFileSnapshot(checkinResults.LocalFilePath);
        }

        private void CloseLocalCompanyFile(IUICompanyFile companyFile)
        {
            if (companyFile != null)
            {
                // Hides confirmation messages on open windows before the file is closed.
                _uiViewPresenter.HideConfirmationMessageOnOpenWindows();
                companyFile.Close(false);
            }
        }




        /// <summary>
        /// Runs on the UI scheduler whether or not the chain faulted. Known failures show a
        /// tailored dialog and cancel the shared source, which ends the returned task Canceled.
        /// Unrecognised failures show a failure dialog and rethrow, so the returned task faults.
        /// </summary>
        private CheckinResults ShowSuccessFailDialog(Task prevTask, CheckinResults checkinResults, CancellationTokenSource cancellationTokenSource)
        {
            if (prevTask.Exception != null)
            {
                Logger.ErrorException("Check in failed", prevTask.Exception);
                // Conflicts return quietly, with RevisionConflicts still true in the returned
                // results.
                if (checkinResults.RevisionConflicts)
                {
                    return checkinResults;
                }

                // Flatten unwraps the AggregateExceptions nested by the attached children, and
                // InnerException takes the first underlying cause.
                var ex = prevTask.Exception.Flatten().InnerException;

                var faultException = ex as FaultException<ValnevikSyncFault>;

                // Service faults are matched by the type of their Detail, and each known fault
                // gets its own message.
                if (faultException != null && faultException.Detail is SyncClientPollingThresholdExceededFault)
                {
                    Logger.Warning("Failed to check in. Sync Client Polling Threshold exceeded.");
                    _messageBoxAlert.Show(MessageBoxAlertType.ErrorIcon, Languages.CheckinCompanyFileCoordinator_UnableToCheckIn_SyncClientTimeoutThresholdExceeded,
                        Languages.CSMDIParent_CheckInFailedTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, null);
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    return checkinResults;
                }

                if (faultException != null && faultException.Detail is MaintenanceInProgressFault)
                {
                    Logger.Warning("Failed to check in. Company file maintenance in progress.");
                    // The extra actions passed to the alert each open one of the support web
                    // pages.
                    _messageBoxAlert.Show(MessageBoxAlertType.ErrorIcon,
                        Languages.CheckinCompanyFileCoordinator_UnableToCheckIn_CompanyFileIsInMaintenance,
                        Languages.CheckinCompanyFileCoordinator_UnableToCheckIn_CompanyFileIsInMaintenance_Title, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null,
                        new Action[]
                        {
                            () =>
                            {
                                Process.Start(Languages.ValnevikSupportWebpageUrl_AU);
                            },
                            () =>
                            {
                                Process.Start(Languages.ValnevikSupportWebpageUrl_NZ);
                            }
                        });
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    return checkinResults;
                }

                if (faultException != null && faultException.Detail is DataCenterOfflineFault)
                {
                    Logger.Warning("Failed to check in. Data center is offline.");
                    _messageBoxAlert.Show(MessageBoxAlertType.ErrorIcon,
                        Languages.CheckinCompanyFileCoordinator_UnableToCheckIn_DataCenterOffline,
                        Languages.CheckinCompanyFileCoordinator_UnableToCheckIn_DataCenterOffline_Title, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null,
                        new Action[]
                        {
                            () =>
                            {
                                Process.Start(Languages.ValnevikSupportWebpageUrl_AU);
                            },
                            () =>
                            {
                                Process.Start(Languages.ValnevikSupportWebpageUrl_NZ);
                            }
                        });
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    return checkinResults;
                }

                // A user cancel shows a notice and ends the returned task Canceled.
                if (ex is UserCancelledSyncException)
                {
                    _messageBoxAlert.Show(MessageBoxAlertType.WarningIcon, Languages.CheckInCompanyFile_CheckInCancelledMessage, Languages.CheckInCompanyFile_CheckInCancelledTitle, MessageBoxAlertButtons.OK);
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }

                else if (ex is SyncConnectionException || ex is TimeoutException || ex is CommunicationException)
                {
                    // A SyncConnectionException returns the results normally after the dialog.
                    // Timeouts and communication errors also cancel, so the caller sees a canceled
                    // task.
                    var msg = GetConnectionProblemMessage(ex);
                    _messageBoxAlert.Show(MessageBoxAlertType.ErrorIcon, msg, Languages.CSMDIParent_CheckInConnectionFailedTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, null);

                    if (ex is TimeoutException || ex is CommunicationException)
                    {
                        cancellationTokenSource.Cancel();
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }
                    return checkinResults;
                }
                else
                {
                    // Any other failure shows a failure message, then rethrows so the returned
                    // task faults with that exception.
                    HandleSyncException(ex);
                    throw ex;
                }
            }
            else
            {
                // On success the OK button is labelled to open the online file, and choosing it
                // sets OpenLiveFile.
                var result = _messageBoxAlert.Show(MessageBoxAlertType.WarningIcon, Languages.CSMDIParent_CheckInSuccessful, Languages.CSMDIParent_CheckInSuccessfulTitle
                    , MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_OpenOnlineFile, null, Languages.MessageBoxAlert_Cancel, null, null);
                checkinResults.OpenLiveFile = (result == DialogResult.OK);
            }

            return checkinResults;
        }

        /// <summary>
        /// Timeouts and communication errors get the general connection message. The other
        /// exception that reaches here, SyncConnectionException, gets the applying-batches message.
        /// </summary>
        private static string GetConnectionProblemMessage(Exception exception)
        {
            return exception is TimeoutException || exception is CommunicationException ? Languages.CSMDIParent_CheckInConnectionErrorMessage : Languages.CSMDIParent_CheckInConnectionErrorDuringApplyingBatchesMessage;
        }

        /// <summary>
        /// Only a sync exception carrying the company-file-update-failed error code gets the
        /// collaboration-update message; every other exception gets the generic check-in failure
        /// text.
        /// </summary>
        private void HandleSyncException(Exception ex)
        {
            var syncExeption = ex as ValnevikSyncException;
            var messageText = syncExeption != null && syncExeption.ErrorCode == SyncErrorCode.VALNEVIKSyncCompanyFileUpdateFailed ? Languages.CheckInCompanyFile_CheckInFailed_FailedToUpdateCollab : Languages.CheckInCompanyFile_CheckInFailed;
            _messageBoxAlert.Show(MessageBoxAlertType.ErrorIcon, messageText, Languages.CheckInCompanyFile_CheckInFailedTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, null);
        }

        /// <summary>
        /// Creates the cloud file client from the application and builds the revision validator
        /// over the same services. It supplies a provision-service factory keyed by local path and
        /// a new portal settings helper.
        /// </summary>
        public static ICheckInCompanyFileCoordinator Create(IMessageBoxAlert messageBoxAlert,
            IUIApplication uiApplication,
            ISyncLinkCreationService syncLinkService,
            ISyncFileOperations syncFileOperations,
            IUIViewPresenter uiViewPresenter,
            IDiscardLocalChangesHelper discardLocalChangesHelper, TaskScheduler uiTaskScheduler)
        {
            var cloudFileClientService = uiApplication.CreateCollabService<ICloudFileClientService>();
            var checkoutRevisionValidator = new CheckoutRevisionValidator(messageBoxAlert, syncLinkService, discardLocalChangesHelper, cloudFileClientService, uiTaskScheduler);
            return new CheckInCompanyFileCoordinator(messageBoxAlert,
                syncLinkService, syncFileOperations, cloudFileClientService, uiViewPresenter, checkoutRevisionValidator, (s) => new GaltarexSyncProvisionService(s),
                new ValnevikPortalSettingsHelper(), uiTaskScheduler);
        }
    }
}
