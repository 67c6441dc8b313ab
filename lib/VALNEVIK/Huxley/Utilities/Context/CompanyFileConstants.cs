using System;

namespace VALNEVIK.Huxley.Utilities.Context
{
    /// <summary>
    /// The forms of a company file's name: "CLOUD:&lt;id&gt;" for an online file,
    /// "NETWORK:&lt;server&gt;:&lt;port&gt;:&lt;path&gt;" for a file in a network library,
    /// "LIBRARY:&lt;path&gt;" for a file in the local library, else a path on this computer.
    /// </summary>
    public static class CompanyFileConstants
    {
        public const string CloudFilePrefix = "CLOUD:";
        public const string NetworkPrefix = "NETWORK:";
        public const string LocalLibraryPrefix = "LIBRARY:";

        public static bool IsCloudFile(string companyFileName)
        {
            return companyFileName != null && companyFileName.StartsWith(CloudFilePrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNetworkModeFile(string companyFileName)
        {
            return companyFileName != null && companyFileName.StartsWith(NetworkPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsLocalLibraryFile(string companyFileName)
        {
            return companyFileName != null && companyFileName.StartsWith(LocalLibraryPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsLocalAccessModeFile(string companyFileName)
        {
            return !string.IsNullOrEmpty(companyFileName) && !IsCloudFile(companyFileName) && !IsNetworkModeFile(companyFileName) && !IsLocalLibraryFile(companyFileName);
        }

        public static string GetOnlineCompanyFileName(Guid companyFileId)
        {
            return CloudFilePrefix + companyFileId;
        }

        public static Guid GetOnlineCompanyFileId(string onlineCompanyFileName)
        {
            return new Guid(onlineCompanyFileName.Substring(CloudFilePrefix.Length));
        }
    }
}
