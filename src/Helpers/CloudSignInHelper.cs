/*
 * Wraps cloud sign-in chores: storing or clearing remembered credentials in the shared
 * ValnevikUserStorage.Current instance, opening the reset-password page for the context's
 * compliance region, and checking credentials. Authentication goes through GetAuthenticator, which
 * builds a new Authenticator with a freshly constructed ClientVersionSupport on every call.
 */
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities.Base;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Collaboration;
using VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using AR.Common.oAuth;
using VALNEVIK.Huxley.UI.Resources;
using OAuthException = AR.Common.oAuth.OAuthException;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using ILogger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class CloudSignInHelper : ICloudSignInHelper
    {
        private readonly IUIContext _uiContext;
        private readonly ICloudContext _cloudContext;
        private readonly IMessageBoxAlert _messageBoxAlert;

        public CloudSignInHelper(IUIContext uiContext, IMessageBoxAlert messageBoxAlert = null) 
        {
            _uiContext = uiContext;
            // The cloud context is captured once here, so this helper does not see a later change
            // to uiContext.CloudContext; a null uiContext throws NullReferenceException at this
            // line.
            _cloudContext = uiContext.CloudContext;
            _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();
        }

        /// <summary>
        /// All three values are written to the shared ValnevikUserStorage.Current instance and then
        /// saved together. A partial update would persist whatever the other fields already held.
        /// </summary>
        public void SaveUserRecord(string userName, string password, bool rememberMe)
        {
            ValnevikUserStorage.Current.UserName = userName;
            ValnevikUserStorage.Current.Password = password;
            ValnevikUserStorage.Current.RememberMe = rememberMe;
            ValnevikUserStorage.Current.Save();
        }

        public void DeleteUserRecord()
        {
            ValnevikUserStorage.Current.Delete();
        }

        public void RedirectToResetPasswordSite()
        {
            var valnevikPortalSettingsHelper = new ValnevikPortalSettingsHelper();
            // The selector picks only CloudResetPasswordUrl from the portal settings for the
            // compliance region.
            valnevikPortalSettingsHelper.LaunchWebBrowser(_uiContext.ComplianceRegion, c => c.CloudResetPasswordUrl);
        }

        public bool IsAuthenticated(string userName, string password, CompanyFileInformation companyFileInfo = null)
        {
            // The optional company file info is passed straight to Authenticate; the Authenticator
            // decides how to use it.
            return GetAuthenticator().Authenticate(userName, password, companyFileInfo);
        }

        internal Authenticator GetAuthenticator()
        {
            var clientVersionSupport = new ClientVersionSupport(
                _cloudContext, 
                _uiContext, 
                new ProductUpdateUtility(), 
                new ClientVersionSupportHelper(new RestartHelper(), new RegistryWrapper()), 
                _messageBoxAlert);
            // Apart from the two contexts and MRUManager.GetInstance, every collaborator is newly
            // constructed, so each IsAuthenticated call gets its own Authenticator.
            var authenticator = new Authenticator(_cloudContext, _uiContext, MRUManager.GetInstance(), clientVersionSupport);
            return authenticator;
        }
    }
}
