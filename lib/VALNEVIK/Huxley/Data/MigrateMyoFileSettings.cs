/*
 * Settings and results for migrating one source file: the source, upgraded and temporary paths,
 * the server and its port, the user credentials, and options for what to carry over. The flags
 * near the end record what the migration did, such as whether it ran and whether the file was
 * uploaded.
 */
using System.Security;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;

namespace VALNEVIK.Huxley.Data
{
    public class MigrateMyoFileSettings : IMigrateMyoFileSettings
    {
        public string SourceMyoFilePath { get; set; }
        public string UpgradedFileName { get; set; }
        public string UpgradedFilePath { get; set; }
        public string TempWorkingPathName { get; set; }
        public string RelativeDestinationPath { get; set; }
        public string ServerName { get; set; }
        public string ServerAddress { get; set; }
        public int PortNo { get; set; }
        public bool ServerInstanceIsValid { get; set; }
        public bool AccessLocallySelected { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Held as a SecureString rather than a plain string.
        /// </summary>
        public SecureString UserPassword { get; set; }
        public bool UpgradeCustomFormsLettersReport { get; set; }
        public bool ExportCreditCardDetail { get; set; }
        public string MigratedDatabaseInfo { get; set; }
        public bool MigrationPerformed { get; set; }
        public bool FileUploaded { get; set; }
        public bool V1UpgradeBypassExists { get; set; }
    }
}
