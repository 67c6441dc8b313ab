/*
 * Checks whether the checkout revision recorded for a local file still matches the server's; on a
 * mismatch it tells the user the checkout was undone, closes the file and discards local changes.
 * The revision lookup runs on the default scheduler, while the message and the discard run as a
 * continuation on the supplied UI scheduler. The returned task completes with results only on a
 * mismatch. A valid revision cancels the continuation's token, and a failed lookup is filtered out
 * by NotOnFaulted, so in both of those cases the returned task ends Canceled.
 */
using System;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class CheckoutRevisionValidator : ICheckoutRevisionValidator
    {
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly ISyncLinkCreationService _syncLinkService;
        private readonly IDiscardLocalChangesHelper _discardLocalChangesHelper;
        private readonly ICloudFileClientService _cloudFileClientService;
        private readonly TaskScheduler _uiTaskScheduler;

        public CheckoutRevisionValidator(IMessageBoxAlert messageBoxAlert, 
            ISyncLinkCreationService syncLinkService, 
            IDiscardLocalChangesHelper discardLocalChangesHelper,
            ICloudFileClientService cloudFileClientService,
            TaskScheduler uiTaskScheduler)
        {
            _messageBoxAlert = messageBoxAlert;
            _syncLinkService = syncLinkService;
            _discardLocalChangesHelper = discardLocalChangesHelper;
            _cloudFileClientService = cloudFileClientService;
            _uiTaskScheduler = uiTaskScheduler;
        }

        /// <summary>
        /// Entry point for an open local file: finds its online id from the sync link and sets both
        /// CompanyFileOpen and WorkOffline, so a mismatch shows the checkout-undone message under
        /// the unable-to-work-offline title.
        /// </summary>
        public Task<CheckinResults> ValidateCheckOutRevision(IUICompanyFile localCompanyFile)
        {
            var localFilePath = localCompanyFile.LibraryPath;
            var onlineCompanyFileId = _syncLinkService.GetCompanyFileGuidForLocalFile(localFilePath);
            var results = new CheckinResults
            {
                OnlineCompanyFileId = onlineCompanyFileId,
                LocalFilePath = localFilePath,
                CheckinMode = CheckinMode.CompanyFileOpen | CheckinMode.WorkOffline
            };

            return ValidateCheckOutRevision(results, localCompanyFile);
        }

        public Task<CheckinResults> ValidateCheckOutRevision(CheckinResults results, IUICompanyFile localCompanyFile = null)
        {
            // This token governs only the continuation; cancelling it after a valid check keeps
            // the error-and-discard path from running.
            var cts = new System.Threading.CancellationTokenSource();

            var mainTask = Task.Factory.StartNew(() =>
                            {
                                var isValidCheckout = IsValidCheckOutRevision(results.OnlineCompanyFileId);
                                if (isValidCheckout)
                                {
                                    cts.Cancel();
                                }
                            }, System.Threading.CancellationToken.None, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);

            return
                mainTask.ContinueWith(t =>
                    {
                        // The message depends on whether CompanyFileOpen is set, and the title on
                        // whether WorkOffline is set.
                        _messageBoxAlert.Show(MessageBoxAlertType.Error,
                                                results.CheckinMode.HasFlag(CheckinMode.CompanyFileOpen)
                                                    ? Languages.CheckInCompanyFile_UnableToCheckin_CheckoutWasUndone
                                                    : Languages.CheckInCompanyFile_UnableToCheckin_CheckoutWasUndoneWithoutOpenCompanyFile,
                                                results.CheckinMode.HasFlag(CheckinMode.WorkOffline) ? Languages.CheckInCompanyFile_UnableToWorkOffline : Languages.CheckInCompanyFile_CheckInFailedTitle, MessageBoxAlertButtons.OK, null,
                                                Languages.MessageBoxAlert_Close, hyperlink: Languages.CheckInCompanyFile_MoreInformation,
                                                linkPosition: 25, linkLength: 65, hyperlinkUrl: Languages.CheckInCompanyFile_MoreInformation_Link);
                        // The file is closed only when one was passed; callers of the results-only
                        // overload get the discard without a close.
                        if (localCompanyFile != null)
                        {
                            localCompanyFile.Close();
                        }
                        return DiscardLocalChanges(results);
                    }, cts.Token, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled, _uiTaskScheduler);
        }
     
        /// <summary>
        /// Returns true when CheckOutRevisionChecker accepts the stored checkout status together
        /// with the server's and the link's revisions; an exception from the server call faults the
        /// main task.
        /// </summary>
        private bool IsValidCheckOutRevision(Guid onlineCompanyFileId)
        {
            var checkOutDetails = _cloudFileClientService.GetCheckOutDetails(onlineCompanyFileId);
            var checkOutRevision = _syncLinkService.GetOnlineCompanyFileCheckOutRevision(onlineCompanyFileId);
            var isCheckedOut = _syncLinkService.GetOnlineCompanyFileCheckOutStatus(onlineCompanyFileId);
            return CheckOutRevisionChecker.IsOk(isCheckedOut, checkOutDetails.CheckOutRevision, checkOutRevision);
        }

        /// <summary>
        /// Discards local changes for the online id and, if that removed the sync file, asks
        /// whether to work online, storing an OK answer as OpenLiveFile. RevisionConflicts is set
        /// on every path, because this runs only after a revision mismatch.
        /// </summary>
        private CheckinResults DiscardLocalChanges(CheckinResults results)
        {
            _discardLocalChangesHelper.Do(results.OnlineCompanyFileId, true);
            if (_discardLocalChangesHelper.SyncFileRemoved)
            {
                var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Question,
                                                         Languages.CheckInCompanyFile_SyncFileRemoved,
                                                         Languages.CSMDIParent_UndoCheckoutCompletedTitle,
                                                         MessageBoxAlertButtons.OkCancel,
                                                         Languages.MessageBoxAlert_Workonline, null,
                                                         Languages.MessageBoxAlert_Cancel, Languages.CheckInCompanyFile_MoreInformation, 25, 67, Languages.CheckInCompanyFile_MoreInformation_Link);
                results.OpenLiveFile = dialogResult == System.Windows.Forms.DialogResult.OK;
            }
            results.RevisionConflicts = true;
            return results;
        }
    }
}
