using System.Security;

namespace VALNEVIK.Huxley.API.Services.Helpers.MigratorService
{
    /// <summary>
    /// What upgrading an older-format company file needs: the file and its sign-in, where the
    /// upgraded file goes (a folder on this computer or a library server's folder) and a working
    /// folder, the choices made, and how far the migration got.
    /// </summary>
    public interface IMigrateMyoFileSettings
    {
        string SourceMyoFilePath { get; set; }
        string UpgradedFileName { get; set; }
        string UpgradedFilePath { get; set; }
        string TempWorkingPathName { get; set; }
        string RelativeDestinationPath { get; set; }
        string ServerName { get; set; }
        string ServerAddress { get; set; }
        int PortNo { get; set; }
        bool ServerInstanceIsValid { get; set; }
        bool AccessLocallySelected { get; set; }
        string UserName { get; set; }
        SecureString UserPassword { get; set; }
        bool UpgradeCustomFormsLettersReport { get; set; }
        bool ExportCreditCardDetail { get; set; }
        string MigratedDatabaseInfo { get; set; }
        bool MigrationPerformed { get; set; }
        bool FileUploaded { get; set; }
        bool V1UpgradeBypassExists { get; set; }
    }
}
