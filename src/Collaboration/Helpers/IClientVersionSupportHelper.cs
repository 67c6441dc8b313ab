/*
 * Declares the steps for comparing a client version with versions read from registry subkeys. It
 * handles updates for a PC edition, a server edition, or both installed side by side. Each Handle
 * method reports a three-way HandleUpdateResult, and MapHandleUpdateResultToBool reduces that
 * result to a bool.
 */
using Microsoft.Win32;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    /// <summary>
    /// Outcome of an update: the user cancelled it, it failed, or it succeeded.
    /// </summary>
    public enum HandleUpdateResult
    {
        UserCancelled,
        Failed,
        Successful
    }

    public interface IClientVersionSupportHelper
    {
        bool IsClientVersionLatest(string clientVersion, string latestRegistryVersion);
        string[] GetRegistrySubKeyNames(RegistryKey key, string name);
        string GetLatestVersionFromRegistry(string[] registrySubKeys);
        HandleUpdateResult HandlePcEditionUpdate(string[] pcEdition, string clientVersion, ILogger logger, IMessageBoxAlert messageBoxAlert);
        HandleUpdateResult HandleServerEditionUpdate(string[] seEdition, string clientVersion, ILogger logger, IMessageBoxAlert messageBoxAlert);
        HandleUpdateResult HandleSideBySideInstallUpdate(string[] pcEdition, string[] seEdition, string clientVersion, IMessageBoxAlert messageBoxAlert, ILogger logger);
        bool MapHandleUpdateResultToBool(HandleUpdateResult result);
    }
}
