/*
 * Gathers fault names as string constants so callers compare a server's fault against a single
 * spelling. Each value equals its constant's name, so nameof gives the same string; being const,
 * the values are compiled into calling assemblies, which must be rebuilt if one changes.
 */
namespace VALNEVIK.Huxley.API
{
    /// <summary>The names of the faults a company file server answers with.</summary>
    public static class FaultCodes
    {
        public const string CompanyFileInBackup = "CompanyFileInBackup";
        public const string CompanyFileIsInMaintenance = "CompanyFileIsInMaintenance";
        public const string CompanyFileIsRestoring = "CompanyFileIsRestoring";
        public const string CompanyFileIsUpgrading = "CompanyFileIsUpgrading";
        public const string CompanyFileNotAvailableToUser = "CompanyFileNotAvailableToUser";
        public const string CompanyFileNotFound = "CompanyFileNotFound";
        public const string DataCenterOffline = "DataCenterOffline";
        public const string MyValnevikAuthenticationFailed = "MyValnevikAuthenticationFailed";
    }
}
