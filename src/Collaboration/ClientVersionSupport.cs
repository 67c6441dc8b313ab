/*
 * Decides whether the running client may use the cloud and, if not, steers the user toward a newer
 * install. The cloud service is asked about the major.minor version. When it refuses, the user is
 * signed out, a log-out event is published, and the installed editions are found from per-user and
 * per-machine registry subkeys. The matching helper method may restart into a newer installed
 * version. When it reports Failed, or no edition is found, a generic "get the latest version"
 * prompt is shown instead.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.Helpers;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.Utilities.Update;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration
{
    internal class ClientVersionSupport : IClientVersionSupport
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Must stay the same as the per-user path in ClientVersionSupportHelper, which rebuilds
        /// paths under it from the subkey names found here.
        /// </summary>
        private const string CurrentUserRegistrySubKey = @"SOFTWARE\VALNEVIK\AccountRight Client";
        /// <summary>
        /// Per-machine install path under the 32-bit registry view; it must match the helper's path
        /// for the same reason.
        /// </summary>
        private readonly string LocalMachineRegistrySubKey = Path.Combine(@"SOFTWARE\WOW6432Node\VALNEVIK", "AccountRight Client");
        private readonly IUIContext _context;
        private readonly ICloudContext _cloudContext;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IProductUpdateUtility _productUpdateUtility;
        private readonly IClientVersionSupportHelper _clientVersionSupportHelper;

        internal ClientVersionSupport(
            ICloudContext cloudContext,
            IUIContext context,
            IProductUpdateUtility productUpdateUtility,
            IClientVersionSupportHelper clientVersionSupportHelper,
            IMessageBoxAlert messageBoxAlert = null)
        {
            _context = context;
            _cloudContext = cloudContext;
            _productUpdateUtility = productUpdateUtility;
            // A missing alert falls back to a new MessageBoxAlert, so callers may omit it.
            _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();
            _clientVersionSupportHelper = clientVersionSupportHelper;

        }

        public bool IsClientVersionSupported()
        {
            //Check if the client is supported
            var version = _context.Version;
            var clientVersion = $"{version.Major}.{version.Minor}";
            var isClientSupported =
                _context.CreateCollabService<ICloudFileClientService>().IsClientVersionSupported(clientVersion);

            if (isClientSupported)
            {
                return true;
            }

            // Sign-out and the log-out event happen before any prompt, so the user is signed out
            // whatever the prompts lead to.
            _cloudContext.CloudSignOut();
            UIContext.EventPublisher.Publish(new Framework.Utilities.EventPublisher.LogOutEvent(false, "ClientVersionSupport.IsClientVersionSupported.UnsupportedVersion"));
            Logger.Warning("Current client version {0} is not supported in the Cloud", clientVersion);

            var pcEdition = _clientVersionSupportHelper.GetRegistrySubKeyNames(Registry.CurrentUser, CurrentUserRegistrySubKey);
            var seEdition = _clientVersionSupportHelper.GetRegistrySubKeyNames(Registry.LocalMachine, LocalMachineRegistrySubKey);

            // The three flags never overlap; when neither registry location has subkeys, all are
            // false and control goes straight to the generic prompt.
            var isBothPcAndSe = pcEdition.Length > 0 && seEdition.Length > 0;
            var isPc = pcEdition.Length > 0 && seEdition.Length == 0;
            var isSe = pcEdition.Length == 0 && seEdition.Length > 0;

            if (isPc)
            {
                Logger.Information("In ClientVersionSupport.IsClientVersionSupported() - Only PC edition installed");
                var result = _clientVersionSupportHelper.HandlePcEditionUpdate(pcEdition, clientVersion, Logger, _messageBoxAlert);
                // Only Failed falls through to the generic prompt; UserCancelled maps to false and
                // returns at once, so a user who declines the restart sees no second dialog.
                if (result != HandleUpdateResult.Failed)
                { 
                    return _clientVersionSupportHelper.MapHandleUpdateResultToBool(result);
                }
            }
            else if (isSe)
            {
                Logger.Information("In ClientVersionSupport.IsClientVersionSupported() - Only SE edition installed");
                var result = _clientVersionSupportHelper.HandleServerEditionUpdate(seEdition, clientVersion, Logger, _messageBoxAlert);
                if (result != HandleUpdateResult.Failed)
                {
                    return _clientVersionSupportHelper.MapHandleUpdateResultToBool(result);
                }
            }
            else if (isBothPcAndSe)
            {
                Logger.Information("In ClientVersionSupport.IsClientVersionSupported() - Both PC and SE editions installed");
                var result = _clientVersionSupportHelper.HandleSideBySideInstallUpdate(pcEdition, seEdition, clientVersion, _messageBoxAlert, Logger);
                if (result != HandleUpdateResult.Failed)
                {
                    return _clientVersionSupportHelper.MapHandleUpdateResultToBool(result);
                }
            }

            Logger.Information("In ClientVersionSupport.IsClientVersionSupported() - response from all options returned false, so showing default message");
            
            // Reached when a handler returned Failed or no edition was found; the result is always
            // false.
            return PromptToCheckForUpdate();
        }

        /// <summary>
        /// Returns false on every path: Cancel stops at once, and OK only starts an update check,
        /// showing an error when it could not be started.
        /// </summary>
        private bool PromptToCheckForUpdate()
        {
            var dialogResult = _messageBoxAlert.Show(
                MessageBoxAlertType.IconError,
                Languages.Authenticate_MisMatchingClientCloudVersion,
                Languages.Authenticate_MisMatchingClientCloudVersion_Title,
                MessageBoxAlertButtons.OkCancel,
                Languages.GetTheLatestVersion_Button_Label,
                null,
                Languages.MessageBoxAlert_Cancel);

            if (dialogResult == System.Windows.Forms.DialogResult.Cancel) return false;

            if (!_productUpdateUtility.CheckForUpdates())
            {
                _messageBoxAlert.Show(MessageBoxAlertType.IconError, Languages.ProductUpdateUtility_Error_CouldNotStartCheckForUpdates);
            }
            return false;
        }
    }
}
