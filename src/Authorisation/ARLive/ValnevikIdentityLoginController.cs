/*
 * Handles a single-step user name and password sign-in for one OAuth resource and stores the
 * resulting session token in AuthenticationResult for the caller. The resource comes from the
 * OAuth settings in entity info parameter 0. It selects a ValnevikIdentityLoginSettings entry,
 * which supplies the dialog text and says whether credentials may be remembered. When remembering
 * is allowed, saved credentials are restored into the data record after it loads, and are written
 * or removed after a successful sign-in. Invalid credentials are reported locally; other OAuth
 * failures go to a callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using AR.Common.oAuth;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.API.Base.FormAttributes;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using VALNEVIK.Huxley.Utilities.Reflection;
using VALNEVIK.Huxley.Utilities.Configuration;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    public class ValnevikIdentityLoginController : BaseControllerBusinessObject<IValnevikIdentity, UIValnevikIdentity>
    {
        #region Private Fields

        private IOAuthSettings _ioAuthSettings;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private IValnevikOAuthClient _valnevikOAuthClient;
        private IValnevikPortalSettingsHelper _portalSettingsHelper;

        #endregion

        #region Construction

        /// <summary>
        /// Passing null for the client and portal helper means both are created from defaults on
        /// first use.
        /// </summary>
        public ValnevikIdentityLoginController()
            : this(new MessageBoxAlert(), null, null)
        {
        }

        internal ValnevikIdentityLoginController(IMessageBoxAlert messageBoxAlert, IValnevikOAuthClient valnevikOAuthClient, IValnevikPortalSettingsHelper portalSettingsHelper)
        {
            _messageBoxAlert = messageBoxAlert;
            _valnevikOAuthClient = valnevikOAuthClient;
            _portalSettingsHelper = portalSettingsHelper;
        }

        #endregion
        #region Overriden Methods

        public override IValnevikIdentity GetDataObject()
        {
            return ARLiveDynamicType<IValnevikIdentity>.NewInstance();
        }

        /// <summary>
        /// Runs once the data record exists, so restored values go straight into the bound record.
        /// Resources whose settings disallow remembering never read storage.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIValnevikIdentity dataRecord)
        {
            if (LoginSettings.AllowRememberMe)
            {
                RestoreUserRecord();
            }
        }

        #endregion

        #region Change Handlers
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);
            // Only property changes on this controller's data record are passed to the credential
            // handler.
            if (e.ChangedObject.Equals(DataRecord))
            {
                OnValnevikIdentityChanged(e.PropertyName);
            }
        }

        private void OnValnevikIdentityChanged(string propertyName)
        {
            // Editing either credential re-raises IsLoginEnabled so that bound controls re-check
            // that both fields are filled.
            if (propertyName == ObjectDescriber.GetName(() => DataRecord.UserName) ||
                propertyName == ObjectDescriber.GetName(() => DataRecord.Password))
            {
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsLoginEnabled));
            }
        }

        #endregion

        #region Business Rules

        public bool IsUserNameProvided
        {
            get
            {
                return !string.IsNullOrWhiteSpace(DataRecord.UserName);
            }
        }

        public bool IsPasswordProvided
        {
            get
            {
                return !string.IsNullOrWhiteSpace(DataRecord.Password);
            }
        }

        public bool IsLoginEnabled
        {
            get
            {
                return IsUserNameProvided && IsPasswordProvided;
            }
        }

        #endregion

        #region Properties

        protected IOAuthSettings OAuthSettings
        {
            get
            {
                if (_ioAuthSettings == null)
                {
                    _ioAuthSettings = EntInfo.GetParameter<IOAuthSettings>(0);

                    if (_ioAuthSettings == null)
                    {
                        throw new HuxleyApplicationException("Must provide oauth settings");
                    }
                }

                return _ioAuthSettings;
            }
        }

        /// <summary>
        /// Looked up on every access from the settings' resource, so reading it throws when the
        /// settings parameter is missing.
        /// </summary>
        public ValnevikIdentityLoginSettings LoginSettings
        {
            get
            {
                return ValnevikIdentityLoginSettings.GetForResource(OAuthSettings.Resource);
            }
        }

        #endregion

        #region Business Actions

        /// <summary>
        /// Holds the outcome of the latest AuthenticateUser call: null after a failed attempt, and
        /// set only when a sign-in succeeds.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; set; }

        private IValnevikOAuthClient ValnevikOAuthClient
        {
            get
            {
                return _valnevikOAuthClient ?? (_valnevikOAuthClient = new ValnevikOAuthClient(OAuthSettings.BaseUrl, OAuthSettings.ClientId, OAuthSettings.ClientSecret, OAuthSettings.Scope));
            }
        }

        private IValnevikPortalSettingsHelper PortalSettingsHelper
        {
            get
            {
                return _portalSettingsHelper ?? (_portalSettingsHelper = new ValnevikPortalSettingsHelper());
            }
        }

        /// <summary>
        /// Returns true on success, false when the failure was shown or accepted by onFault, and
        /// throws otherwise. onFault is called directly for any OAuth failure other than invalid
        /// credentials, so it must not be null.
        /// </summary>
        public bool AuthenticateUser(Func<Exception, bool> onFault)
        {
            // Cleared first so that a failed attempt never leaves an earlier session token visible
            // to the caller.
            AuthenticationResult = null;

            try
            {
                // The client is built from the OAuth settings on the first attempt and reused for
                // later ones.
                var sessionToken = ValnevikOAuthClient.AuthenticateUser(DataRecord.UserName, DataRecord.Password);
                AuthenticationResult = new AuthenticationResult(sessionToken);

                // Credentials are saved only after the service has accepted them, so rejected
                // credentials are never written.
                if (LoginSettings.AllowRememberMe)
                {
                    SaveUserRecord();
                }

                return true;
            }
            catch (OAuthException e)
            {
                // Invalid credentials are shown directly and never reach onFault.
                if (e.ErrorCode == OAuthErrorCode.InvalidUserCredentials)
                {
                    _messageBoxAlert.ShowErrorMessage(Resources.Languages.OauthLogin_InvalidUserCredentials);
                    return false;
                }

                // PasswordExpired keeps its own code; any other OAuth error is reported as an
                // expired access token.
                var extension = e.ErrorCode == OAuthErrorCode.PasswordExpired
                    ? ExceptionCodes.PasswordExpired
                    : ExceptionCodes.AccessTokenExpired;
                var exception = new HuxleySecurityException(extension, e);
                // When onFault returns true, the error counts as handled and false is returned;
                // otherwise the wrapped security exception is thrown.
                if (onFault(exception))
                {
                    return false;
                }

                throw exception;
            }
        }

        /// <summary>
        /// A failure to open the reset page for the compliance region is shown as an error rather
        /// than thrown.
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

        private void SaveUserRecord()
        {
            var valnevikStorage = ValnevikUserStorage.Current;

            // With RememberMe set, the current user name, password and flag overwrite the stored
            // record before it is saved.
            if (DataRecord.RememberMe)
            {
                valnevikStorage.UserName = DataRecord.UserName;
                valnevikStorage.Password = DataRecord.Password;
                valnevikStorage.RememberMe = DataRecord.RememberMe;

                valnevikStorage.Save();
            }
            else if (DataRecord.UserName == valnevikStorage.OriginalUserName)
            {
                // The stored record is deleted only when it belongs to the same user name. Signing
                // in as someone else without RememberMe leaves another user's saved details in
                // place.
                valnevikStorage.Delete();
            }
        }

        /// <summary>
        /// Copies stored credentials into the data record only when the reloaded store has
        /// RememberMe set; otherwise the record keeps what it already holds.
        /// </summary>
        private void RestoreUserRecord()
        {
            var valnevikStorage = ValnevikUserStorage.Current;
            valnevikStorage.Reload();

            if (valnevikStorage.RememberMe)
            {
                DataRecord.UserName = valnevikStorage.UserName;
                DataRecord.Password = valnevikStorage.Password;
                DataRecord.RememberMe = valnevikStorage.RememberMe;
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the text and behaviour of the identity login dialog for each resource; all setters are
    /// private, so instances are built only inside this class.
    /// </summary>
    public class ValnevikIdentityLoginSettings
    {
        /// <summary>
        /// Company file and bank feed logins allow remembering credentials, while both MSuper
        /// resources do not. A resource missing from this map cannot be used with the login
        /// controller.
        /// </summary>
        private static readonly Dictionary<OAuthResource, ValnevikIdentityLoginSettings> SettingsMap = new Dictionary<OAuthResource, ValnevikIdentityLoginSettings>
        {
            {
                OAuthResource.CompanyFileService,
                new ValnevikIdentityLoginSettings
                {
                    Header = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_CompanyFile_Header,
                    Prompt = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_CompanyFile_Prompt,
                    AllowRememberMe = true,
                    OkButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_CompanyFile_OkButtonText,
                    CancelButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_CompanyFile_CancelButtonText
                }
            },
            {
                OAuthResource.BankFeed,
                new ValnevikIdentityLoginSettings
                {
                    Header = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_BankFeed_Header,
                    Prompt = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_BankFeed_Prompt,
                    AllowRememberMe = true,
                    OkButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_BankFeed_OkButtonText,
                    CancelButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_BankFeed_CancelButtonText
                }
            },
            {
                OAuthResource.MSuperService,
                new ValnevikIdentityLoginSettings
                {
                    Header = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperLogin_Header,
                    Prompt = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperLogin_Prompt,
                    AllowRememberMe = false,
                    OkButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperLogin_OkButtonText,
                    CancelButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperLogin_CancelButtonText
                }
            },
            {
                OAuthResource.MSuperAuthorisationService,
                new ValnevikIdentityLoginSettings
                {
                    Header = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperAuthorisation_Header,
                    Prompt = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperAuthorisation_Prompt,
                    AllowRememberMe = false,
                    OkButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperAuthorisation_OkButtonText,
                    CancelButtonText = VALNEVIK.Huxley.UI.Resources.Languages.ValnevikIdentityLogin_MSuperAuthorisation_CancelButtonText
                }
            },
        };

        public string Header { get; private set; }
        public string Prompt { get; private set; }
        public bool AllowRememberMe { get; private set; }
        public string OkButtonText { get; private set; }
        public string CancelButtonText { get; private set; }

        public static ValnevikIdentityLoginSettings GetForResource(OAuthResource resource)
        {
            // The dictionary indexer throws KeyNotFoundException for a resource that has no entry.
            return SettingsMap[resource];
        }
    }
}
