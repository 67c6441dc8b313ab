/*
 * Walks the user through checking out an online company file so it can be worked on locally. After
 * a confirmation, it either downloads a fresh local copy or syncs an existing linked copy through
 * a modal dialog that returns a CheckoutFault. On success it stores the server's checkout revision
 * in the sync link, marks the local file writable, snapshots it, marks the snapshot read-only and
 * then offers to sign on to the offline file. The private step field records how far the run got,
 * so UndoCheckout rolls back only the matching pieces. The public flags, set mostly by the fault
 * handlers, report the outcome to Checkout and to whoever reads them after it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Security.Ports;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.LiveServices.Services;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sync;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Views;
using VALNEVIK.Huxley.UI.Views.CloudFile;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using Huxley.Sync.Client;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class CheckoutCompanyFileCoordinator
    {
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IUserService _userService;
        private readonly IUIApplication _uiApplication;
        private readonly IFileSyncService _syncService;
        private readonly ISyncLinkCreationService _syncLinkService;
        private readonly IUIViewPresenter _uiViewPresenter;
        private readonly ISyncFileOperations _syncFileOperations;
        private readonly ILicenceService _licenceService;
        private readonly ICloudFileClientService _cloudFileClientService;
        private readonly IUICompanyPreferences _uiCompanyPreferences;
        private readonly IWritableCompanyFileHelper _writableHelper;
        /// <summary>
        /// Progress marker for the current run: Checkout resets it to CheckoutStart, later steps
        /// advance it, and UndoCheckout chooses what to roll back from it. CheckoutStart and
        /// MarkSnapshotFileReadOnly roll back nothing.
        /// </summary>
        private CheckoutCompanyFileStep _checkoutCompanyFileStep;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by HandleLocalFileIsCorrupted, which has already undone the checkout, discarded the
        /// local copy and told the user, so Checkout stops without further messages when it is
        /// true.
        /// </summary>
        private bool LocalFileIsCorrupted { get; set; }

        /// <summary>
        /// Set only when the user picks sign on in the final completion message, telling the caller
        /// to open the local file.
        /// </summary>
        public bool OpenOfflineFile { get; private set; }
        public bool IsCancelled { get; private set; }
        public bool Success { get; private set; }
        public bool SyncTimedOut { get; private set; }
        /// <summary>
        /// Set by the already-checked-out, upgrade-or-restore, maintenance and data-centre-offline
        /// handlers, each of which has already shown its own error, so Checkout returns without the
        /// generic error.
        /// </summary>
        public bool AlreadyCheckedOutRestoringOrUpgradingError { get; private set; }

        public CheckoutCompanyFileCoordinator(IUIViewPresenter uiViewPresenter, IMessageBoxAlert messageBoxAlert,
            IUserService userService, IUIApplication uiApplication,
            IFileSyncService syncService,
            ISyncLinkCreationService syncLinkService, ISyncFileOperations syncFileOperations,
            ILicenceService licenceService, IWritableCompanyFileHelper writableCompanyFileHelper,
            ICloudFileClientService cloudFileClientService, IUICompanyPreferences uiCompanyPreferences)
        {
            _uiViewPresenter = uiViewPresenter;
            _syncFileOperations = syncFileOperations;
            _licenceService = licenceService;
            _syncLinkService = syncLinkService;
            _syncService = syncService;
            _userService = userService;
            _messageBoxAlert = messageBoxAlert;
            _uiApplication = uiApplication;
            _writableHelper = writableCompanyFileHelper;
            _checkoutCompanyFileStep = CheckoutCompanyFileStep.CheckoutStart;
            _cloudFileClientService = cloudFileClientService;
            _uiCompanyPreferences = uiCompanyPreferences;
        }

        /// <summary>
        /// Runs one checkout attempt on the calling thread, blocking on modal dialogs; the outcome
        /// is read from the public flags afterwards rather than returned.
        /// </summary>
        public void Checkout(IUICompanyFile companyFile)
        {
            // Only online files can be checked out, and anything else is treated as a programming
            // error rather than a user-facing failure.
            if (!companyFile.IsOnlineFile)
            {
                throw new InvalidOperationException("User is not logged into online company file.");
            }

            // Clears these flags before the attempt; the handlers below set them again as faults
            // occur.
            IsCancelled = false;
            OpenOfflineFile = false;

            SyncTimedOut = false;
            Success = false;
            LocalFileIsCorrupted = false;

            _checkoutCompanyFileStep = CheckoutCompanyFileStep.CheckoutStart;

            var onlineCompanyFileId = companyFile.Id;

            // The first confirmation lists other signed-in users, and Cancel ends the attempt
            // before anything on the server or disk changes.
            var dialogResult = ShowCheckoutUserMessage();
            if (dialogResult == DialogResult.Cancel)
            {
                IsCancelled = true;
                return;
            }

            // With no linked local copy the file is downloaded in full; with a link, a broken copy
            // is redownloaded, an out-of-date one is discarded and redownloaded, and a current one
            // is synced.
            if (!_syncService.HasLocalSyncCopy(companyFile.BusinessObject, _syncLinkService))
            {
                this.DownloadCompanyFile(companyFile);
            }
            else
            {
                var details = _syncService.DetermineSyncDetailsFromCompanyFile(companyFile.BusinessObject);
                if (details == null)
                {
                    // domain object could be null if an internet connection is not established,
                    // this will result in no syncDetails which indicates the copy must be broken, attempting to redownload the file fixes the issue.
                    SyncLinkCreationServiceHelper.RemoveSyncLinkEntry(_syncLinkService, companyFile.Id);
                    this.DownloadCompanyFile(companyFile);
                }
                else if (CSMDIParentController.IsLocalFileVersionDifferentToOnline(_syncFileOperations, _syncLinkService, _cloudFileClientService, onlineCompanyFileId))
                {
                    // The stale local sync file is removed through SyncFileCleaner before the
                    // fresh download is taken.
                    DiscardLocalSyncFile(onlineCompanyFileId);
                    this.DownloadCompanyFile(companyFile);
                }
                else
                {
                    this.SyncCompanyFile(companyFile);
                }
            }

            // Success covers only the download or sync itself. The step is set to
            // CheckoutOnlineFileDownload before marking the file writable, so if that marking
            // fails, UndoCheckout undoes the online checkout and resets the licence state.
            if (this.Success)
            {
                this.UpdateLinkFile(companyFile.Id);
                _checkoutCompanyFileStep = CheckoutCompanyFileStep.CheckoutOnlineFileDownload;
                this.MakeLocalFileReadWritable(companyFile);
            }

            // Each of these outcomes has already shown its own message and done its own cleanup,
            // so nothing more is said here.
            if (this.IsCancelled || this.AlreadyCheckedOutRestoringOrUpgradingError || this.LocalFileIsCorrupted)
            {
                return;
            }

            // A polling timeout leaves the server checkout in place, so it is undone here; a
            // failure while undoing is only logged because the user has already seen the timeout
            // message.
            if (this.SyncTimedOut)
            {
                try
                {
                    this.UndoCheckoutOnlineFile(companyFile.Id);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Failed to undo Checkout of file (SyncTimeout).", ex);
                }
                return;
            }

            // some unknown exception occured in Sync or Download
            if (!Success)
            {
                // Reached when a default fault branch, an exception during download, or a failure
                // in MakeLocalFileReadWritable cleared Success without setting any of the flags
                // checked above.
                this._messageBoxAlert.ShowErrorMessage(Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_UnknownError);
                return;
            }

            try
            {
                // The snapshot is taken from the local path that the sync link maps to this online
                // id. If anything here throws, the step is still MakeLocalFileReadWritable, so
                // UndoCheckout undoes the online checkout, resets the licence state and makes the
                // local file read-only again.
                var localFilePath = _syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId);
                var myoxFile = this._syncFileOperations.SnapshotSyncCompanyFile(localFilePath);
                this.MakeSnapshotFileReadonly(myoxFile);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Failed to Snapshot Sync CompanyFile.", ex);
                this.UndoCheckout(companyFile);
                this.Success = false;
                this._messageBoxAlert.ShowErrorMessage(Languages.CheckoutCompanyFileCoordinator_UnableToSnapshotFile);
                return;
            }

            // OK is labelled sign on; choosing it sets OpenOfflineFile, while Cancel leaves the
            // checkout complete but the file unopened.
            dialogResult = _messageBoxAlert.Show(
                MessageBoxAlertType.Information,
                Languages.CSMDIParent_CheckoutCompleted,
                Languages.CSMDIParent_CheckoutCompletedTitle,
                MessageBoxAlertButtons.OkCancel,
                Languages.MessageBoxAlert_SignOn,
                null,
                Languages.MessageBoxAlert_Cancel);

            if (dialogResult == DialogResult.OK)
            {
                this.OpenOfflineFile = true;
            }
        }

        /// <summary>
        /// Shared by Checkout, before a redownload, and by the corruption handler to remove the
        /// local sync copy for an online id.
        /// </summary>
        private void DiscardLocalSyncFile(Guid companyFileId)
        {
            var cleanser = new SyncFileCleaner(_syncFileOperations, _syncLinkService);
            cleanser.Clean(companyFileId, false);
        }

        /// <summary>
        /// Syncs an existing linked copy by showing the CompanyFileUpdating dialog and casting its
        /// return value to a CheckoutFault. Known faults go to handlers that set a flag and show a
        /// message; any other value only undoes the online checkout, which leaves Checkout to show
        /// the generic error.
        /// </summary>
        private void SyncCompanyFile(IUICompanyFile companyFile)
        {
            _logger.Information("About to start syncing down online company file for checkout.");

            // Cleared before the dialog so that only an explicit Success fault marks the run as
            // successful.
            Success = false;

            var fault = (CheckoutFault) _uiViewPresenter.ShowUIViewDialog(UIViewType.CompanyFileUpdating, EntityInfo.Empty);
            switch (fault)
            {
                case CheckoutFault.Success:
                    Success = true;
                    _logger.Information("Successfully finished syncing online file to local.");
                    break;
                case CheckoutFault.CompanyFileAlreadyCheckedOut:
                    HandleCompanyFileAlreadyCheckedOutFault();
                    break;
                case CheckoutFault.DataCenterOffline:
                    HandleDataCenterOfflineFault();
                    break;
                case CheckoutFault.UpgradeOrRestoreInProgress:
                    HandleUpgradeOrRestoreInProgressFault();
                    break;
                case CheckoutFault.FailedLocalFileIsCorrupted:
                    this.HandleLocalFileIsCorrupted(companyFile.Id);
                    break;
                case CheckoutFault.CompanyFileIsInMaintenance:
                    HandleCompanyFileIsInMaintenanceFault();
                    break;
                case CheckoutFault.SyncPollingTimeout:
                    this.HandleSyncPollingTimeout();
                    break;
                default:
                    _logger.Error("Failed to sync online company file");
                    UndoCheckoutOnlineFile(companyFile.Id);
                    break;
            }
        }

        /// <summary>
        /// Downloads a fresh local copy after a second confirmation and a file-name choice, then
        /// maps the dialog's CheckoutFault the same way SyncCompanyFile does. The default case
        /// differs: it shows a download-failed message and rolls back through UndoCheckout.
        /// </summary>
        private void DownloadCompanyFile(IUICompanyFile companyFile)
        {
            var dialogResult = _messageBoxAlert.Show(
                            MessageBoxAlertType.Question,
                            Languages.CheckoutCompanyFileCoordinator_CheckoutMsg,
                            Languages.CheckoutCompanyFileCoordinator_CheckoutMsg_Title,
                            MessageBoxAlertButtons.YesCancel,
                            Languages.MessageBoxAlert_CheckOut,
                            null,
                            Languages.MessageBoxAlert_Cancel);

            // The buttons are Yes and Cancel, and a Cancel result counts as a cancel here.
            if (dialogResult == DialogResult.Cancel)
            {
                IsCancelled = true;
                return;
            }

            try
            {
                // handle cancel at initial check out screen
                var proposedFileName = GetProposedFileName(companyFile);
                // A null name means the user cancelled the duplicate-name dialog or the company
                // has no name, and is treated as a cancel.
                if (proposedFileName == null)
                {
                    IsCancelled = true;
                    return;
                }

                // From here on, UndoCheckout treats a failure as needing the online checkout
                // undone and the licence state reset.
                _checkoutCompanyFileStep = CheckoutCompanyFileStep.CheckoutOnlineFileDownload;

                // For a proposed name of Shop, the destination becomes Shop.myox.
                var filePath = string.Format("{0}{1}", proposedFileName, ".myox");
                _logger.Information("About to download online company file into local file: {0}", filePath);

                var downloadViewParams = new EntityInfo(null, null, _uiViewPresenter.ActiveCompanyFile /*source*/, filePath /*destination*/, true /*adjustProposedFilePath*/);
                this.Success = false;

                var fault = (CheckoutFault) _uiViewPresenter.ShowUIViewDialog(UIViewType.DownloadCompanyFile, downloadViewParams);
                switch (fault)
                {
                    case CheckoutFault.Success:
                        Success = true;
                        _logger.Information("Successfully downloaded online company file: {0}", filePath);
                        break;
                    case CheckoutFault.CompanyFileAlreadyCheckedOut:
                        this.HandleCompanyFileAlreadyCheckedOutFault();
                        break;
                    case CheckoutFault.UpgradeOrRestoreInProgress:
                        this.HandleUpgradeOrRestoreInProgressFault();
                        break;
                    case CheckoutFault.CompanyFileIsInMaintenance:
                        this.HandleCompanyFileIsInMaintenanceFault();
                        break;
                    case CheckoutFault.DataCenterOffline:
                        this.HandleDataCenterOfflineFault();
                        break;
                    case CheckoutFault.FailedLocalFileIsCorrupted:
                        this.HandleLocalFileIsCorrupted(companyFile.Id);
                        break;
                    case CheckoutFault.SyncPollingTimeout:
                        this.HandleSyncPollingTimeout();
                        break;
                    default:
                        _logger.Error("Failed to sync online company file");
                        _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.Sync_DownloadFailed);
                        this.UndoCheckout(companyFile);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception rolls back according to the current step; if GetProposedFileName
                // throws, the step is still CheckoutStart and UndoCheckout does nothing.
                _logger.ErrorException("Failed to check out", ex);
                this.UndoCheckout(companyFile);
                this.Success = false;
            }
        }

        /// <summary>
        /// Undoes the server checkout and discards the local sync copy before telling the user that
        /// sync or checkout failed.
        /// </summary>
        private void HandleLocalFileIsCorrupted(Guid companyFileId)
        {
            _logger.Warning("Failed to check out. Local file is corrupted");
            LocalFileIsCorrupted = true;
            this.UndoCheckoutOnlineFile(companyFileId);
            this.DiscardLocalSyncFile(companyFileId);

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.SyncCompanyFile_UnableToSyncOrCheckout,
                Languages.SyncCompanyFile_UnableToSyncOrCheckout_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        private void HandleUpgradeOrRestoreInProgressFault()
        {
            _logger.Warning("Failed to check out. Upgrade or restore is in progress");
            AlreadyCheckedOutRestoringOrUpgradingError = true;

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_FileUpgradingOrRestoring,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        /// <summary>
        /// Besides Close, the message carries two actions that open regional support webpages
        /// through Process.Start.
        /// </summary>
        private void HandleCompanyFileIsInMaintenanceFault()
        {
            _logger.Warning("Failed to check out. Company file is in maintenance");
            AlreadyCheckedOutRestoringOrUpgradingError = true;

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_CompanyFileIsInMaintenance,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_CompanyFileIsInMaintenance_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close,
                null,
                null,
                new List<Action> { () => Process.Start(Languages.ValnevikSupportWebpageUrl_AU), () => Process.Start(Languages.ValnevikSupportWebpageUrl_NZ) });
        }

        /// <summary>
        /// Handled like the other blocking server states, so the shared flag stops Checkout from
        /// adding the generic error.
        /// </summary>
        private void HandleDataCenterOfflineFault()
        {
            _logger.Warning("Failed to check out. Data center is offline");
            AlreadyCheckedOutRestoringOrUpgradingError = true;

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_DataCenterOffline,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_DataCenterOffline_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close,
                null,
                null,
                new List<Action> { () => Process.Start(Languages.ValnevikSupportWebpageUrl_AU), () => Process.Start(Languages.ValnevikSupportWebpageUrl_NZ) });
        }

        private void HandleCompanyFileAlreadyCheckedOutFault()
        {
            _logger.Warning("Failed to check out. Company file already checked out");
            AlreadyCheckedOutRestoringOrUpgradingError = true;

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_FileCheckedOutByAnotherUser,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        /// <summary>
        /// Only sets SyncTimedOut and tells the user; undoing the server checkout is left to
        /// Checkout.
        /// </summary>
        private void HandleSyncPollingTimeout()
        {
            _logger.Warning("Failed to check out. Sync Client Polling Threshold exceeded.");
            SyncTimedOut = true;

            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_SyncClientTimeoutThresholdExceeded,
                Languages.CheckoutCompanyFileCoordinator_UnableToCheckOut_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        /// <summary>
        /// Rolls back according to _checkoutCompanyFileStep. Every listed step undoes the online
        /// checkout; all except CheckoutOnlineFileDownloadSync also reset the licence's
        /// checked-in/out state; MakeLocalFileReadWritable also makes the local file read-only
        /// again. Unlisted steps do nothing.
        /// </summary>
        private void UndoCheckout(IUICompanyFile onlineCompany)
        {
            try
            {
                _logger.Information("Rolling back from step '{0}'.", _checkoutCompanyFileStep);
                switch (_checkoutCompanyFileStep)
                {
                    case CheckoutCompanyFileStep.MarkOnlineFileReadOnlySync:
                    case CheckoutCompanyFileStep.CheckoutOnlineFileDownload:
                        UndoCheckoutOnlineFile(onlineCompany.Id);
                        _licenceService.MakeFileCheckedInOutReadWritable();
                        break;
                    case CheckoutCompanyFileStep.CheckoutOnlineFileDownloadSync:
                        UndoCheckoutOnlineFile(onlineCompany.Id);
                        break;
                    case CheckoutCompanyFileStep.MakeLocalFileReadWritable:
                        UndoCheckoutOnlineFile(onlineCompany.Id);
                        _licenceService.MakeFileCheckedInOutReadWritable();
                        this._writableHelper.MakeLocalFileCheckedInOutReadOnly(onlineCompany);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Rollback errors are logged and swallowed, so the catch blocks that call this can
                // still go on to clear Success and show their message.
                _logger.ErrorException(
                    string.Format("Failed to rollback from step '{0}'.", _checkoutCompanyFileStep), ex);
            }
        }

        /// <summary>
        /// The step is recorded only after the helper returns, so a failure here still rolls back
        /// as MakeLocalFileReadWritable.
        /// </summary>
        private void MakeSnapshotFileReadonly(string myoxFile)
        {
            var syncFile = _syncFileOperations.EnsureSyncFolderPath(myoxFile);
            _writableHelper.MakeSnapshotFileReadOnly(syncFile);
            _checkoutCompanyFileStep = CheckoutCompanyFileStep.MarkSnapshotFileReadOnly;
        }

        private void MakeLocalFileReadWritable(IUICompanyFile companyFile)
        {
            try
            {
                _writableHelper.MakeLocalFileCheckedInOutReadWritable(companyFile);
                _checkoutCompanyFileStep = CheckoutCompanyFileStep.MakeLocalFileReadWritable;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Failed to mark local file writable.", ex);
                UndoCheckout(companyFile);
                Success = false;
            }
        }

        /// <summary>
        /// Stores the server's current CheckOutRevision in the local sync link;
        /// CheckoutRevisionValidator later reads the revision back from the sync link service to
        /// compare it with the server's.
        /// </summary>
        private void UpdateLinkFile(Guid onlineCompanyFileId)
        {
            var checkOutDetails = this._cloudFileClientService.GetCheckOutDetails(onlineCompanyFileId);
            this._syncLinkService.CheckOutOnlineFile(onlineCompanyFileId, checkOutDetails.CheckOutRevision);
        }

        /// <summary>
        /// Releases the server checkout through a new ICloudFileClientService from the application,
        /// then checks the link in only if a local file is linked to this id. Any error is logged
        /// and clears Success instead of propagating.
        /// </summary>
        private void UndoCheckoutOnlineFile(Guid onlineCompanyFileId)
        {
            try
            {
                var service = _uiApplication.CreateCollabService<ICloudFileClientService>();
                service.UndoCheckOutCompanyFile(onlineCompanyFileId);

                if (_syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId) != null)
                {
                    _syncLinkService.CheckInOnlineFile(onlineCompanyFileId);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Failed to undo checkout of online file.", ex);
                Success = false;
            }
        }

        /// <summary>
        /// Starts from the company name and keeps prompting through the DuplicateFileName dialog
        /// while the name matches an existing name.myox sync file or an existing link entry. For
        /// example, if Shop is taken and the user enters Shop 2, which is free, the method returns
        /// Shop 2 after one prompt.
        /// </summary>
        private string GetProposedFileName(IUICompanyFile companyFile)
        {
            // loop for GUI - backend should have already figured out a solution for requested filename -
            // but may have failed, so need to prompt. 
            var cfName = companyFile.Company.CompanyName;
            while (cfName != null && (_syncFileOperations.SyncFileExists(cfName + ".myox") || _syncLinkService.HasExistingSyncLinkEntry(cfName)))
            {
                var p = new EntityInfo(null, null, cfName);

                // user changes file name
                cfName = (string)_uiViewPresenter.ShowUIViewDialog(UIViewType.DuplicateFileName, p);
                if (cfName == null)
                {
                    break;
                }
            }

            return cfName;
        }

        /// <summary>
        /// Builds the first confirmation. With nobody else signed in it shows the plain message;
        /// otherwise it lists the other users' emails one per line under a different title. Either
        /// text has an online-emailing variant chosen by company preference, and a help action
        /// opens the working-offline help link.
        /// </summary>
        private DialogResult ShowCheckoutUserMessage()
        {
            var loggedInUserEmails = this._userService.GetAllUsersLoggedIntoCompanyFile().ToListWithCheck();

            var isOnlineEmail = this._uiCompanyPreferences.IsOnlineEmail;

            var link = Languages.CSMDIParent_CheckoutCompanyFile_WorkingOffline_Link;

            string displayMessage, title;
            if (!loggedInUserEmails.Any())
            {
                title = Languages.CSMDIParent_CheckoutCompanyFileMessageTitle;
                displayMessage = isOnlineEmail ? Languages.CSMDIParent_CheckoutCompanyFileMessage_UsingOnlineEmailing : Languages.CSMDIParent_CheckoutCompanyFileMessage;
            }
            else
            {
                title = Languages.CSMDIParent_CheckoutCompanyFile_OtherUsersLoggedOn_Title;
                displayMessage = string.Format(isOnlineEmail ? Languages.CSMDIParent_CheckoutCompanyFile_OtherUsersLoggedOn_UsingOnlineEmailing : Languages.CSMDIParent_CheckoutCompanyFile_OtherUsersLoggedOn, loggedInUserEmails.ConvertToString("\n"));
            }

            var userMessageDialogResult = _messageBoxAlert.Show(
                MessageBoxAlertType.Information,
                displayMessage,
                title,
                MessageBoxAlertButtons.OkCancel,
                Languages.MessageBoxAlert_CheckOut,
                null,
                Languages.MessageBoxAlert_Cancel,
                null,
                new List<Action> { () => HelpUtility.LaunchHelp(link, (MessageBoxAlert)_messageBoxAlert) });
            return userMessageDialogResult;
        }
    }
}
