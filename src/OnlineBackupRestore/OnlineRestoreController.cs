/*
 * Lists the online backups of the open company file and restores a chosen one. RestoreBackupEntry
 * runs a restore in order: it asks the user to confirm, records the open file's id and name, and
 * fetches restore validation info from the cloud file service. It then checks roles, file status
 * and other logged-on users, and hands over to PerformOnlineRestore, which opens a progress dialog
 * with a parameter array in the layout PerformAction reads. PerformAction closes the file, starts
 * the server restore and polls it, passing results back through instance fields: the new file id,
 * the progress value and a cancel flag that CancelAction sets. Failures come back as exceptions,
 * which RestoreBackupEntry maps to a BackupRestoreResult and an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.BackupRestore;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore
{
    /// <summary>
    /// The restore, polling and cancel methods share the fields below, and PerformAction resets
    /// them at the start of each run.
    /// </summary>
    public class OnlineRestoreController : BaseController, IReportProgressController
    {
        protected readonly ILogger _logger;
        protected IMessageBoxAlert _messageBoxAlert;
        private ICloudFileClientService _cloudFileClientService;
        /// <summary>
        /// Holds the id of the file that was open when the restore began. It is captured before
        /// PerformAction closes that file and is used for validation, the restore call and
        /// RestoreDetails.
        /// </summary>
        private string _oldCompanyFileId;
        /// <summary>
        /// Stays null until polling reports completion; PerformOnlineRestore reads null as
        /// cancelled or not completed.
        /// </summary>
        private string _newCompanyFileId;
        private string _companyFileName;
        protected IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        /// <summary>
        /// Passed to PerformAction as the polling limit and also as the scale for the progress
        /// estimate, which is 3600 seconds at 60 minutes.
        /// </summary>
        private const double TimeoutInMinutes = 60;

        /// <summary>
        /// Holds the last percentage sent to the handler; Report only lets it increase.
        /// </summary>
        private int _progress;
        /// <summary>
        /// Volatile because CancelAction may set it from a thread other than the one running the
        /// polling loop, and the loop must see the new value on its next check.
        /// </summary>
        private volatile bool _cancelRequested;

        /// <summary>
        /// Passing nulls selects the default message box and the class logger; the helper is
        /// created later in OnAfterInitializedController.
        /// </summary>
        public OnlineRestoreController()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// Starts as an empty list, so callers see no entries before the first refresh; a failed
        /// refresh leaves the previous list in place.
        /// </summary>
        public IList<UIOnlineBackupEntry> OnlineBackupList { get; private set; } = new List<UIOnlineBackupEntry>();

        public OnlineRestoreController(IMessageBoxAlert messageBoxAlert, ILogger logger, IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();
            _logger = logger ?? LogManager.GetCurrentClassLogger();
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // The helper is built here from Context only when none was injected, as happens with
            // the parameterless constructor.
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
        }

        /// <summary>
        /// Set only by a successful restore; a later failed or cancelled restore leaves the earlier
        /// value unchanged.
        /// </summary>
        public OnlineRestoreDetails RestoreDetails { get; private set; }

        private ICloudFileClientService CloudFileClientService
        {
            // The service is created on first use and then reused for listing, validation,
            // starting and polling.
            get { return _cloudFileClientService ?? (_cloudFileClientService = Context.CreateCollabService<ICloudFileClientService>()); }
        }
        public void RefreshBackupEntries()
        {
            try
            {
                // Any exception in this block, whether from reading the licence or from the
                // service call, is logged and shown as a list failure instead of being thrown.
                var companyFileGuid = Context.CompanyLicence.DataFileGuid.Value;
                var existingBackupEntries = CloudFileClientService.ListOnlineBackups(companyFileGuid).ToList();

                // Each entry pairs the service's backup record with a display name that the helper
                // builds by stripping the timestamp from the backup's name.
                OnlineBackupList = existingBackupEntries.Select(b => new UIOnlineBackupEntry(b, _onlineBackupRestoreHelper.StripTimestampFromBackupName(b.Name))).ToList();
                _logger.Information($"Retrieved {OnlineBackupList.Count} backup entries for company file GUID: {companyFileGuid}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _messageBoxAlert = _messageBoxAlert ?? new MessageBoxAlert();
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.RestoreOnlineFile_GetBackupListFailure, Languages.RestoreOnlineFile_GetBackupListFailure_Title);
            }
        }

        public BackupRestoreResult RestoreBackupEntry(UIOnlineBackupEntry onlineBackupEntry)
        {
            // Confirmation comes before any field is recorded or any service call is made, so
            // Cancel returns with no side effects. Any other dialog result lets the restore
            // continue.
            if (DisplayConfirmation(onlineBackupEntry) == DialogResult.Cancel)
            {
                _logger.Information("Company File: online restore aborted. Reason=UserDeclinedConfirmation, Result=Cancelled");
                return BackupRestoreResult.Cancelled;
            }

            try
            {
                // The id and name are captured now because PerformAction closes this file, and
                // SetRestoreDetails reports both afterwards.
                _oldCompanyFileId = Context.Presenter.ActiveCompanyFile.Id.ToString();
                _companyFileName = Context.Company.CompanyName;

                var restoreEntry = onlineBackupEntry.Id;
                // If this call fails, the error is logged and rethrown and lands in the catches
                // below: known service faults get their own message, and anything else gets the
                // generic failure message.
                var restoreValidationInfo = GetCompanyFileRestoreValidationInfo(_oldCompanyFileId);

                if (!CheckForAndDisplayError(restoreValidationInfo))
                {
                    _logger.Information("Company File: online restore aborted. Reason=ValidationFailed, Result=Failed");
                    return BackupRestoreResult.Failed;
                }

                // validationInfo is not null here, because CheckForAndDisplayError fails on null
                // before this point.
                if (!ProceedWithRestoreIfOtherUsersLoggedIn(restoreValidationInfo))
                {
                    _logger.Information("Company File: online restore aborted. Reason=OtherUsersLoggedOn, Result=Cancelled");
                    return BackupRestoreResult.Cancelled;
                }

                // Returns only once a new file id has been set; otherwise it throws, and the
                // catches map TimeoutException to TimedOut, OperationCanceledException to
                // Cancelled and everything else to Failed.
                PerformOnlineRestore(_oldCompanyFileId, restoreEntry);
            }
            catch (System.TimeoutException tEx)
            {
                _logger.Error("Timeout during online restore: " + tEx.Message);
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_Timeout, Languages.OnlineRestore_Timeout_Title, MessageBoxAlertButtons.OkOnly);
                return BackupRestoreResult.TimedOut;
            }
            catch (OperationCanceledException)
            {
                _logger.Information("Company File: online restore aborted. Reason=UserCancelledProgress, Result=Cancelled");
                return BackupRestoreResult.Cancelled;
            }
            catch (Exception ex)
            {
                // Typed service faults show a specific message. Other exceptions, including the
                // InvalidOperationException thrown when no new file id was produced, show the
                // generic message; both paths return Failed.
                if (!TryHandleFaultException(ex))
                {
                    _logger.Error("Error during online restore: " + ex.Message);
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.RestoreOnlineFile_Failure, Languages.Restore_CloudCompanyFileRestoreError_Title, MessageBoxAlertButtons.OkOnly);
                }
                return BackupRestoreResult.Failed;
            }

            return BackupRestoreResult.Completed;
        }

        public string GetRestoreBackupType(UIOnlineBackupEntry backupEntry)
        {
            if (backupEntry == null)
            {
                return null;
            }

            // Point-in-time is tested first, so a name that matches both helper checks is reported
            // as PointInTime; a name that matches neither gives "Unknown".
            if (_onlineBackupRestoreHelper.IsPointInTimeBackup(backupEntry.OriginalBackupName))
            {
                return "PointInTime";
            }

            if (_onlineBackupRestoreHelper.IsAutoBackup(backupEntry.OriginalBackupName))
            {
                return "AutoBackup";
            }

            return "Unknown";
        }

        protected DialogResult DisplayConfirmation(UIOnlineBackupEntry onlineBackupEntry)
        {
            // The helper estimates the restore time in minutes from the blob size. It goes into
            // the body as format argument 1, with a line break as argument 0.
            var minutes = _onlineBackupRestoreHelper.GetEstimatedTimeToRestore(onlineBackupEntry.BlobSize);
            var backupName = onlineBackupEntry.BackupName; // display name
            var backupDateString = onlineBackupEntry.BackupDate.ToString(Languages.OnlineRestore_RestoreConfirmationDateFormat);
            var backupTimeString = onlineBackupEntry.BackupTimeAmPm;
            var confirmationBody = string.Format(Languages.OnlineRestore_RestoreConfirmationBody, Environment.NewLine, minutes);
            var confirmationTitle = string.Format(Languages.OnlineRestore_RestoreConfirmationTitle, backupName, backupDateString, backupTimeString);

            // Uses custom captions for the OK and Cancel buttons; RestoreBackupEntry compares the
            // result only with Cancel.
            return _messageBoxAlert.Show(MessageBoxAlertType.Warning, confirmationBody, confirmationTitle, MessageBoxAlertButtons.OkCancel,
                                        "Restore", "", "Cancel", null, null);
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure, which shows its message and
        /// returns false. A missing info object, no admin role, no admin access to this file and a
        /// suspension in progress each fail. A file passes only if both the file and its
        /// entitlement are active; for example, an active file with an inactive entitlement gets
        /// the inactive-file message.
        /// </summary>
        private bool CheckForAndDisplayError(CompanyFileRestoreValidationInfo validationInfo)
        {
            if (validationInfo == null) return ShowAndFail(Languages.Restore_ValidationInfoIsEmpty_Content);
            if (!validationInfo.HasAnyAdminRole) return ShowAndFail(Languages.Restore_AdministratorAccessRequired_Content);
            if (!validationInfo.IsAdminToCompanyFile) return ShowAndFail(Languages.Restore_DoNotHaveEntitlement_Content);
            // For a suspension, the alert gets two link actions, each of which opens a support
            // page URL from the resources with Process.Start.
            if (validationInfo.CompanyFileStatus == CompanyFileStatus.ServiceSuspensionInProgress)
                return ShowAndFailWithLinks(
                    Languages.Restore_OnlineFileIsInMaintenance_Content,
                    new Action[]
                    {
                        () => Process.Start(Languages.ValnevikSupportWebpageUrl_AU),
                        () => Process.Start(Languages.ValnevikSupportWebpageUrl_NZ)
                    });
            if (validationInfo.IsCompanyFileActive && validationInfo.IsEntitlementActive) return true;

            return ShowAndFail(Languages.Restore_InActiveOnlineFile_Content);
        }

        /// <summary>
        /// Always returns false, so validation checks can return its result directly.
        /// </summary>
        private bool ShowAndFail(string content)
        {
            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                content,
                Languages.Restore_CloudCompanyFileRestoreError_Title,
                MessageBoxAlertButtons.OkOnly);
            return false;
        }

        /// <summary>
        /// Does the same as ShowAndFail but adds a Close caption and the clickable link actions to
        /// the alert.
        /// </summary>
        private bool ShowAndFailWithLinks(string content, Action[] linkActions)
        {
            _messageBoxAlert.Show(
                MessageBoxAlertType.Error,
                content,
                Languages.Restore_CloudCompanyFileRestoreError_Title,
                MessageBoxAlertButtons.OkOnly,
                null,
                Languages.MessageBoxAlert_Close,
                null,
                null,
                linkActions);
            return false;
        }

        /// <summary>
        /// Matches FaultException&lt;T&gt; by its detail type and returns true once it has logged
        /// and shown a message. Any other exception returns false and is left for the caller's
        /// generic message.
        /// </summary>
        private bool TryHandleFaultException(Exception ex)
        {
            switch (ex)
            {
                case System.ServiceModel.FaultException<DataCenterOfflineFault> _:
                    _logger.Error("Online restore failed: Data center offline");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_DataCenterOffline_Message, Languages.OnlineRestore_DataCenterOffline_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                case System.ServiceModel.FaultException<MaintenanceInProgressFault> _:
                    _logger.Error("Online restore failed: Maintenance in progress");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_CompanyFileIsInMaintenance_Message, Languages.OnlineRestore_CompanyFileIsInMaintenance_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                case System.ServiceModel.FaultException<BackupInProgressFault> _:
                    _logger.Error("Online restore failed: Another backup is in progress");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_BackupInProgress, Languages.OnlineRestore_BackupInProgress_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                case System.ServiceModel.FaultException<UpgradeOrRestoreInProgressFault> _:
                    _logger.Error("Online restore failed: Upgrade or restore in progress");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_UpgradeOrRestoreInProgress, Languages.OnlineRestore_UpgradeOrRestoreInProgress_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                case System.ServiceModel.FaultException<CompanyFileNotFoundFault> _:
                    _logger.Error("Online restore failed: Company file not found");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_CompanyFileNotFound, Languages.Restore_CloudCompanyFileRestoreError_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                case System.ServiceModel.FaultException<AuthorizationFault> _:
                    _logger.Error("Online restore failed: Not authorized");
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.OnlineRestore_NotAuthorized, Languages.Restore_CloudCompanyFileRestoreError_Title, MessageBoxAlertButtons.OkOnly);
                    return true;

                default:
                    return false;
            }
        }

        public CompanyFileRestoreValidationInfo GetCompanyFileRestoreValidationInfo(string cfId)
        {
            try
            {
                // new Guid throws a FormatException if cfId is not a valid GUID string; the value
                // passed in comes from the active file's Id.
                return CloudFileClientService.GetCompanyFileRestoreValidationInfo(new Guid(cfId));
            }
            catch (Exception ex)
            {
                _logger.Error("Error getting company file restore validation info: " + ex.Message);
                // Rethrows the original exception unchanged, so callers can still match its fault
                // type.
                throw;
            }
        }

        /// <summary>
        /// returns true : If this user is the only one logged on or if the user chooses to proceed
        /// </summary>
        public bool ProceedWithRestoreIfOtherUsersLoggedIn(CompanyFileRestoreValidationInfo validationInfo)
        {
            var currentUser = Context.CurrentUser.UserName;
            // The helper receives the validation info's user list and the current user name; the
            // warning appears only if it returns any names.
            var loggedOnUsers = _onlineBackupRestoreHelper.GetRemainderOfLoggedOnUsers(validationInfo.LoggedOnUsers, currentUser);

            if (loggedOnUsers.Any())
            {
                var users = string.Join(Environment.NewLine, loggedOnUsers);
                // The shared backup/restore message is filled with the verb forms for a restore,
                // with the user names one per line between them.
                var msg = string.Format(Languages.OnlineBackupRestore_CloudCompanyFile_OtherUsersLoggedOn, "Restoring", users, "restore");

                // otherwise ask user
                var result = _messageBoxAlert.Show(
                    MessageBoxAlertType.Warning,
                    msg,
                    Languages.OnlineBackupRestore_CloudCompanyFileRestore_OtherUsersLoggedOn_Title, MessageBoxAlertButtons.OkCancel);
                if (result == DialogResult.Cancel) return false;
            }

            return true;
        }

        public void PerformAction(EntityInfo eInfo, PercentCompleteEventHandler percentHandler)
        {
            try
            {
                // parse action parameters: {parent controller, title, message, progress indeterminate, generator, company file id, backup id, timeout in minutes}
                var generator = ((object[])eInfo.Parameters)[5] as string;
                // These casts throw if the array differs from the one PerformOnlineRestore builds,
                // which boxes backupId as an int and TimeoutInMinutes as a double.
                var backupId = (int)((object[])eInfo.Parameters)[6];
                var timeoutMinutes = (double)((object[])eInfo.Parameters)[7];

                // reset progress bar to zero
                _progress = 0;
                // Clears state left by an earlier run, so a stale cancel or file id cannot affect
                // this one.
                _cancelRequested = false;
                _newCompanyFileId = null;
                // Because _progress was just zeroed, this report at 0 passes the filter in Report
                // and resets the bar.
                Report(percentHandler, 0);

                // close the current company file
                var closeResult = Presenter.ActiveCompanyFile.Close(false);
                // If the file cannot be closed the restore is never started and the method returns
                // without throwing; no new file id is set, so PerformOnlineRestore reports a failure.
                if (!closeResult)
                {
                    _logger.Warning("CloseCompanyFile returned false. Aborting restore.");
                    return;
                }
                Report(percentHandler, 10);

                // ************************ perform online restore operation
                // start the async restore on server and receive operation id immediately
                var operationId = CloudFileClientService.BeginRestoreFromBackup(new Guid(generator), backupId);
                _logger.Information($"Online restore operation started. CompanyFileId={generator}, BackupId={backupId}, OperationId={operationId}");

                // poll for status until finished
                Report(percentHandler, 20);

                // The timeout is counted from this point, after the file has been closed and the
                // server restore has started.
                var totalTimeoutMs = TimeSpan.FromMinutes(timeoutMinutes);
                var pollInterval = TimeSpan.FromSeconds(5);
                var sw = DateTime.UtcNow;
                // The loop ends on cancel, timeout or completion. The flag is checked once per
                // pass, so a cancel is seen only after the current status call and sleep, which
                // can take up to five seconds.
                while (!_cancelRequested && (DateTime.UtcNow - sw) < totalTimeoutMs)
                {
                    // call service to check operation status
                    if (CloudFileClientService.IsOnlineRestoreFinished(operationId, out var newCfId))
                    {
                        _logger.Information($"Online restore completed. NewCompanyFileId={newCfId}, DurationMs={(DateTime.UtcNow - sw).TotalMilliseconds}");
                        // success
                        _newCompanyFileId = newCfId.ToString();
                        // Pushes the bar to full before returning with the new file id set.
                        Report(percentHandler, 100);
                        return;
                    }

                    // still running, update progress bar and sleep
                    var elapsed = (DateTime.UtcNow - sw).TotalSeconds;
                    // Keeps the divisor at 10 seconds or more; at the 60-minute default it is
                    // 3600.
                    var estimateTotalSec = Math.Max(10.0, totalTimeoutMs.TotalSeconds); // guard
                    // Progress rises in a line from 20 to 95 as the timeout elapses. For example,
                    // at 900 of 3600 seconds, 75 × 0.25 = 18.75, truncated to 18, gives 38. It
                    // stays at 95 until completion reports 100.
                    var pct = 20 + (int)(75.0 * Math.Min(1.0, elapsed / estimateTotalSec));
                    if (pct > _progress) Report(percentHandler, pct);

                    // The sleep blocks whichever thread is running PerformAction between polls.
                    Thread.Sleep(pollInterval);
                }

                // After a cancel this returns normally with no new file id, so
                // PerformOnlineRestore throws OperationCanceledException.
                if (_cancelRequested)
                {
                    _logger.Warning("Online restore polling cancelled by user (cancellation not fully supported server-side).");
                    return;
                }

                // Reached only when time ran out without completion or a cancel; the catch below
                // logs it and rethrows it.
                throw new TimeoutException("Timed out waiting for online restore to finish.");
            }
            catch (Exception ex)
            {
                // Every exception from this method is logged and then rethrown unchanged.
                _logger.Error($"Error during online restore progress operation: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// After the flag is set, the progress is raised to 100, so any lower value the polling
        /// loop reports afterwards is dropped.
        /// </summary>
        public void CancelAction(EntityInfo eInfo, PercentCompleteEventHandler percentHandler)
        {
            // set cancel flag which polling loop checks
            _cancelRequested = true;
            // cannot guarantee server-side cancel
            Report(percentHandler, 100);
        }

        private void Report(PercentCompleteEventHandler handler, int value)
        {
            // Values over 100 are clamped and lower values are ignored. For example, with
            // _progress at 38, Report(30) does nothing and Report(120) sends 100; an equal value
            // is sent again.
            if (value > 100) value = 100;
            if (value < _progress) return;
            _progress = value;
            handler?.Invoke(this, new PercentCompleteEventArgs(_progress));
        }

        public void PerformOnlineRestore(string cfId, int backupId)
        {
            // Indices 5 to 7 (cfId, backupId and TimeoutInMinutes) must stay in the order
            // PerformAction reads them; index 3 is the indeterminate-progress flag.
            var eInfo = new EntityInfo(null, null, EditMode.AddNew, new object[] { this, Languages.Restore_CloudCompanyFileRestore_Title, Languages.Restore_Progress_GenericMessage, false, "Restore", cfId, backupId, TimeoutInMinutes });
            var result = Context.Presenter.ShowUIViewDialog(UIViewType.ReportProgressPopup, eInfo, Context);
            // The progress control returns the exception if the operation failed.
            if (result is Exception)
                throw result as Exception;
            // Both fields are tested, so a cancel that arrives after completion still counts as a
            // success.
            if (_cancelRequested && _newCompanyFileId == null)
                throw new OperationCanceledException("Online restore was cancelled by the user.");
            // Also covers the case where PerformAction returned early because the company file
            // could not be closed.
            if (_newCompanyFileId == null)
                throw new InvalidOperationException("Online restore did not complete.");

            _messageBoxAlert.Show(MessageBoxAlertType.Info, Languages.Restore_CloudCompanyFileRestoreSuccess_Text, Languages.Restore_CloudCompanyFileRestoreSuccess_Title, MessageBoxAlertButtons.OkOnly);

            SetRestoreDetails();
        }

        private void SetRestoreDetails()
        {
            // Combines the ids and name recorded before the file was closed with the new id from
            // polling.
            RestoreDetails = new OnlineRestoreDetails(_oldCompanyFileId, _newCompanyFileId, _companyFileName);
            _logger.Information($"Successfully restored {_companyFileName} from old Cfid:{_oldCompanyFileId} to new Cfid:{_newCompanyFileId}");
        }
    }
}
