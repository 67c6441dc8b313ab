/*
 * Holds the registry and version logic that ClientVersionSupport calls when the cloud rejects the
 * running client. The registry subkey names of an edition are read as version numbers, and the
 * highest one is compared with the running version. If a newer one is installed, the user is asked
 * to restart into it. Each handler reports the outcome as a HandleUpdateResult. Any exception,
 * including a missing or unparsable version, is logged and reported as Failed. The restart goes
 * through IRestartHelper and registry reads through IRegistryWrapper, so both can be replaced.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    public class ClientVersionSupportHelper : IClientVersionSupportHelper
    {
        private const string CurrentUserRegistrySubKey = @"SOFTWARE\VALNEVIK\AccountRight Client";

        private readonly string _localMachineRegistrySubKey = Path.Combine(@"SOFTWARE\WOW6432Node\VALNEVIK", "AccountRight Client");
        
        private readonly IRestartHelper _restartHelper;
        private readonly IRegistryWrapper _registryWrapper;

        public ClientVersionSupportHelper(IRestartHelper restartHelper, IRegistryWrapper registryWrapper)
        {
            _restartHelper = restartHelper;
            _registryWrapper = registryWrapper;
        }

        /// <summary>
        /// Compares numerically by component, not as text: "3.7" against "3.10" gives false because
        /// 7 is less than 10. Either string needs at least two parts, and a null or a single number
        /// such as "3" makes the Version constructor throw.
        /// </summary>
        public bool IsClientVersionLatest(string clientVersion, string latestRegistryVersion)
        {
            var client = new Version(clientVersion);
            var latest = new Version(latestRegistryVersion);
            return client >= latest;
        }

        public string[] GetRegistrySubKeyNames(RegistryKey key, string name)
        {
            return _registryWrapper.GetRegistrySubKeyNames(key, name);
        }

        /// <summary>
        /// Subkey names that do not parse as versions are skipped. For example {"3.9", "3.10",
        /// "Temp"} gives "3.10". The result is null when no name parses, including on an empty
        /// array.
        /// </summary>
        public string GetLatestVersionFromRegistry(string[] registrySubKeys)
        {
            var installedVersions = registrySubKeys
                .Where(key =>
                {
                    Version parsedVersion;
                    return Version.TryParse(key, out parsedVersion);
                })
                .Select(key => new Version(key))
               .OrderBy(v => v)
               .ToList();

            if (installedVersions.Count == 0)
            {
                return null;
            }

            // The returned text is the parsed Version's ToString, not the original subkey name.
            return installedVersions.Last().ToString();
        }

        private void RestartApp()
        {
            _restartHelper.RestartApp();
        }

        private void RestartApp(string path)
        {
            _restartHelper.RestartApp(path);
        }

        /// <summary>
        /// Used when only the per-user edition is installed. A null latest version makes
        /// IsClientVersionLatest throw, which the outer catch turns into Failed.
        /// </summary>
        public HandleUpdateResult HandlePcEditionUpdate(string[] pcEdition, string clientVersion, ILogger logger, IMessageBoxAlert messageBoxAlert)
        {
            try
            {
                var latestRegistryVersion = GetLatestVersionFromRegistry(pcEdition);
                // Failed here means no newer PC version is installed, so the caller falls back to
                // its generic prompt.
                if (!IsClientVersionLatest(clientVersion, latestRegistryVersion))
                {
                    logger.Information("In ClientVersionSupportHelper.IsPcEditionUpdateHandled - Running PC edition is not latest installed");

                    if (PromptToUpdate(latestRegistryVersion, messageBoxAlert) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        logger.Information("In ClientVersionSupportHelper.IsPcEditionUpdateHandled - User chose not to start latest installed version, so returning true");
                        return HandleUpdateResult.UserCancelled;
                    }
                    try
                    {
                        logger.Information("In ClientVersionSupportHelper.IsPcEditionUpdateHandled - Restarting latest installed version - " + latestRegistryVersion);
                        // This overload takes no path, unlike the other handlers, which start the
                        // executable from the registry install location.
                        RestartApp();
                        return HandleUpdateResult.Successful;
                    }
                    catch (Exception ex)
                    {
                        // A failed restart is only logged; control leaves both try blocks and
                        // reaches the final Failed return.
                        logger.Warning("ClientVersionSupportHelper.IsPcEditionUpdateHandled: Error restarting application whilst attempting to update to latest version " + latestRegistryVersion + " - Error " + ex.Message);
                    }
                }
                else
                {
                    return HandleUpdateResult.Failed; 
                }
            }
            catch (Exception ex)
            {
                logger.Warning("ClientVersionSupportHelper.IsPcEditionUpdateHandled: Error checking if client version latest" + ex.Message);
            }
            return HandleUpdateResult.Failed;
        }

        /// <summary>
        /// Same flow as HandlePcEditionUpdate for the per-machine edition, except that the restart
        /// target is read from the registry.
        /// </summary>
        public HandleUpdateResult HandleServerEditionUpdate(string[] seEdition, string clientVersion, ILogger logger, IMessageBoxAlert messageBoxAlert)
        {
            try
            {
                var latestRegistryVersion = GetLatestVersionFromRegistry(seEdition);
                if (!IsClientVersionLatest(clientVersion, latestRegistryVersion))
                {
                    logger.Information("In ClientVersionSupportHelper.IsServerEditionUpdateHandled - Running SE edition is not latest installed");

                    if (PromptToUpdate(latestRegistryVersion, messageBoxAlert) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        logger.Information("In ClientVersionSupportHelper.IsServerEditionUpdateHandled - User chose not to start latest installed version, so returning true");
                        return HandleUpdateResult.UserCancelled;
                    }
                    try
                    {
                        var latestSeRegistryPath = Path.Combine(_localMachineRegistrySubKey, latestRegistryVersion);
                        var localMachineEntry = _registryWrapper.GetRegistrySubKey(Registry.LocalMachine, latestSeRegistryPath);

                        // The key's default value is used as the install folder and the executable
                        // name is appended by plain concatenation, so it must end with a path
                        // separator. A missing key gives a null here and an exception, which the
                        // catch turns into Failed.
                        var location = (string)localMachineEntry.GetValue(string.Empty);
                        RestartApp(location + @"Huxley.Application.exe");
                        return HandleUpdateResult.Successful;
                    }
                    catch (Exception ex)
                    {
                        logger.Warning("ClientVersionSupportHelper.IsServerEditionUpdateHandled: Error restarting application whilst attempting to update to latest version " + latestRegistryVersion + " - Error " + ex.Message);
                    }
                }
                else
                {
                    return HandleUpdateResult.Failed; 
                }
            }
            catch (Exception ex)
            {
                logger.Warning("ClientVersionSupportHelper.IsServerEditionUpdateHandled: Error checking if client version latest" + ex.Message);
            }
            return HandleUpdateResult.Failed;
        }

        /// <summary>
        /// Used when both editions are installed. If either edition has no parsable version, the
        /// Version constructor throws and the result is Failed.
        /// </summary>
        public HandleUpdateResult HandleSideBySideInstallUpdate(string[] pcEdition, string[] seEdition, string clientVersion, IMessageBoxAlert messageBoxAlert, ILogger logger)
        {
            try
            {
                var isPc = true;

                var latestPcRegistryVersion = GetLatestVersionFromRegistry(pcEdition);
                var latestInstalled = new Version(latestPcRegistryVersion);

                var latestSeRegistryVersion = GetLatestVersionFromRegistry(seEdition);
                var latestSeVersion = new Version(latestSeRegistryVersion);
                var latestVersion = latestInstalled;
                // The per-machine edition wins only if it is strictly newer; a tie goes to the
                // per-user edition. Example: per-user 3.9 and per-machine 3.10 selects per-machine
                // 3.10.
                if (latestSeVersion > latestInstalled)
                {
                    logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - SE edition has latest version installed");
                    isPc = false;
                    latestVersion = latestSeVersion;
                }
                else
                {
                    logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - PC edition has later version installed");
                }

                // Nothing newer is installed in either edition, so the caller shows its generic
                // prompt.
                if (IsClientVersionLatest(clientVersion, latestVersion.ToString()))
                {
                    logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - current running client is the lastest installed");
                    return HandleUpdateResult.Failed;
                }

                if (PromptToUpdate(latestVersion.ToString(), messageBoxAlert) == System.Windows.Forms.DialogResult.Cancel)
                {
                    logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - User chose not to start latest installed version, so returning true");
                    return HandleUpdateResult.UserCancelled;
                }
                logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - after user prompt to update to latest version");
                    try
                    {
                        // The chosen edition decides both the registry hive and which version
                        // string forms the subkey path.
                        RegistryKey registry = null;
                        if (isPc)
                        {
                            logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - getting PC edition subkey:" + latestPcRegistryVersion);
                            var pcRegistryName = Path.Combine(CurrentUserRegistrySubKey, latestPcRegistryVersion);
                            registry = _registryWrapper.GetRegistrySubKey(Registry.CurrentUser, pcRegistryName);
                        }
                        else
                        {
                            logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - getting SE edition subkey:" + latestSeRegistryVersion);
                            var seRegistryName = Path.Combine(_localMachineRegistrySubKey, latestSeRegistryVersion);
                            registry = _registryWrapper.GetRegistrySubKey(Registry.LocalMachine, seRegistryName);
                        }

                        // As in the per-machine handler, the default value must end with a
                        // separator; a missing key makes this line throw, which is logged and
                        // reported as Failed.
                        var location = (string)registry.GetValue(string.Empty) + @"Huxley.Application.exe";
                        logger.Information("In ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled - about to start:" + location);
                        RestartApp(location);
                        return HandleUpdateResult.Successful;
                    }
                    catch (Exception ex)
                    {
                        logger.Warning("ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled: installation: Error restarting application whilst attempting to update to latest version " + Environment.NewLine + ex.Message);
                    }
            }
            catch (Exception ex)
            {
                logger.Warning("ClientVersionSupportHelper.IsSideBySideInstallUpdateHandled: Error checking if client version latest " + Environment.NewLine + ex.Message);
            }
            return HandleUpdateResult.Failed;
        }

        /// <summary>
        /// Only Successful maps to true; both UserCancelled and Failed give false.
        /// </summary>
        public bool MapHandleUpdateResultToBool(HandleUpdateResult result)
        {
            bool returnResult = false;

            if (result == HandleUpdateResult.Successful)
            {
                returnResult = true;
            }
            return returnResult;
        }

        /// <summary>
        /// Callers check only for Cancel, so any other dialog result goes ahead with the restart.
        /// </summary>
        private System.Windows.Forms.DialogResult PromptToUpdate(string latestRegistryVersion, IMessageBoxAlert messageBoxAlert)
        {
            var enhancedMessage = "To open a company file, you need to upgrade to AccountRight " + latestRegistryVersion + ".\n" + "Upgrading now will close and re-start AccountRight.";

            return messageBoxAlert.Show(
                MessageBoxAlertType.IconError,
                enhancedMessage,
                Languages.UpdateAccountRight_Title,
                MessageBoxAlertButtons.OkCancel,
                "Update Now",
                null,
                "Update Later");
        }
    }
}
