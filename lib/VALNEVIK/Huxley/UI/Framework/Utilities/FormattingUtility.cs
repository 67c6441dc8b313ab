using System.Linq;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public static class FormattingUtility
    {
        /// <summary>The server of a network library file's name, shown beside it in the recent files.</summary>
        public static string GetMruComputerName(string companyFileName)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileName))
            {
                return null;
            }
            var rest = companyFileName.Substring(CompanyFileConstants.NetworkPrefix.Length);
            var end = rest.IndexOf(':');
            return end < 0 ? rest : rest.Substring(0, end);
        }

        /// <summary>The server of a network library file's name, or the name itself when it is not one.</summary>
        public static string GetServerNameOrIpAddress(string companyFileName)
        {
            return GetMruComputerName(companyFileName) ?? companyFileName;
        }

        /// <summary>A network library file whose server is this computer's own library.</summary>
        public static bool IsLocalLibraryFile(string companyFileName)
        {
            var server = GetMruComputerName(companyFileName);
            return server != null && ClientNetworkHelper.IsLocalLibrary(server);
        }

        /// <summary>A serial number as stored: digits only, so spaces and dashes typed in don't count as a change.</summary>
        public static string NormaliseSerialNumber(string serialNumber)
        {
            return new string((serialNumber ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// The server, port and path of a network library file's name
        /// ("NETWORK:server:port:path"); null, 0 and null for any other name.
        /// </summary>
        public static void TokeniseServerNetworkPath(string companyFileName, out string serverName, out int portNumber, out string filePath)
        {
            serverName = null;
            portNumber = 0;
            filePath = null;
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileName))
            {
                return;
            }
            var parts = companyFileName.Substring(CompanyFileConstants.NetworkPrefix.Length).Split(new[] { ':' }, 3);
            if (parts.Length == 3 && int.TryParse(parts[1], out portNumber))
            {
                serverName = parts[0];
                filePath = parts[2];
            }
        }

        /// <summary>The name of a file in a network library, "NETWORK:server:port:path", as TokeniseServerNetworkPath reads it.</summary>
        public static string FormatServerNetworkPath(string serverName, int portNumber, string directory, string fileName)
        {
            return CompanyFileConstants.NetworkPrefix + serverName + ":" + portNumber + ":" + System.IO.Path.Combine(directory ?? string.Empty, fileName);
        }
    }
}
