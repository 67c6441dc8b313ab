/*
 * When a company file is opened, decides whether the user may keep working and which licensing
 * message or dialog to show. Check tries a fixed order of cases: checked-in/out read-only, sample
 * and tutorial files, user-chosen or inactive read-only, just-migrated files, the transaction
 * limit, activated files, and otherwise activation. Check returns true to let the file open and
 * false when a dialog was cancelled or making the file read-only failed. For activated files,
 * confirmation is first tried online through the licence service, and HandleFailedConfirmation
 * decides whether a failure is shown and whether the caller still needs the confirmation wizard.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Security.Licensing;
using VALNEVIK.Huxley.Utilities.Configuration;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class CompanyFileActivationChecker : ICompanyFileActivationChecker
    {
        private readonly IUIViewPresenter _uiViewPresenter;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly string _companyFileDisplayName;
        private readonly IUICompanyFileLicence _companyFileLicence;
        private readonly ILicenceService _licenceService;
        private readonly IUICompanyPreferences _preferences;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// No confirmation dialog or automatic confirmation happens until the remaining time is 14
        /// days or less.
        /// </summary>
        public static readonly TimeSpan FileConfirmationPromptDays = TimeSpan.FromDays(14);
        /// <summary>
        /// Within this window, entitlement failures during automatic confirmation are shown to the
        /// user instead of only logged.
        /// </summary>
        public static readonly TimeSpan FileAutoConfirmationFailureNonSilentDays = TimeSpan.FromDays(7);

        public CompanyFileActivationChecker(IUICompanyFileLicence companyFileLicence, IUIViewPresenter uiViewPresenter, IMessageBoxAlert messageBoxAlert, string companyFileDisplayName, ILicenceService licenceService, IUICompanyPreferences preferences)
        {
            _companyFileLicence = companyFileLicence;
            _uiViewPresenter = uiViewPresenter;
            _messageBoxAlert = messageBoxAlert;
            _companyFileDisplayName = companyFileDisplayName;
            _licenceService = licenceService;
            _preferences = preferences;
        }

        public bool Check()
        {
            // Used instead of the licence's remaining time for just-migrated files and files over
            // the transaction limit. A value below zero makes CheckConfirmation offer ConfirmOnly
            // and ShowActivationWizard offer ReadOnlyOnly.
            var planDays = DateUtility.GetNegativeTimeSpan(1);
            var trialDays = _companyFileLicence.TimeRemaining;
            var isTemporaryFile = _companyFileLicence.IsSampleFile || _companyFileLicence.IsTutorialFile;

            // Tested first, so a checked-in/out read-only file gets only this message and skips
            // every licensing prompt below.
            if (_companyFileLicence.CheckedInOutReadOnly)
            {
                ShowCheckedInOutReadOnlyMessage();
                return true;
            }

            // Sample and tutorial files return true from this block unless marking the file
            // read-only fails.
            if (isTemporaryFile)
            {
                if (_companyFileLicence.IsTutorialFile)
                {
                    ((ICompanyFileChecker)new IsTutorialCompanyFileActivationChecker()).Check(_companyFileLicence, MarkFileReadOnly, _messageBoxAlert);
                }
                else if (trialDays < TimeSpan.Zero || _companyFileLicence.HasExceededTransactionsLimit)
                {
                    // If the user already chose read-only, the file is not marked again. On
                    // failure MarkFileReadOnly has already shown the error, so this only returns
                    // false.
                    if (!_companyFileLicence.UserSelectedReadOnly)
                    {
                        if(!MarkFileReadOnly())
                        {
                            return false;
                        }
                    }

                    if (_companyFileLicence.HasExceededTransactionsLimit)
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.CompanyFileActivationChecker_TransactionLimitReached);
                        _logger.Error("Sample file transaction limit exceeded.");
                    }
                    else
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Error, string.Format(Languages.CompanyFileActivationChecker_SampeFileExpired, _companyFileDisplayName, _companyFileLicence.IsSampleFile ? "sample" : "tutorial"));
                        _logger.Error("Sample file has expired.");
                    }
                }

                return true;
            }

            // Read-only and inactive registrations get the summary dialog and open without
            // activation or confirmation checks.
            if (_companyFileLicence.UserSelectedReadOnly || _companyFileLicence.RegistrationIsInactive)
            {
                _uiViewPresenter.ShowUIViewDialog(UIViewType.FileApplication_ReadOnlyLicensingSummary);
                return true;
            }

            // Goes to confirmation with planDays rather than trialDays, so the prompt is shown
            // with the option matching that value.
            if (_companyFileLicence.IsCompanyFileJustMigrated)
            {
                return CheckConfirmation(planDays);
            }

            // The error is shown first, and then the wizard follows, which offers only read-only
            // when planDays is below zero.
            if (_companyFileLicence.HasExceededTransactionsLimit)
            {
                _messageBoxAlert.ShowErrorMessage(Languages.CompanyFileActivationChecker_TransactionLimitReached);
                return ShowActivationWizard(planDays);
            }

            if (_companyFileLicence.IsActivated)
            {
                // A true result means confirmation succeeded or its failure was already dealt
                // with, so no wizard is needed.
                if(IsAutoConfirmationHandled())
                {
                    return true;
                }

                return CheckConfirmation(trialDays); // determine if need to confirm
            }

            // Reached only when the file is not activated: the wizard's options depend on the
            // trial time left.
            return ShowActivationWizard(trialDays);
        }

        private void ShowCheckedInOutReadOnlyMessage()
        {
            // The active file's online flag picks both the title and the text, so the two always
            // match.
            var isOnline = _uiViewPresenter.ActiveCompanyFile.IsOnlineFile;
            var title = isOnline
                ? Languages.CheckedInOutCompanyFile_OnlineFileCheckedOut_Title
                : Languages.CheckedInOutCompanyFile_OfflineFileReadOnly_Title;
            var message = isOnline
                ? Languages.CheckedInOutCompanyFile_OnlineFileCheckedOut
                : Languages.CheckedInOutCompanyFile_OfflineFileReadOnly;

            _messageBoxAlert.Show(MessageBoxAlertType.Message, message, title, MessageBoxAlertButtons.Close, null, Languages.MessageBoxAlert_Close);
        }

        /// <summary>
        /// Returns false and shows the exception text on failure. Check calls it directly and also
        /// passes it as a callback to the tutorial-file checker.
        /// </summary>
        private bool MarkFileReadOnly()
        {
            try
            {
                _licenceService.MakeFileReadOnly();
                _logger.Information("Successfully made file readonly.");
                return true;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Failed to make file readonly.", ex);
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.ActivationWizard_MarkAsReadOnlyFailed + ex.Message);
                return false;
            }
        }

        private bool ShowActivationWizard(TimeSpan timeRemaining)
        {
            // Example: 0 or less gives ReadOnlyOnly; 3.5 days gives ActivateLaterOnly, and the
            // later message shows Math.Floor(3.5) = 3 days.
            var activateLaterOption = timeRemaining <= TimeSpan.Zero
                                       ? ActivateLaterOptions.ReadOnlyOnly
                                       : ActivateLaterOptions.ActivateLaterOnly;

            var returnResult = _uiViewPresenter.ShowUIViewDialog(UIViewType.FileApplication_ActivationWizard, new EntityInfo(null, null, activateLaterOption, _companyFileLicence));
            // A null dialog result is treated as Cancel, so closing the dialog without a choice
            // blocks opening.
            var result = returnResult != null ? (ActivationOptions)returnResult : ActivationOptions.Cancel;

            // Activate-later is accepted only when it was the offered option, and the user is told
            // how many whole days remain.
            if (activateLaterOption != ActivateLaterOptions.ReadOnlyOnly && result == ActivationOptions.ActivateLater)
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Message, string.Format(Languages.CompanyFileActivationChecker_ActivateLaterMessage, Math.Floor(timeRemaining.TotalDays)));
                return true;
            }

            return result != ActivationOptions.Cancel;
        }

        private bool CheckConfirmation(TimeSpan numberOfDaysRemaining)
        {
            // Example: 20 days returns true without a dialog; 10 days or exactly zero gives
            // ConfirmLaterOnly; minus one day gives ConfirmOnly.
            var confirmLaterOption = numberOfDaysRemaining >= TimeSpan.Zero
                                         ? ConfirmLaterOptions.ConfirmLaterOnly
                                         : ConfirmLaterOptions.ConfirmOnly;

            // The comparison is strict, so exactly 14 days remaining still shows the dialog.
            if (numberOfDaysRemaining > FileConfirmationPromptDays) return true;

            var returnResult = _uiViewPresenter.ShowUIViewDialog(UIViewType.FileApplication_ConfirmationWizard, new EntityInfo(null, null, confirmLaterOption, _companyFileLicence));
            var result = returnResult != null ? (ConfirmationOptions)returnResult : ConfirmationOptions.Cancel;

            return result != ConfirmationOptions.Cancel;
        }

        /// <summary>
        /// Returns false when confirmation was not attempted because the file cannot be confirmed,
        /// online confirmation is off in preferences, or more than 14 days remain. It also returns
        /// false when an expired file's failure still needs the wizard. Otherwise it returns true.
        /// </summary>
        internal bool IsAutoConfirmationHandled()
        {
            if (!_companyFileLicence.CanBeConfirmed || !_preferences.ConfirmOnline
                || _companyFileLicence.TimeRemaining > CompanyFileActivationChecker.FileConfirmationPromptDays)
            {
                return false;
            }

            try
            {
                // Only HuxleyActivationException is caught here, so any other exception from
                // Confirm passes up through Check.
                _licenceService.Confirm();
            }
            catch (HuxleyActivationException ex)
            {
                // Time remaining is negative. Has passed the trial period. 
                if (_companyFileLicence.ActualTimeRemaining.Ticks < 0)
                {
                    // Return whether we went MakeRO. If HandleFailedConfirmation returns true means we may have went MakeRO.
                    return HandleFailedConfirmation(ex) && !_companyFileLicence.ReadOnlyStatus.HasFlag(ReadOnlyStatus.MadeReadOnly); // if file is already read-only, no need to re-show read-only wizard
                }

                // While time remains, a failed confirmation never blocks the user: the handler may
                // show an error, but the result is ignored and true is returned.
                _logger.Information(string.Format("Unsuccessful confirmation before next check (ignored) - {0}", _companyFileLicence.DataFileGuid));
                HandleFailedConfirmation(ex);
                return true;
            }

            _logger.Information("Successful confirmation.");
            return true;
        }

        /// <summary>
        /// Returns false when the failure was shown to the user, or when the code is
        /// TokenRevokedOffline, which is only logged. Returns true for every other code. An
        /// entitlement failure with more than 7 days left falls through to the final logged-only
        /// case.
        /// </summary>
        private bool HandleFailedConfirmation(HuxleyActivationException ex)
        {
            // Both conditions are needed: the same entitlement code outside the 7-day window is
            // only logged.
            if (ex.ExceptionCode == ExceptionCodes.EntitlementProcessingException && _companyFileLicence.TimeRemaining <= FileAutoConfirmationFailureNonSilentDays)
            {
                _logger.ErrorException("Entitlement exception within non-silent period.", ex);
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.LicenceConfirmation_AutomaticConfirmationFailure);
                return false;
            }

            if (ex.ExceptionCode == ExceptionCodes.TokenProvisionFailed)
            {
                _logger.ErrorException("Connection failed during confirmation.", ex);
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.LicenceConfirmation_AutomaticConfirmationFailureNonSilentPeriod);
                return false;
            }

            // This code is logged but no message box is shown.
            if (ex.ExceptionCode == ExceptionCodes.TokenRevokedOffline)
            {
                _logger.ErrorException("Connection failed during confirmation.", ex);
                return false;
            }

            _logger.ErrorException("Confirmation exception occurred.", ex);
            return true;
        }
    }
}
