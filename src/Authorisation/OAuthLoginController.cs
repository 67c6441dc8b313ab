/*
 * Backs a username and password login form. It validates the entered credentials and authenticates
 * them through an OAuth client built lazily from the bank-feed OAuth settings. The outcome is
 * exposed through FormReturnValue. Remembered credentials are loaded from and saved to
 * ValnevikUserStorage.Current. The cloud password-reset page is opened through a portal settings
 * helper. The internal constructor injects the client and the helper; the public one leaves both
 * null so the lazy properties create them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AR.Common.oAuth;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities.Mapping;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation
{
    public class OAuthLoginController : BaseControllerBusinessObject<IOAuthCredentials, UIOAuthCredentials>
    {
        private IValnevikOAuthClient _valnevikOAuthClient;

        private IValnevikPortalSettingsHelper _portalSettingsHelper;

        public OAuthLoginController()
        {
        }

        internal OAuthLoginController(IValnevikOAuthClient testOAuthClient, IValnevikPortalSettingsHelper settingsHelper)
        {
            _valnevikOAuthClient = testOAuthClient;
            _portalSettingsHelper = settingsHelper;
        }

        public override IOAuthCredentials GetDataObject()
        {
            // Fields start as empty strings rather than null, so AllowedToClickOk and
            // IsNotEmptyUserNameAndPassword see them as blank.
            return new OAuthCredentials { UserName = string.Empty, Password = string.Empty };
        }

        protected override void OnAfterDataRecordLoaded(UIOAuthCredentials dataRecord)
        {
            ValnevikUserStorage userInfo = ValnevikUserStorage.Current;
            // Storage is reloaded before it is read. Only when RememberMe is stored are the name,
            // password and flag copied into the record; otherwise the empty defaults stay.
            userInfo.Reload();
            if (userInfo.RememberMe)
            {
                dataRecord.UserName = userInfo.UserName;
                dataRecord.Password = userInfo.Password;
                dataRecord.RememberMe = userInfo.RememberMe;
            }
        }

        public bool ProcessCredentials(Func<Exception, bool> onFault)
        {
            // Cleared first so that a failed attempt leaves no result from an earlier success.
            FormReturnValue = null;
            // Validate returns flags, so masking with ERROR detects an error even when other flags
            // are set. On error, the results reach onFault, the OAuth client is never called, and
            // false is returned whatever onFault answers.
            if ((Validate(DataRecord, Enumerable.Empty<string>()) & UIValidationResult.ERROR) == UIValidationResult.ERROR)
            {
                IEnumerable<IUIValidationResult> results = DataRecord.ValidationResults();
                onFault(new HuxleyUIValidationException(results));
                return false;
            }

            try
            {
                var authenticationResult = new AuthenticationResult(ValnevikOAuthClient.AuthenticateUser(DataRecord.UserName, DataRecord.Password));

                FormReturnValue = authenticationResult;

                // Ticking remember-me saves the entered credentials. Otherwise the stored record
                // is deleted only when the entered name equals OriginalUserName, so unticking
                // while signing in as another user leaves it untouched.
                if (DataRecord.RememberMe)
                {
                    SaveUserRecord();
                }
                else if (DataRecord.UserName == ValnevikUserStorage.Current.OriginalUserName)
                {
                    DeleteUserRecord();
                }

                return true;
            }
            catch (OAuthException exception)
            {
                // A true return from onFault means the fault was handled, so false is returned.
                // Otherwise a deactivated-user fault maps to CurrentUserDeactivatedMessage and
                // every other OAuth error to InvalidDesktopUserNameOrPassword. Either code is
                // wrapped with the original exception; non-OAuth exceptions propagate unchanged.
                if (onFault(exception))
                {
                    return false;
                }

                ExceptionCodes exceptionCode = exception.ErrorCode == OAuthErrorCode.DeactivateUserServiceFault
                                               ? ExceptionCodes.CurrentUserDeactivatedMessage
                                               : ExceptionCodes.InvalidDesktopUserNameOrPassword;

                throw new HuxleySecurityException(exceptionCode, exception);
            }
        }

        private void SaveUserRecord()
        {
            ValnevikUserStorage storage = ValnevikUserStorage.Current;
            storage.UserName = DataRecord.UserName;
            storage.Password = DataRecord.Password;
            storage.RememberMe = DataRecord.RememberMe;
            storage.Save();
        }

        private static void DeleteUserRecord()
        {
            ValnevikUserStorage.Current.Delete();
        }

        public AuthenticationResult FormReturnValue { get; set; }

        public bool AllowedToClickOk()
        {
            // The name must contain non-whitespace, but the password only needs to be non-empty,
            // so "   " passes here while IsNotEmptyUserNameAndPassword rejects it.
            return !System.String.IsNullOrWhiteSpace(DataRecord.UserName) && !System.String.IsNullOrEmpty(DataRecord.Password);
        }

        public void LaunchForgottenPasswordUrl(Action<string> onFault)
        {
            try
            {
                // Any exception while opening the reset page becomes a localised message passed to
                // onFault.
                PortalSettingsHelper.LaunchWebBrowser(ComplianceRegion, c => c.CloudResetPasswordUrl);
            }
            catch (Exception)
            {
                onFault(Languages.OAuthLogin_CantLoadPasswordResetUrl);
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        protected IValnevikOAuthClient ValnevikOAuthClient => _valnevikOAuthClient ??
                                                      (_valnevikOAuthClient = new ValnevikOAuthClient(OAuthSettings.BankFeed.BaseUrl, OAuthSettings.BankFeed.ClientId, OAuthSettings.BankFeed.ClientSecret, OAuthSettings.BankFeed.Scope));

        protected IValnevikPortalSettingsHelper PortalSettingsHelper => _portalSettingsHelper ??
                                                                    (_portalSettingsHelper = new ValnevikPortalSettingsHelper());

        public bool IsNotEmptyUserNameAndPassword =>
            !string.IsNullOrWhiteSpace(DataRecord.UserName) &&
            !string.IsNullOrWhiteSpace(DataRecord.Password);
    }
}
