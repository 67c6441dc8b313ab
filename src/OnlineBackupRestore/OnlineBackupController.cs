/*
 * Runs an online backup of the active company file through a cloud file service, and checks backup
 * names as the user types or pastes them. ProcessOnlineBackupRequest first warns about other
 * logged-on users, then builds a timestamped name through the helper and opens a progress dialog,
 * passing this controller along with the name, company file id, request id and timeout.
 * PerformAction reads those values back from positions 5 to 8 of the parameters array, starts the
 * backup and polls its status. CancelAction stops that loop through the shared _cancelRequested
 * flag. Both report progress through Report, which keeps _progress from ever going down, and both
 * update the shared BackupStatus.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.BackupRestore;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Enums;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
namespace VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore
{
    public class OnlineBackupController : BaseController, IReportProgressController
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Character codes that IsBackupNameCharacterValid accepts before any length or content
        /// check, so they are never rejected, even when the name is already at its maximum length.
        /// </summary>
        private readonly char[] AllowedControlChars;
        /// <summary>
        /// Limit on the name the user enters, checked on each keystroke and again on pasted text.
        /// </summary>
        private const int MaxBackupUserInputLength = 35;
        /// <summary>
        /// Limit handed to the helper for the full name, which is the user's text plus a timestamp.
        /// </summary>
        private const int MaxFullBackupNameLength = 50;
        private const char SpaceChar = ' ';
        private const char UnderscoreChar = '_';
        private const char HyphenChar = '-';
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
        private ICloudFileClientService _cloudFileClientService;
        /// <summary>
        /// Highest percentage reported so far. It is reset to 0 at the start of PerformAction and
        /// only ever raised by Report.
        /// </summary>
        private int _progress;
        /// <summary>
        /// Set by CancelAction and read on each pass of the polling loop. It is volatile so the
        /// loop sees a write made on another thread.
        /// </summary>
        private volatile bool _cancelRequested;
        /// <summary>
        /// Passed to the progress dialog as its last value and read back by PerformAction as the
        /// polling limit. It must stay a double, because PerformAction unboxes it as one.
        /// </summary>
        private const double TimeoutInMinutes = 15;

        #endregion

        #region Properties

        /// <summary>
        /// Set on every request before the dialog opens, so it holds the name of the latest
        /// attempt.
        /// </summary>
        public string FullBackupName { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// The alert and logger get defaults in the other constructor. The helper stays null until
        /// OnAfterInitializedController, because the default helper needs Context.
        /// </summary>
        public OnlineBackupController() : this(null, null, null)
        {

        }

        public OnlineBackupController(IMessageBoxAlert messageBoxAlert, ILogger logger, IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();

            _logger = logger ?? LogManager.GetCurrentClassLogger();
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
            AllowedControlChars = new char[] { (char)8, (char)127, (char)1, (char)3, (char)22, (char)24 };
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // An injected helper is kept, and the default one is built only here, once Context has
            // been set up by the base initialization.
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
        }

        private ICloudFileClientService CloudFileClientService
        {
            // The service is created on first use and cached. The cast throws InvalidCastException
            // if Context does not implement IServiceCreator.
            get { return _cloudFileClientService ?? (_cloudFileClientService = ((IServiceCreator)Context).CreateCollabService<ICloudFileClientService>()); }
        }

        #endregion

        #region IBackupRestoreController
        /// <summary>
        /// Written by ProcessOnlineBackupRequest, PerformAction and CancelAction, and returned as
        /// the final result of ProcessOnlineBackupRequest.
        /// </summary>
        public BackupRestoreResult BackupStatus { get; private set; }

        /// <summary>
        /// Brings up a 'Backup Progress Window', then initiates and monitors online backup operations.
        /// </summary>
        public BackupRestoreResult ProcessOnlineBackupRequest(string backupName)
        {
            try
            {
                // Reset first so that an earlier run's status is not returned. If the user
                // declines the warning, Aborted is returned directly and this property stays None.
                BackupStatus = BackupRestoreResult.None;
                if (!ProceedWithBackupIfOtherUsersLoggedIn())
                {
                    _logger.Information("Company File: online backup aborted. Reason=OtherUsersLoggedOn");
                    return BackupRestoreResult.Aborted;
                }
                // Only the outer spaces are trimmed, e.g. "  Monthly  " becomes "Monthly". A null
                // backupName throws here and ends in the general catch, which gives Failed.
                FullBackupName = _onlineBackupRestoreHelper.GenerateBackupNameWithTimestamp(
                                    backupName: backupName.Trim(),
                                    maxLength: MaxFullBackupNameLength);
                var backupResult = Context.Presenter.ShowUIViewDialog(UIViewType.BackupProgressView,
                    new EntityInfo(null, null, EditMode.Add,
                        this,
                        "Backing up",
                        Languages.Backup_Progress_GenericMessage,
                        true, // True = this is the backup btn
                        "Back Up",
                        FullBackupName, Context.Presenter.ActiveCompanyFile.Id, _onlineBackupRestoreHelper.GenerateRequestId(),
                        TimeoutInMinutes), Context);
                // Rethrowing sends an exception returned by the dialog into the catch blocks
                // below, so each service fault gets its own message.
                if (backupResult is Exception)
                {
                    throw (Exception)backupResult;
                }
                else if (
                        (backupResult is BackupRestoreResult && ((BackupRestoreResult)backupResult == BackupRestoreResult.Succeeded || (BackupRestoreResult)backupResult == BackupRestoreResult.SucceededInTrialMode))
                    )
                {
                    _messageBoxAlert.Show(message: Languages.Backup_Complete_Message, title: Languages.Backup_Complete_Title);
                    BackupStatus = BackupRestoreResult.Succeeded;
                }
                else if ((backupResult is BackupRestoreResult && (BackupRestoreResult)backupResult == BackupRestoreResult.Cancelled))
                {
                    BackupStatus = BackupRestoreResult.Cancelled;
                    _logger.Information("Company File: online backup cancelled.");
                }
            }
            catch (FaultException<DataCenterOfflineFault>)
            {
                _logger.Error("Online backup failed: Data center offline");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_DataCenterOffline_Title,
                    message: Languages.OnlineBackup_DataCenterOffline_Message);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (FaultException<MaintenanceInProgressFault>)
            {
                _logger.Error("Online backup failed: Maintenance in progress");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_CompanyFileIsInMaintenance_Title,
                    message: Languages.OnlineBackup_CompanyFileIsInMaintenance_Message);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (FaultException<BackupInProgressFault>)
            {
                _logger.Error("Online backup failed: Another backup is in progress");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_BackupInProgress_Title,
                    message: Languages.OnlineBackup_BackupInProgress);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (FaultException<UpgradeOrRestoreInProgressFault>)
            {
                _logger.Error("Online backup failed: Upgrade or restore in progress");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_UpgradeOrRestoreInProgress_Title,
                    message: Languages.OnlineBackup_UpgradeOrRestoreInProgress);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (FaultException<CompanyFileNotFoundFault>)
            {
                _logger.Error("Online backup failed: Company file not found");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_Error_Title,
                    message: Languages.OnlineBackup_CompanyFileNotFound);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (FaultException<AuthorizationFault>)
            {
                _logger.Error("Online backup failed: Not authorized");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_Error_Title,
                    message: Languages.OnlineBackup_NotAuthorized);
                BackupStatus = BackupRestoreResult.Failed;
            }
            catch (TimeoutException ex)
            {
                _logger.Error($"Timeout during online backup: {ex.Message}");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_Timeout_Title,
                    message: Languages.OnlineBackup_Timeout);
                BackupStatus = BackupRestoreResult.SystemUnavailable;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error during online backup: {ex.Message}");
                _messageBoxAlert.Show(messageType: MessageBoxAlertType.Error, title: Languages.OnlineBackup_Error_Title,
                    message: Languages.Backup_UnexpectedErrorsFound);
                BackupStatus = BackupRestoreResult.Failed;
            }
            return BackupStatus;
        }
        #endregion
        #region BackupHelper methods

        /// <summary>
        /// Returns true when no other user is logged on. Otherwise it returns true only if the user
        /// chooses the relabelled OK button rather than Cancel.
        /// </summary>
        protected bool ProceedWithBackupIfOtherUsersLoggedIn()
        {
            var filteredLoggedInUsers = GetFilteredLoggedInUsers();
            if (filteredLoggedInUsers.Any())
            {
                // Each remaining user name goes on its own line inside the warning text.
                var middleMessage = string.Join(Environment.NewLine, filteredLoggedInUsers);

                var warningMessage = string.Format(
                    Languages.OnlineBackupRestore_CloudCompanyFile_OtherUsersLoggedOn,
                    "Backing up",
                    middleMessage,
                    "backup");

                // The OK button is relabelled "Start the backup", so only an explicit Cancel stops
                // the backup.
                if (_messageBoxAlert.Show(MessageBoxAlertType.Warning,
                    warningMessage,
                    Languages.OnlineBackupRestore_CloudCompanyFileRestore_OtherUsersLoggedOn_Title,
                    MessageBoxAlertButtons.OKCancel,
                    "Start the backup",
                    "",
                    "Cancel") == DialogResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Asks the service who is logged on to the active company file, then leaves it to the
        /// helper to filter that list against the current user's name.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<string> GetFilteredLoggedInUsers()
        {
            var companyFileId = Context.Presenter.ActiveCompanyFile.Id;
            var loggedInUsers = CloudFileClientService.GetCompanyFileUsersLoggedOn(companyFileId);
            return _onlineBackupRestoreHelper.GetRemainderOfLoggedOnUsers(loggedInUsers, Context.CurrentUser.UserName);
        }
        /// <summary>
        /// Per-keystroke check. Control codes are checked first, so editing still works at 35
        /// characters. currentBackupName must not be null for other characters, because Length is
        /// read before the empty check. For example, "Weekly" plus '_' is accepted, and a
        /// 35-character name plus 'a' is rejected.
        /// </summary>
        public bool IsBackupNameCharacterValid(string currentBackupName, char backupNameChar)
        {
            if (AllowedControlChars.Contains(backupNameChar))
            {
                return true;
            }
            else if (currentBackupName.Length >= MaxBackupUserInputLength)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(currentBackupName) && backupNameChar == SpaceChar)
            {
                return false;
            }
            return IsAsciiAlphanumeric(backupNameChar)
                    || backupNameChar == SpaceChar
                    || backupNameChar == UnderscoreChar
                    || backupNameChar == HyphenChar;
        }

        public bool IsBackupNameValid(string backupName)
        {
            // An empty or null name counts as valid here. The rules are then applied in order:
            // leading space, characters, length. Only the first rule that fails shows an error
            // box, and then the method returns false.
            if (string.IsNullOrEmpty(backupName))
            {
                return true;
            }
            if (backupName.StartsWith(SpaceChar.ToString(), StringComparison.Ordinal))
            {
                _messageBoxAlert.Show(
                                    messageType: MessageBoxAlertType.Error,
                                    title: "Invalid Backup Name",
                                    message: "Backup name cannot start with a space.");
                return false;
            }

            // For example, "Q3 backup!" stops here because of '!'. Non-ASCII letters such as 'é'
            // also fail, because only ASCII ranges are allowed.
            if (backupName.Any(c => !IsAsciiAlphanumeric(c) && c != SpaceChar && c != UnderscoreChar && c != HyphenChar))
            {
                _messageBoxAlert.Show(
                                    messageType: MessageBoxAlertType.Error,
                                    title: "Invalid Characters",
                                    message: "Backup name can only contain letters, numbers, spaces, hyphens, and underscores.");
                return false;
            }

            // A 36-character name made only of allowed characters reaches this check and is
            // rejected.
            if (backupName.Length > MaxBackupUserInputLength)
            {
                _messageBoxAlert.Show(
                                    messageType: MessageBoxAlertType.Error,
                                    title: "Maximum Length",
                                    message: "Pasted text exceeds maximum length.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the character is a-z, A-Z, or 0-9 (ASCII range)
        /// </summary>
        private static bool IsAsciiAlphanumeric(char c)
        {
            // Check if character is between '0'-'9', 'A'-'Z', or 'a'-'z' in ASCII
            return (c >= '0' && c <= '9') ||
                   (c >= 'A' && c <= 'Z') ||
                   (c >= 'a' && c <= 'z');
        }
        #endregion

        #region Online backup/restore progress functions
        /// <summary>
        /// Blocks the calling thread until the backup succeeds, fails, is cancelled or times out,
        /// sleeping between status polls.
        /// </summary>
        public void PerformAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
        {
            try
            {
                string backupName = ((object[])eInfo.Parameters)[5] as string;
                Guid companyFileId = (Guid)((object[])eInfo.Parameters)[6];
                Guid requestId = (Guid)((object[])eInfo.Parameters)[7];
                double TimeoutInMinute = (double)((object[])eInfo.Parameters)[8];
                // State is reset on each run so a previous cancel or finished progress bar does
                // not carry over.
                _progress = 0;
                _cancelRequested = false;
                Report(percentComplete, 0);

                // Request backup on cloud-file-client-service
                CloudFileClientService.BeginPrepareCompanyFileOnlineBackup(companyFileId, backupName, requestId);
                _logger.Information($"Online backup operation started. CompanyFileId={companyFileId}, BackupName={backupName}, RequestId={requestId}");

                // Progress 10 marks the request as sent. The time-based progress below also starts
                // from 10.
                BackupStatus = BackupRestoreResult.Started;
                Report(percentComplete, 10);

                TimeSpan totalTimeout = TimeSpan.FromMinutes(TimeoutInMinute);
                TimeSpan pollInterval = TimeSpan.FromSeconds(5);
                var startTime = DateTime.UtcNow;
                while (!_cancelRequested && (DateTime.UtcNow - startTime) < totalTimeout)
                {
                    var status = CloudFileClientService.GetOnlineBackupRequestStatus(requestId);
                    // When parsing fails, the out value is the enum's default. Like any status the
                    // switch does not list, it just leads to another poll.
                    if (!Enum.TryParse(status.Status, out BackupRestoreResult backupRestoreResult))
                    {
                        var message = $"Invalid Backup status: {status.Status} returned from getting Backup Request Status";
                        _logger.Error(message);
                    }

                    switch (backupRestoreResult)
                    {
                        case BackupRestoreResult.Initiated:
                            {
                                // Initiated lifts the bar to at least 20 and InProgress to at
                                // least 30. Math.Max and Report together keep the bar from going
                                // back down.
                                int progressShown = Math.Max(_progress, 20);
                                Report(percentComplete, progressShown);
                                break;
                            }
                        case BackupRestoreResult.InProgress:
                            {
                                int progressShown = Math.Max(_progress, 30);
                                Report(percentComplete, progressShown);
                                break;
                            }
                        case BackupRestoreResult.Failed:
                            {
                                // The bar is filled before throwing. The general catch below then
                                // records Failed and rethrows.
                                Report(percentComplete, 100);
                                throw new Exception("Request to Backup failed");
                            }
                        case BackupRestoreResult.Succeeded:
                        case BackupRestoreResult.SucceededInTrialMode:
                            {
                                _logger.Information($"Online backup for RequestId:{requestId} completed. DurationMs={(DateTime.UtcNow - startTime).TotalMilliseconds}");
                                Report(percentComplete, 100);
                                return;
                            }
                    }

                    // Progress grows with elapsed time, from 10 up to at most 95, so only a
                    // Succeeded status reaches 100. For a 15-minute limit, 3 minutes gives 0.2 and
                    // shows 27, and 7.5 minutes shows 52.
                    double secondsElapsed = (DateTime.UtcNow - startTime).TotalSeconds;
                    double secondsTotal = totalTimeout.TotalSeconds;
                    double fraction = Math.Min(1.0, secondsElapsed / secondsTotal);

                    int computedProgress = 10 + (int)(85.0 * fraction);
                    if (computedProgress > _progress)
                    {
                        Report(percentComplete, computedProgress);
                    }
                    // A cancel is noticed at the next loop check, up to five seconds plus one
                    // status call later.
                    System.Threading.Thread.Sleep(pollInterval);
                }

                // The loop ends either on cancel or on timeout. A cancel returns normally with
                // Cancelled, while a timeout is thrown.
                if (_cancelRequested)
                {
                    _logger.Warning($"Online backup cancelled by user (cancellation not fully supported server-side).");
                    BackupStatus = BackupRestoreResult.Cancelled;
                    return;
                }
                throw new TimeoutException("Timed out waiting for online backup to finish.");
            }
            catch (TimeoutException ex)
            {
                BackupStatus = BackupRestoreResult.SystemUnavailable;
                _logger.Error(ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                BackupStatus = BackupRestoreResult.Failed;
                _logger.Error($"Error during online backup progress operation: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// The flag is set before the service call, so the polling loop stops at its next check
        /// even if that call fails. Reporting 100 fills the bar, after which Report ignores every
        /// lower value the loop sends.
        /// </summary>
        public void CancelAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete)
        {
            _cancelRequested = true;
            Guid companyFileId = (Guid)((object[])eInfo.Parameters)[6];
            Guid requestId = (Guid)((object[])eInfo.Parameters)[7];
            CloudFileClientService.CancelOnlineBackup(companyFileId, requestId);
            _logger.Information($"Online backup cancellation requested. RequestId={requestId}");
            BackupStatus = BackupRestoreResult.Cancelled;
            Report(percentComplete, 100);
        }

        /// <summary>
        /// Values above 100 are capped at 100. Lower values than the current one are ignored, and
        /// equal values are raised again. For example, with _progress at 30, Report(20) is ignored
        /// and Report(120) raises 100. A null handler still updates _progress.
        /// </summary>
        private void Report(PercentCompleteEventHandler handler, int value)
        {
            if (value > 100) value = 100;
            if (value < _progress) return;
            _progress = value;
            handler?.Invoke(this, new PercentCompleteEventArgs(_progress));
        }
        #endregion
    }
}
