/*
 * Drives the lock screen: it builds sign-in and tooltip text from the logged-in user name, locks
 * the session by hiding report windows and ending the authenticator session, and handles logging
 * back in, logging in as a different user and exiting. Logging back in re-authenticates the same
 * user and restores hidden report windows and modals. The other two choices close all forms except
 * those given, and close the active company file when that succeeds. Each of these actions sends a
 * telemetry event built from a lazily created metrics collection. The authenticator, report
 * wrapper and telemetry tracker come from EntInfo parameter slots 0, 1 and 2 and are cached in
 * fields after first use.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.LockScreen
{
    public class LockScreenController : BaseController
    {
        private const int MaxUserNameLength = 15;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private IIdamAuthenticator _idamAuthenticator;
        private IReportFactoryWrapper _reportFactoryWrapper;
        private ITelemetryTracker _telemetryTracker;
        private Lazy<VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics.TrackableMetricsCollection> _metrics;
        public string InfoText => Languages.LockScreen_InfoText;

        public string SignInText => SetSignInText(UserName);

        public string ToolTipText => SetToolTipText(UserName);

        public string UserName => Context?.CloudContext?.LoggedInMyUsername;


        public LockScreenController()
        {
            // The collection is created on the first use of _metrics.Value, so TelemetryTracker
            // and Context are read then, not during construction.
            _metrics = new Lazy<VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics.TrackableMetricsCollection>(() => TelemetryTracker.CreateCollection(Context));
        }

        /// <summary>
        /// The assignment caches the parameter in its field; a null result is looked up again on
        /// the next access. The same holds for the two properties below.
        /// </summary>
        public IIdamAuthenticator IdamAuthenticator => _idamAuthenticator = _idamAuthenticator ?? EntInfo.GetParameter<IIdamAuthenticator>(0);

        public IReportFactoryWrapper ReportFactoryWrapper => _reportFactoryWrapper = _reportFactoryWrapper ?? EntInfo.GetParameter<IReportFactoryWrapper>(1);

        public ITelemetryTracker TelemetryTracker => _telemetryTracker = _telemetryTracker ?? EntInfo.GetParameter<ITelemetryTracker>(2);

        public bool ReAuthenticate()
        {
            // A missing authenticator counts as a failed re-authentication instead of throwing.
            var isAuthenticated = IdamAuthenticator?.ReAuthenticate(UserName)??false;
            if (isAuthenticated)
            {
                // Report windows and modals hidden while locked are shown again only after a
                // successful sign-in.
                ReportFactoryWrapper.ShowWindows();
                Presenter.ShowHiddenModals();
            }
            // Sent for both outcomes, with the result recorded as Successful or Unsuccessful.
            TelemetryTracker.Send(_metrics.Value
                                          .IncludeClick(LockScreenButton.LogBackIn)
                                          .IncludeReAuthenticateResult(isAuthenticated
                                                                           ? LockScreenAuthenticationResult.Successful
                                                                           : LockScreenAuthenticationResult.Unsuccessful)
                                          .BuildLockScreen("ClickLockScreenButton"));
            return isAuthenticated;
        }

        /// <summary>
        /// Closes the current user and ask for a new one
        /// </summary>
        /// <param name="forms">any forms that should not cause a block when closing</param>
        /// <returns></returns>
        public bool CanLogout(params Form[] forms)
        {
            TelemetryTracker.Send(_metrics.Value
                                          .IncludeClick(LockScreenButton.LogInAsDifferentUser)
                                          .BuildLockScreen("ClickLockScreenButton"));
            var lockScreenForm = Presenter.GetOpenFormOfType(UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN);
            if (lockScreenForm != null)
            {
                // The lock screen form is added to the exceptions so it stays open while the other
                // forms close.
                forms = forms.Append((Form)lockScreenForm).ToArray();
            }
            return CloseAllFormsExcept(forms);
        }

        public void HideAllModalsExcept(params Form[] forms)
        {
            Presenter.HideAllModalsExcept(forms);
        }

        /// <summary>
        /// Close up the entire session and exit AccountRight
        /// </summary>
        /// <param name="forms">any forms that should not cause a block when closing</param>
        /// <returns></returns>
        public bool CanExit(params Form[] forms)
        {
            TelemetryTracker.Send(_metrics.Value
                                          .IncludeClick(LockScreenButton.ExitAccountRight)
                                          .BuildLockScreen("ClickLockScreenButton"));
            return CloseAllFormsExcept(forms);
        }

        public bool CloseAllFormsExcept(params Form[] forms)
        {
            // Confirmation messages and report windows are dealt with before the forms close, and
            // these steps are not undone if closing the forms fails.
            Presenter.HideConfirmationMessageOnOpenWindows();
            CloseReportsWindowsIfAny();
            try
            {
                var task = Presenter.CloseAllFormsExcept(forms);

                task.Wait(10000);

                // The active company file is closed only when the forms closed; any exception,
                // including one surfacing through task.Result, makes the method return false.
                if (task.Result && Presenter.ActiveCompanyFile != null)
                {
                    Presenter.ActiveCompanyFile.Close(false);
                }

                return task.Result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void LockSession()
        {
            TelemetryTracker.Send(_metrics.Value
                                          .IncludeActiveForm(Presenter.GetActiveFormName())
                                          .BuildLockScreen("ShowLockScreen"));
            // Report windows are hidden rather than closed, so ReAuthenticate can show them again.
            HideReportsWindowsIfAny();
            IdamAuthenticator?.EndSession();
        }

        private bool IsReportWindowsOpen()
        {
            return ReportFactoryWrapper.GetCurrentlyOpenedWindowsCount() > 0;
        }

        private void CloseReportsWindowsIfAny()
        {
            if (IsReportWindowsOpen())
            {
                ReportFactoryWrapper.CloseWindows();
            }
        }

        private void HideReportsWindowsIfAny()
        {
            if (IsReportWindowsOpen())
            {
                ReportFactoryWrapper.HideWindows();
            }
        }

        private string SetSignInText(string userName)
        {
            // A null user name gives the generic sign-in text; otherwise the name is truncated
            // with "..." to MaxUserNameLength (15), while the tooltip below keeps the full name.
            return userName != null ? string.Format(Languages.LockScreen_SignInUsing, userName.Truncate(MaxUserNameLength, "...")) : Languages.LockScreen_SignIn;
        }

        private string SetToolTipText(string userName)
        {
            return userName != null ? string.Format(Languages.LockScreen_SignInUsing_Hover, userName) : Languages.LockScreen_SignIn_Hover;
        }
    }
}
