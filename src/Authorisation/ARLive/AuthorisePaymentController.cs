/*
 * Drives a two-step authorisation dialog. The user first signs in with user name and password, and
 * the resulting session token is handed to an authorisation processor. The user then enters a
 * code, which the processor verifies. Progress is held in CurrentState, whose change notifications
 * drive IsLoginRequired and IsPendingAuthorisationCode. OAuth settings and the processor are read
 * lazily from entity info parameters 0 and 1, and every action runs through one exception wrapper
 * that shows a wait cursor and turns known failures into message boxes.
 */
using System;
using System.Linq.Expressions;
using AR.Common.oAuth;

using VALNEVIK.ARLive.Dynamic;

using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Base.FormAttributes;
using VALNEVIK.Huxley.UI.API.Interfaces.Command;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.ModelProperties;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using VALNEVIK.Huxley.Utilities.Reflection;
namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    public class AuthorisePaymentController
        : BaseControllerBusinessObject<IAuthorisePayment, UIAuthorisePayment>
    {
        #region States

        /// <summary>
        /// The backing field starts at LoginRequired because that is the first member and so the
        /// enum's default value.
        /// </summary>
        public enum AuthorisationState
        {
            LoginRequired,
            PendingAuthorisationCode,
            Authorised
        }

        #endregion

        #region Private Fields

        private readonly IMessageBoxAlert _messageBoxAlert;

        private IAuthorisationProcessor _authorisationProcessor;
        private IOAuthSettings _ioAuthSettings;
        private IValnevikOAuthClient _valnevikOAuthClient;
        private IValnevikPortalSettingsHelper _portalSettingsHelper;
        private IBrowserUtility _browserUtility;
        private AuthorisationState _currentState;

        #endregion

        #region Construction

        /// <summary>
        /// Passing nulls means the client, portal helper, processor and browser utility are each
        /// looked up or created lazily on first use.
        /// </summary>
        public AuthorisePaymentController() :
            this(new MessageBoxAlert(), null, null, null, null)
        {
        }

        internal AuthorisePaymentController(
            IMessageBoxAlert messageBoxAlert,
            IValnevikOAuthClient valnevikOAuthClient,
            IValnevikPortalSettingsHelper portalSettingsHelper,
            IAuthorisationProcessor authorisationProcessor,
            IBrowserUtility browserUtility)
        {
            _messageBoxAlert = messageBoxAlert;
            _valnevikOAuthClient = valnevikOAuthClient;
            _portalSettingsHelper = portalSettingsHelper;
            _authorisationProcessor = authorisationProcessor;
            _browserUtility = browserUtility;
        }

        #endregion
        #region Override Methods

        public override IAuthorisePayment GetDataObject()
        {
            return ARLiveDynamicType<IAuthorisePayment>.NewInstance();
        }

        #endregion
        #region Business Rules

        protected bool IsUserNameProvided
        {
            get
            {
                return !string.IsNullOrWhiteSpace(DataRecord.UserName);
            }
        }

        protected bool IsPasswordProvided
        {
            get
            {
                return !string.IsNullOrWhiteSpace(DataRecord.Password);
            }
        }

        /// <summary>
        /// Both fields need non-whitespace text; OnDataRecordChanged re-raises this property when
        /// either field changes.
        /// </summary>
        public bool IsLoginEnabled
        {
            get
            {
                return IsUserNameProvided && IsPasswordProvided;
            }
        }

        protected bool IsCodeProvided
        {
            get
            {
                return !string.IsNullOrWhiteSpace(DataRecord.AuthorisationCode);
            }
        }

        public bool IsAuthorisationEnabled
        {
            get
            {
                return IsCodeProvided;
            }
        }

        public AuthorisationState CurrentState
        {
            get
            {
                return _currentState;
            }
            protected set
            {
                // Raises a notification only on a real change, so setting the same state twice
                // does not refresh bound views.
                if (_currentState != value)
                {
                    _currentState = value;
                    InvokePropertyChanged(this, ObjectDescriber.GetName(() => CurrentState));
                }
            }
        }

        [DependsOn("CurrentState")]
        public bool IsLoginRequired
        {
            get
            {
                return CurrentState == AuthorisationState.LoginRequired;
            }
        }

        [DependsOn("CurrentState")]
        public bool IsPendingAuthorisationCode
        {
            get
            {
                return CurrentState == AuthorisationState.PendingAuthorisationCode;
            }
        }

        #endregion
        #region Business Actions

        /// <summary>
        /// Any failure to open the reset URL for the current compliance region is shown as an error
        /// instead of propagating.
        /// </summary>
        public void LaunchForgottenPasswordUrl()
        {
            try
            {
                PortalSettingsHelper.LaunchWebBrowser(ComplianceRegion, c => c.CloudResetPasswordUrl);
            }
            catch (Exception)
            {
                _messageBoxAlert.ShowErrorMessage(Resources.Languages.OAuthLogin_CantLoadPasswordResetUrl);
            }
        }

        /// <summary>
        /// Returns false when the wrapper handled a failure. The state moves to
        /// PendingAuthorisationCode only after the sign-in succeeds and the processor accepts the
        /// session token string.
        /// </summary>
        public bool AuthenticateUser()
        {
            return PerformActionWithDefaultExceptionHandler(
                () =>
                {
                    var sessionToken = ValnevikOAuthClient.AuthenticateUser(DataRecord.UserName, DataRecord.Password);

                    AuthorisationProcessor.BeginAuthorisation(sessionToken.SessionToken);
                    CurrentState = AuthorisationState.PendingAuthorisationCode;

                    return true;
                });
        }

        /// <summary>
        /// If verification throws, the state is not set to Authorised, so the user can retry or ask
        /// for the code again.
        /// </summary>
        public bool Authorise()
        {
            return PerformActionWithDefaultExceptionHandler(
                () =>
                {
                    AuthorisationProcessor.VerifyAuthorisationCode(DataRecord.AuthorisationCode);
                    CurrentState = AuthorisationState.Authorised;

                    return true;
                });
        }

        /// <summary>
        /// Sets the state back to PendingAuthorisationCode. The wrapper's result is discarded, so a
        /// handled failure reaches the caller only through any message box shown.
        /// </summary>
        public void ResendCode()
        {
            PerformActionWithDefaultExceptionHandler(
                () =>
                {
                    AuthorisationProcessor.ResendAuthorisationCode();
                    CurrentState = AuthorisationState.PendingAuthorisationCode;
                    return true;
                });
        }

        #endregion

        #region Change Handlers
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);
            // Only changes on this controller's own data record are passed on; changes on other
            // model objects stop here.
            if (e.ChangedObject.Equals(DataRecord))
            {
                OnDataRecordChanged(e.PropertyName);
            }
        }

        private void OnDataRecordChanged(string propertyName)
        {
            if (propertyName == ObjectDescriber.GetName(() => DataRecord.UserName) ||
                propertyName == ObjectDescriber.GetName(() => DataRecord.Password))
            {
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsLoginEnabled));
            }

            // Editing the code re-raises IsAuthorisationEnabled so that bound controls follow the
            // text.
            if (propertyName == ObjectDescriber.GetName(() => DataRecord.AuthorisationCode))
            {
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsAuthorisationEnabled));
            }
        }

        #endregion
        #region Exception Handling

        /// <summary>
        /// The wait cursor is always restored in the finally block. Returns true from the action,
        /// or false when the failure was shown to the user or accepted by DefaultExceptionHandler;
        /// otherwise the exception propagates.
        /// </summary>
        protected override bool PerformActionWithDefaultExceptionHandler(Func<bool> action)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                return action.Invoke();
            }
            catch (OAuthException e)
            {
                // Wrong credentials are shown directly and reported as false, which leaves the
                // state on the login step.
                if (e.ErrorCode == OAuthErrorCode.InvalidUserCredentials)
                {
                    _messageBoxAlert.ShowErrorMessage(Resources.Languages.OauthLogin_InvalidUserCredentials);
                    return false;
                }
                    
                // Other OAuth failures become a security exception. PasswordExpired keeps its own
                // code, and every other error code is reported as an expired access token.
                var exception = new HuxleySecurityException(
                    e.ErrorCode == OAuthErrorCode.PasswordExpired
                        ? ExceptionCodes.PasswordExpired
                        : ExceptionCodes.AccessTokenExpired, e);
                // The default handler gets the first chance; if it is absent or returns false, the
                // wrapped security exception is thrown instead of the original OAuth exception.
                if (DefaultExceptionHandler != null && DefaultExceptionHandler(exception))
                {
                    return false;
                }

                throw exception;
            }
            catch (Exception ex)
            {
                // Three specific application exception codes are shown as warning boxes with
                // matching titles and reported as false, without consulting the default handler.
                var haEx = ex as HuxleyApplicationException;
                if (haEx != null)
                {
                    if ((int)haEx.ExceptionCode == 40013)
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Warning, Resources.Languages.Authorisation_InvalidCode_Message, Resources.Languages.Authorisation_InvalidCode_Title);
                        return false;
                    }

                    if ((int)haEx.ExceptionCode == 100048)
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Warning, Resources.Languages.MSuperServiceDuplicateAuthorisation_Message, Resources.Languages.MSuperServiceDuplicateAuthorisation_Title);
                        return false;
                    }

                    if ((int)haEx.ExceptionCode == 100047)
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Warning, Resources.Languages.MSuperServiceInvalidAuthorisation_Message, Resources.Languages.MSuperServiceInvalidAuthorisation_Title);
                        return false;
                    }
                }

                if (DefaultExceptionHandler != null && DefaultExceptionHandler(ex))
                {
                    return false;
                }

                // A bare throw rethrows the original exception object with its stack trace intact.
                throw;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
        #endregion


        #region Properties
        /// <summary>
        /// Cached after the first successful read. While the parameter is missing, every access
        /// retries the lookup and throws.
        /// </summary>
        protected IOAuthSettings OAuthSettings
        {
            get
            {
                if (_ioAuthSettings == null)
                {
                    _ioAuthSettings = EntInfo.GetParameter<IOAuthSettings>(0);

                    if (_ioAuthSettings == null)
                    {
                        throw new HuxleyApplicationException("Must provide OAuth settings");
                    }
                }

                return _ioAuthSettings;
            }
        }

        /// <summary>
        /// Read from parameter 1 and cached. It throws when no processor was passed, so
        /// AuthenticateUser, Authorise and ResendCode all depend on it.
        /// </summary>
        protected IAuthorisationProcessor AuthorisationProcessor
        {
            get
            {
                if (_authorisationProcessor == null)
                {
                    _authorisationProcessor = EntInfo.GetParameter<IAuthorisationProcessor>(1);

                    if (_authorisationProcessor == null)
                    {
                        throw new HuxleyApplicationException("Must provide authorisation processor");
                    }
                }

                return _authorisationProcessor;
            }
        }

        protected IValnevikOAuthClient ValnevikOAuthClient
        {
            get
            {
                // Built from the settings on first use, so the first read also forces
                // OAuthSettings and can throw when that parameter is absent.
                return _valnevikOAuthClient ?? (_valnevikOAuthClient = new ValnevikOAuthClient(OAuthSettings.BaseUrl, OAuthSettings.ClientId, OAuthSettings.ClientSecret, OAuthSettings.Scope));
            }
        }

        protected IValnevikPortalSettingsHelper PortalSettingsHelper
        {
            get
            {
                return _portalSettingsHelper ?? (_portalSettingsHelper = new ValnevikPortalSettingsHelper());
            }
        }

        protected IBrowserUtility BrowserUtility
        {
            get
            {
                return _browserUtility ?? (_browserUtility = new BrowserUtility());
            }
        }
        #endregion

        /// <summary>
        /// Unlike the business actions, this bypasses the exception wrapper and shows its own error
        /// for any failure to launch the browser.
        /// </summary>
        public void LaunchLearnMoreUrl()
        {
            try
            {
                BrowserUtility.LaunchWebBrowser(Resources.Constants.LiveSuper_LearnMore);
            }
            catch (Exception)
            {
                _messageBoxAlert.ShowErrorMessage(Resources.Languages.LiveSuper_Cannot_LaunchBrowser);
            }
        }
    }
}
