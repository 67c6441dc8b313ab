/*
 * Decides how the UI reacts to a fault from a decorated service call by setting the continuation
 * action on DecoratorFaultArgs to retry or abort. File-locked faults are retried silently after a
 * pause, then the user is asked Retry or Cancel unless the call is a marked IValidator method on a
 * background thread. Version, access-interrupted and session-timeout faults show a message and set
 * a shared latch. They then force a company logout, except that a version fault raises
 * OnHuxleyVersionError instead when the form is not forced to close. A read-only data session
 * refreshes the file and raises OnDataSessionReadOnly without logging out, and Logout uses the
 * same latch, so only the first of these paths logs out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Threading;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.IdentityModel;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class AccessInterruptedExceptionHelper
    {

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IUIViewPresenter _presenter;
        private readonly IMessageBoxAlert _messageBox;
        /// <summary>
        /// Latch for a forced logout in progress; nothing in this class resets it, so once set
        /// every later HandleException call aborts at once and Logout returns without acting.
        /// </summary>
        private bool _isCompanyFileLogoutInvoked;
        private readonly Version _version;
        /// <summary>
        /// Names of IValidator methods marked with SkipAlertOnBackgroundThreadAttribute, filled
        /// once in the static constructor and read only by ShouldSkipAlert.
        /// </summary>
        private static readonly List<string> SkipAlertOnBackgroundThreadMethods;
        /// <summary>
        /// Pause before each automatic file-lock retry; the public constructor passes 1000, the
        /// internal one lets a caller supply another value.
        /// </summary>
        private readonly int _fileLockThreadSleepInMilliseconds = 1000;
        /// <summary>
        /// True when the latest HandleException call recognised the fault; reset to false on each
        /// call that gets past the latch.
        /// </summary>
        public bool IsHandled { get; private set; }

        static AccessInterruptedExceptionHelper()
        {
            SkipAlertOnBackgroundThreadMethods = new List<string>();
            // GetCustomAttributes(false) skips inherited attributes, and only method names are
            // kept, so overloads collapse to the same name.
            SkipAlertOnBackgroundThreadMethods.AddRange(
                typeof(IValidator).GetMethods()
                    .Where(method => method.GetCustomAttributes(false).Any(a => a is SkipAlertOnBackgroundThreadAttribute))
                    .Select(method => method.Name).ToList());
        }

        public AccessInterruptedExceptionHelper(IUIViewPresenter presenter, Version version, IMessageBoxAlert messageBox) : this(presenter, version, messageBox, 1000)
        {
        }

        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<bool> OnDataSessionReadOnly = (a) => { };

        public event Action OnHuxleyVersionError = () => { };
        
        internal AccessInterruptedExceptionHelper(IUIViewPresenter presenter, Version version, IMessageBoxAlert messageBox, int fileLockThreadSleepInMilliseconds)
        {
            _presenter = presenter;
            _version = version;
            _messageBox = messageBox;
            _fileLockThreadSleepInMilliseconds = fileLockThreadSleepInMilliseconds;
        }

        public void HandleException(DecoratorFaultArgs e)
        {
            // After a forced logout has begun, every further fault is aborted with no message.
            if (_isCompanyFileLogoutInvoked)
            {
                e.ContinuationAction = DecoratorFaultContinuationAction.Abort;
                return;
            }

            IsHandled = false;
            var exception = e.Exception;
            bool isHuxleyVersionException = false;
            bool isHuxleyApplicationException = false;

            if (e.Exception is FileLockedException)
            {
                IsHandled = true;
                // RetryAttempts 0, 1 and 2 each sleep and retry, giving three silent retries; from
                // 3 on the user is asked.
                if (e.RetryAttempts < 3)
                {
                    Thread.Sleep(_fileLockThreadSleepInMilliseconds);
                    e.ContinuationAction = DecoratorFaultContinuationAction.Retry;
                    return;
                }

                // When the alert is skipped, ContinuationAction is left as the args already held
                // it.
                if (ShouldSkipAlert(e))
                {
                    return;
                }

                DisplayFileLockedMessage(e);
                return;
            }
            else if (exception is HuxleyVersionException)
            {
                _logger.Warning("Wrong version error");
                _isCompanyFileLogoutInvoked = true;
                IsHandled = true;
                isHuxleyVersionException = true;
                DisplayVersionExceptionMethod();
            }
            else if (IsAccessInterruptedException(exception))
            {
                _logger.Warning("Access Interrupted Error");
                _isCompanyFileLogoutInvoked = true;
                IsHandled = true;
                ShowForceCompanyFileClose();
            }
            else if (exception is HuxleySessionTimeoutException)
            {
                _logger.Warning("Login session has timedout due to inactivity");
                _isCompanyFileLogoutInvoked = true;
                IsHandled = true;
                ShowSessionTimeOutException();
            }
            else if (exception is HuxleyApplicationException huxleyEx && huxleyEx.ExceptionCode == ExceptionCodes.DataSessionIsInReadOnlyMode)
            {
                isHuxleyApplicationException = true;
                IsHandled = true;
                HandleDataSessionReadOnly();
            }

            if (IsHandled)
            {
                // A version fault raises OnHuxleyVersionError unless the caller wants the form
                // closed on abort, in which case it logs out; read-only faults never log out; all
                // other handled faults force a logout.
                if (isHuxleyVersionException && !e.ForceCloseFormOnAbort)
                {
                    OnHuxleyVersionError();
                }
                else if (!isHuxleyApplicationException)
                {
                    _presenter.InvokeForceCompanyLogout();
                }

                // Any handled fault ends in Abort; unrecognised faults leave the args untouched
                // and IsHandled false.
                e.ContinuationAction = DecoratorFaultContinuationAction.Abort;
            }
        }

        private void DisplayFileLockedMessage(DecoratorFaultArgs e)
        {
            // Only a Retry answer retries; Cancel or any other result aborts.
            e.ContinuationAction = _messageBox.Show(MessageBoxAlertType.Information,
                Resources.Languages.FileLockedMessage, Resources.Languages.Generic_UnableToPerformThisAction,
                MessageBoxAlertButtons.RetryCancel) ==
                                   System.Windows.Forms.DialogResult.Retry
                ? DecoratorFaultContinuationAction.Retry
                : DecoratorFaultContinuationAction.Abort;
        }

        /// <summary>
        /// True only when the call ran on a background thread, the decorated type implements
        /// IValidator and the site name is one of the marked method names.
        /// </summary>
        public static bool ShouldSkipAlert(DecoratorFaultArgs e)
        {
            if (!e.CallWasOnBackgroundThread)
            {
                return false;
            }

            return typeof(IValidator).IsAssignableFrom(e.DecoratedType) && SkipAlertOnBackgroundThreadMethods.Contains(e.SiteName);
        }

        /// <summary>
        /// Sets the latch before asking the presenter to log out, so repeated calls log out once.
        /// </summary>
        public void Logout(string localCopyFileNameForOnlineCompanyFile)
        {
            if (_isCompanyFileLogoutInvoked)
            {
                return;
            }

            _isCompanyFileLogoutInvoked = true;
            _presenter.InvokeForceCompanyLogout(localCopyFileNameForOnlineCompanyFile);
        }

        /// <summary>
        /// Public so it can run outside HandleException; refreshes the active file before the
        /// message, then raises the event with true.
        /// </summary>
        public void HandleDataSessionReadOnly()
        {
            _logger.Warning("Failed to write data is the file is readonly");
            _presenter.RefreshActiveCompanyFile();
            _messageBox.Show(MessageBoxAlertType.Information, Resources.Languages.OnDecoratorFault_ReadOnly_ErrorMessage, Resources.Languages.CheckedInOutCompanyFile_OfflineFileReadOnly_Title, MessageBoxAlertButtons.Close, null, Resources.Languages.MessageBoxAlert_Close);
            OnDataSessionReadOnly(true);
        }

        /// <summary>
        /// Fault codes count only while a company file is active; a SqlException with Number 18456
        /// counts whether or not a file is active.
        /// </summary>
        private bool IsAccessInterruptedException(Exception exception)
        {
            var faultException = exception as FaultException;
            if (faultException?.Code != null && _presenter.ActiveCompanyFile != null)
            {
                if (faultException.Code.Name == FaultCodes.CompanyFileNotFound ||
                    faultException.Code.Name == FaultCodes.CompanyFileNotAvailableToUser ||
                    faultException.Code.Name == FaultCodes.CompanyFileIsRestoring ||
                    faultException.Code.Name == FaultCodes.CompanyFileIsUpgrading ||
                    faultException.Code.Name == FaultCodes.CompanyFileInBackup ||
                    faultException.Code.Name == FaultCodes.CompanyFileIsInMaintenance ||
                    faultException.Code.Name == FaultCodes.DataCenterOffline)
                {
                    return true;
                }
            }

            var sqlException = exception as SqlException;
            return sqlException != null && sqlException.Number == 18456;
        }

        private void ShowForceCompanyFileClose()
        {
            _messageBox.Show(MessageBoxAlertType.Information, Resources.Languages.OnDecoratorFault_ForceCompanyFileClose, Resources.Languages.OnDecoratorFault_ForceCompanyFileClose_Title, MessageBoxAlertButtons.Close, null, Resources.Languages.MessageBoxAlert_Close);
        }

        private void ShowSessionTimeOutException()
        {
            _messageBox.Show(MessageBoxAlertType.Information, Resources.Languages.OnDecoratorFault_UserSessionTimeout, Resources.Languages.OnDecoratorFault_UserSessionTimeout_Title, MessageBoxAlertButtons.Close, null, Resources.Languages.MessageBoxAlert_Close);
        }

        private void DisplayVersionExceptionMethod()
        {
            // The message is formatted with the Major and Minor parts of the version given at
            // construction.
            var message = string.Format(Resources.Languages.OnDecoratorFault_VersionException,
                            _version.Major, _version.Minor);

            _messageBox.Show(MessageBoxAlertType.Information, message, MessageBoxAlertButtons.Close);
        }
    }
}
