using System.IO;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>Where company files are put for a library server to take in, and the port of this computer's library locator.</summary>
    public static class ClientNetworkHelper
    {
        public const int DefaultLocatorPort = 8001;

        /// <summary>The import folder the library server shares ("\\server\Import" style).</summary>
        public static string GetImportSharePath(IUIContext context, string serverAddress, int port)
        {
            return Path.Combine(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar + serverAddress, "Import");
        }

        /// <summary>The migration folder the library server shares, where upgraded company files are put for it to take in.</summary>
        public static string GetMigrationSharePath(IUIContext context, string serverAddress, int port)
        {
            return Path.Combine(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar + serverAddress, "Migration");
        }

        /// <summary>Whether a library server name is this computer's own library.</summary>
        public static bool IsLocalLibrary(string serverName)
        {
            return string.Equals(serverName, VALNEVIK.Huxley.UI.Resources.Constants.HuxleyServer_Name_Local, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(serverName, System.Environment.MachineName, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The port set in the program's settings ("LibraryLocatorPort"), else the usual one.</summary>
        public static int GetLocalServerLocatorPortNumber()
        {
            return int.TryParse(System.Configuration.ConfigurationManager.AppSettings["LibraryLocatorPort"], out var port) ? port : DefaultLocatorPort;
        }
    }
}
