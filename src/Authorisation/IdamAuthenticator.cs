using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.OAuth;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Feature;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation
{
    /// <summary>
    /// Signs the user in to the cloud service through the browser and records the signed-in user on
    /// the UI context. When SSO is enabled, it asks before signing out another running copy that is
    /// signed in as a different user.
    /// </summary>
    public class IdamAuthenticator : IIdamAuthenticator
    {
        private readonly IIdamClient _idamClient;
        private readonly IUIContext _context;
        private readonly ICloudSignInHelper _cloudSignInHelper;
        private readonly IAuthenticationExceptionHandler _authenticationExceptionHandler;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public IdamAuthenticator(IIdamClient idamClient, IUIContext context)
            : this(idamClient, context, new CloudSignInHelper(context), new AuthenticationExceptionHandler(context, new OnlineCompanyFileHelper()))
        {

        }

        public IdamAuthenticator(IIdamClient idamClient, IUIContext context,
            ICloudSignInHelper cloudSignInHelper,
            IAuthenticationExceptionHandler authenticationExceptionHandler)
        {
            _idamClient = idamClient;
            _context = context;
            _cloudSignInHelper = cloudSignInHelper;
            _authenticationExceptionHandler = authenticationExceptionHandler;

            // The subscription is made once per instance and is never removed, so every
            // authenticator that is built adds its own logout handler to the shared publisher.
            UIContext.EventPublisher.GetEvent<ILogOutEvent>().Subscribe(publishEvent => _idamClient.Logout(publishEvent.RevokeWebSession, publishEvent.Source));
        }

        /// <summary>
        /// Tries to authenticate the user through the browser.
        /// If the user is already logged in, will always return a successful authentication result.
        /// If any other problems are encountered, returns a result featuring an error code which specifies what went wrong.
        /// </summary>
        private OAuthAuthenticationResult Authenticate(CompanyFileInformation companyFileInformation, string loginHint = null)
        {
            // Declared outside the try so the exception handler and the failed result can report
            // the user name, which stays null if Login itself threw.
            string userName = null;

            try
            {
                // The first argument is passed as true on both the synchronous and asynchronous
                // paths.
                userName = _idamClient.Login(true, loginHint);
                return ProcessAuthenticationResult(userName, companyFileInformation);
            }
            catch (OAuthException exception)
            {
                _authenticationExceptionHandler.Handle(exception, userName, companyFileInformation);
                return new OAuthAuthenticationResult(userName, false, exception.ErrorCode);
            }
            catch (Exception exception)
            {
                _authenticationExceptionHandler.Handle(exception, userName, companyFileInformation);
                return new OAuthAuthenticationResult(userName, false, OAuthErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Tries to authenticate the user through the browser asynchronously.
        /// If the user is already logged in, will always return a successful authentication result.
        /// If any other problems are encountered, returns a result featuring an error code which specifies what went wrong.
        /// </summary>
        private async Task<OAuthAuthenticationResult> AuthenticateAsync(CompanyFileInformation companyFileInformation, string loginHint = null, CancellationToken cancellationToken = default)
        {
            // Declared outside the try for the same reason as in Authenticate: the catch blocks
            // report whatever name was reached, or null.
            string userName = null;

            try
            {
                userName = await _idamClient.LoginAsync(true, loginHint, cancellationToken);
                return ProcessAuthenticationResult(userName, companyFileInformation);
            }
            catch (OAuthException exception)
            {
                _authenticationExceptionHandler.Handle(exception, userName, companyFileInformation);
                return new OAuthAuthenticationResult(userName, false, exception.ErrorCode);
            }
            catch (Exception exception)
            {
                _authenticationExceptionHandler.Handle(exception, userName, companyFileInformation);
                return new OAuthAuthenticationResult(userName, false, OAuthErrorCode.Unknown);
            }
        }

        private OAuthAuthenticationResult ProcessAuthenticationResult(string userName, CompanyFileInformation companyFileInformation)
        {
            // An empty name from the client counts as a failure with an Unknown code, and no login
            // or logout event is published.
            if (string.IsNullOrEmpty(userName))
                return new OAuthAuthenticationResult(null, false, OAuthErrorCode.Unknown);

            var isAuthenticated = _cloudSignInHelper.IsAuthenticated(userName, null, companyFileInformation);

            if (!isAuthenticated)
            {
                // The name is cleared so a rejected user is never returned as the result's user
                // name.
                userName = null;
                // Only publish logout event on authentication failures when SSO is disabled.
                if (SsoServices.IsSsoFlowEnabled())
                {
                    UIContext.EventPublisher.Publish(new ForceCompanyLogoutEvent(source: "IdamAuthenticator.ProcessAuthenticationResult.AuthenticationFailed"));
                }
                else
                {
                    UIContext.EventPublisher.Publish(new LogOutEvent(false, source: "IdamAuthenticator.ProcessAuthenticationResult.AuthenticationFailed"));
                }
            }
            else
            {
                UIContext.EventPublisher.Publish(new LogInEvent(userName));
            }

            // A rejected user still gets ErrorCode Success, because the browser login finished.
            // Callers must check IsAuthenticated, not the error code.
            return new OAuthAuthenticationResult(userName, isAuthenticated, OAuthErrorCode.Success);
        }

        /// <summary>
        /// Attempts to login using whatever means are available (cached refresh tokens, etc), or exits the application if unsuccessful.
        /// </summary>
        public bool LogIn(CompanyFileInformation companyFileInfo)
        {
            // Returns early so that a copy that is already signed in never opens the browser
            // again.
            if (_context.LoggedIntoCloud)
                return _context.LoggedIntoCloud;

            return IsAuthenticated(companyFileInfo);
        }

        /// <summary>
        /// Attempts to login using whatever means are available (cached refresh tokens, etc), or exits the application if unsuccessful.
        /// </summary>
        public async Task<bool> LogInAsync(CompanyFileInformation companyFileInfo, CancellationToken cancellationToken = default)
        {
            if (_context.LoggedIntoCloud)
                return _context.LoggedIntoCloud;

            var result = await IsAuthenticatedAsync(companyFileInfo, null, cancellationToken);
            return result;
        }

        private bool IsAuthenticated(CompanyFileInformation companyFileInfo, string loginHint = null)
        {
            var authenticationResult = Authenticate(companyFileInfo, loginHint);
            _logger.Information($"[UserSwitch] Authentication result: IsAuthenticated={authenticationResult.IsAuthenticated}, UserName='{authenticationResult.UserName}'");

            var result = CheckAndSignOutOtherInstanceIfNeeded(authenticationResult);
            return result;
        }

        private async Task<bool> IsAuthenticatedAsync(CompanyFileInformation companyFileInfo, string loginHint = null, CancellationToken cancellationToken = default)
        {
            var authenticationResult = await AuthenticateAsync(companyFileInfo, loginHint, cancellationToken);
            _logger.Information($"[UserSwitch] Authentication result: IsAuthenticated={authenticationResult.IsAuthenticated}, UserName='{authenticationResult.UserName}'");

            var result = CheckAndSignOutOtherInstanceIfNeeded(authenticationResult);
            return result;
        }

        private bool CheckAndSignOutOtherInstanceIfNeeded(OAuthAuthenticationResult authenticationResult)
        {
            // A failed attempt leaves the context as it was and returns the existing cloud state,
            // which may still be true from an earlier login.
            if (!authenticationResult.IsAuthenticated)
                return _context.LoggedIntoCloud;

            // Check if a different user is logged in to another instance (only when SSO is enabled)
            bool isSsoEnabled = false;
            // If the SSO state cannot be read, the multi-user check is skipped rather than
            // blocking the login.
            try
            {
                isSsoEnabled = SsoServices.IsSsoFlowEnabled();
            }
            catch (Exception ex)
            {
                _logger.Warning($"[UserSwitch] Could not determine SSO state, skipping multi-user instance check: {ex.Message}");
            }

            if (isSsoEnabled)
            {
                _logger.Information($"[UserSwitch] Checking if user switch dialog should be shown for user '{authenticationResult.UserName}'");

                var shouldShowDialog = ShouldShowUserSwitchDialog(authenticationResult.UserName);
                _logger.Information($"[UserSwitch] ShouldShowUserSwitchDialog returned: {shouldShowDialog}");

                if (shouldShowDialog)
                {
                    _logger.Information($"[UserSwitch] Showing user switch confirmation dialog");
                    var confirmationResult = ShowUserSwitchConfirmationDialog();
                    _logger.Information($"[UserSwitch] Dialog result: {confirmationResult}");

                    // Only an explicit Yes signs out the other copies. Any other result, including
                    // closing the dialog, ends this process with exit code 0.
                    if (confirmationResult == DialogResult.Yes)
                    {
                        // User confirmed - sign out the other instances, then continue
                        using (var currentProcess = Process.GetCurrentProcess())
                        {
                            var detector = new UserSwitchDetector(currentProcess.MainWindowHandle);
                            detector.SignOutOtherInstances("SIGN_OUT");
                        }
                    }
                    else
                    {
                        // User cancelled - terminate this instance
                        Environment.Exit(0);
                        // Reached only if Environment.Exit returns, which it normally does not.
                        return false;
                    }
                }
                else
                {
                    _logger.Information($"[UserSwitch] No user conflict detected, proceeding normally");
                }
            }
            else
            {
                _logger.Information($"[UserSwitch] SSO flow is not enabled, skipping multi-user instance check");
            }

            // Set only after the user-switch decision, so a cancelled switch never marks this copy
            // as signed in.
            _context.LoggedIntoCloud = true;
            _context.CloudContext.LoggedInMyUsername = authenticationResult.UserName;
            return _context.LoggedIntoCloud;
        }

        /// <summary>
        /// Checks if another instance with a different user is already authenticated (SSO only).
        /// Called after authentication completes to show the user switch confirmation dialog.
        /// </summary>
        private static bool ShouldShowUserSwitchDialog(string newUsername)
        {
            try
            {
                _logger.Information($"[UserSwitch] ShouldShowUserSwitchDialog called with newUsername='{newUsername}'");

                using (var currentProcess = Process.GetCurrentProcess())
                {
                    var currentWindowHandle = currentProcess.MainWindowHandle;
                    _logger.Information($"[UserSwitch] Current process: PID={currentProcess.Id}, Name='{currentProcess.ProcessName}', MainWindowHandle={currentWindowHandle}");

                    // With no main window yet, the detector cannot be built, so no conflict is
                    // reported and the login goes ahead without a prompt.
                    if (currentWindowHandle == IntPtr.Zero)
                    {
                        _logger.Warning($"[UserSwitch] Main window handle is zero, cannot check for user switch");
                        return false;
                    }

                    var detector = new UserSwitchDetector(currentWindowHandle);
                    var hasDifferentUser = detector.HasDifferentUserInOtherInstance(newUsername);
                    _logger.Information($"[UserSwitch] HasDifferentUserInOtherInstance returned: {hasDifferentUser}");

                    return hasDifferentUser;
                }
            }
            catch (Exception ex)
            {
                // Any detector failure is logged and treated as no conflict, so a detection error
                // never blocks sign-in.
                _logger.ErrorException($"[UserSwitch] Error checking for user switch", ex);
                return false;
            }
        }

        private static DialogResult ShowUserSwitchConfirmationDialog()
        {
            var title = Languages.UserSwitchDialog_Title;
            var message = Languages.UserSwitchDialog_Message;

            var yesButtonText = Languages.UserSwitchDialog_Yes;
            var noButtonText = Languages.UserSwitchDialog_No;

            // Yes is the default button and No is the cancel button, so Escape maps to No, and No
            // exits the application.
            var buttons = new System.Collections.Generic.List<ModalDialogButton>
            {
                new ModalDialogButton { Text = yesButtonText, DialogResult = DialogResult.Yes, IsDefaultButton = true },
                new ModalDialogButton { Text = noButtonText, DialogResult = DialogResult.No, IsCancelButton = true }
            };

            var body = new System.Collections.Generic.List<BodyItem> { new BodyItem { Paragraph = message } };

            return XMessageBox.ShowDialog(title, body, buttons);
        }

        /// <summary>
        /// Attempts to retrieve your authentication token from the Idam Client.
        /// </summary>
        public string GetTokenInfo(string username)
        {
            var tokenInformation = GetTokenInformation(username);
            // Returns null when the token lookup failed or when any part of the token chain is
            // missing.
            return tokenInformation?.AccessToken?.SessionToken;
        }

        private ITokenInfo GetTokenInformation(string username)
        {
            try
            {
                return _idamClient.GetTokenInfo();
            }
            catch (Exception ex)
            {
                _authenticationExceptionHandler.Handle(ex, username, null);
                return null;
            }
        }

        /// <summary>
        /// Attempts to login using whatever means are available (cached refresh tokens, etc), or exits the application if unsuccessful. 
        /// </summary>
        public string LogInAndGetAuthToken(CompanyFileInformation companyFileInfo)
        {
            // Returns an empty string, not null, when login fails. GetTokenInfo can still return
            // null after a successful login.
            return LogIn(companyFileInfo) ? GetTokenInfo(_context.CloudContext.LoggedInMyUsername) : string.Empty;
        }

        /// <summary>
        /// Notify the user that their log in state has changed. Normally this is when a cached refresh token fails to acquire a set of fresh tokens.
        /// </summary>
        /// <param name="loginHint">Override and populate the username field for the User in the login form</param>
        public bool ReAuthenticate(string loginHint = null)
        {
            // The current token is read before authenticating, so the earlier user's id is still
            // known if the user then picks a different account.
            var tokenInfo = GetTokenInformation(loginHint);

            // Authenticate the user as normal
            var authenticationResult = Authenticate(null, loginHint);

            // Something went wrong and the user could not log in. If this is because they logged in to a different account,
            // then clear all user-tokens beside the one which they choose to log in with. 
            if (authenticationResult.ErrorCode == OAuthErrorCode.OtherAccountsLoginAttempted && tokenInfo != null)
            {
                // Keeps only the tokens of the user who was signed in before this call. The tokens
                // of the other account that was just tried are cleared.
                _idamClient.ClearUserTokensExcept(tokenInfo.UserId);
            }

            return authenticationResult.IsAuthenticated;
        }

        /// <inheritdoc cref="IdamClient.EndSession"/>
        public void EndSession()
        {
            _idamClient.EndSession();
        }

        /// <inheritdoc cref="IdamClient.CancelPendingLogin"/>
        public void CancelPendingLogin()
        {
            _idamClient.CancelPendingLogin();
        }
    }

    /// <summary>
    /// Immutable outcome of one browser login attempt. UserName is null whenever IsAuthenticated is
    /// false after processing.
    /// </summary>
    public class OAuthAuthenticationResult
    {
        public string UserName { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public OAuthErrorCode ErrorCode { get; private set; }

        public OAuthAuthenticationResult(string userName, bool isAuthenticated, OAuthErrorCode errorCode = OAuthErrorCode.Unknown)
        {
            UserName = userName;
            IsAuthenticated = isAuthenticated;
            ErrorCode = errorCode;
        }
    }
}
