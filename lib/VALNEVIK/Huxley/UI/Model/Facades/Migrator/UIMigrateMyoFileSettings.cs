/*
 * Binds the settings for upgrading one older company file: where it is read from, where the
 * upgraded file goes, the server and sign-in to use, and flags recording what has been done. Every
 * settable property writes straight through to the wrapped IMigrateMyoFileSettings and then raises
 * a change notice for its own name, so the facade keeps no state of its own. The path properties
 * at the end are computed on each read, so they follow any change to a name or folder at once.
 */
using System.IO;
using System.Security;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Migrator
{
    public class UIMigrateMyoFileSettings : UIObject<IMigrateMyoFileSettings>
    {
        public UIMigrateMyoFileSettings()
        {
        }

        public UIMigrateMyoFileSettings(IMigrateMyoFileSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// The full path of the file to upgrade. Only its file-name part is used for the working
        /// copy in TempSourceMyoFullFileName.
        /// </summary>
        public string SourceMyoFilePath
        {
            get { return BusinessObject.SourceMyoFilePath; }
            set
            {
                BusinessObject.SourceMyoFilePath = value;
                OnPropertyChanged(nameof(SourceMyoFilePath));
            }
        }

        /// <summary>
        /// A null name makes UpgradedFileNameWithExtension the extension alone, because string
        /// concatenation treats null as empty.
        /// </summary>
        public string UpgradedFileName
        {
            get => BusinessObject.UpgradedFileName;
            set { BusinessObject.UpgradedFileName = value; OnPropertyChanged(nameof(UpgradedFileName)); }
        }

        public string UpgradedFilePath
        {
            get => BusinessObject.UpgradedFilePath;
            set { BusinessObject.UpgradedFilePath = value; OnPropertyChanged(nameof(UpgradedFilePath)); }
        }

        /// <summary>
        /// Exposed as TempWorkingPath but stored in the entity's TempWorkingPathName. It must be
        /// set before either temporary name is read, because Path.Combine throws on a null part.
        /// </summary>
        public string TempWorkingPath
        {
            get => BusinessObject.TempWorkingPathName;
            set { BusinessObject.TempWorkingPathName = value; OnPropertyChanged(nameof(TempWorkingPath)); }
        }

        /// <summary>
        /// FolderPath trims leading backslashes from this value before joining it to
        /// UpgradedFilePath. Without the trim, Path.Combine treats a value such as "\Sub" as rooted
        /// and drops the first part.
        /// </summary>
        public string RelativeDestinationPath
        {
            get => BusinessObject.RelativeDestinationPath;
            set { BusinessObject.RelativeDestinationPath = value; OnPropertyChanged(nameof(RelativeDestinationPath)); }
        }

        public string ServerName
        {
            get => BusinessObject.ServerName;
            set { BusinessObject.ServerName = value; OnPropertyChanged(nameof(ServerName)); }
        }

        public string ServerAddress
        {
            get => BusinessObject.ServerAddress;
            set { BusinessObject.ServerAddress = value; OnPropertyChanged(nameof(ServerAddress)); }
        }

        public int PortNo
        {
            get => BusinessObject.PortNo;
            set { BusinessObject.PortNo = value; OnPropertyChanged(nameof(PortNo)); }
        }

        public bool ServerInstanceIsValid
        {
            get => BusinessObject.ServerInstanceIsValid;
            set { BusinessObject.ServerInstanceIsValid = value; OnPropertyChanged(nameof(ServerInstanceIsValid)); }
        }

        public bool AccessLocallySelected
        {
            get => BusinessObject.AccessLocallySelected;
            set { BusinessObject.AccessLocallySelected = value; OnPropertyChanged(nameof(AccessLocallySelected)); }
        }

        public string UserName
        {
            get => BusinessObject.UserName;
            set { BusinessObject.UserName = value; OnPropertyChanged(nameof(UserName)); }
        }

        /// <summary>
        /// The SecureString is passed to the entity as given; nothing here turns it into plain
        /// text.
        /// </summary>
        public SecureString UserPassword
        {
            get => BusinessObject.UserPassword;
            set { BusinessObject.UserPassword = value; OnPropertyChanged(nameof(UserPassword)); }
        }

        public bool UpgradeCustomFormsLettersReport
        {
            get => BusinessObject.UpgradeCustomFormsLettersReport;
            set { BusinessObject.UpgradeCustomFormsLettersReport = value; OnPropertyChanged(nameof(UpgradeCustomFormsLettersReport)); }
        }

        public bool ExportCreditCardDetail
        {
            get => BusinessObject.ExportCreditCardDetail;
            set { BusinessObject.ExportCreditCardDetail = value; OnPropertyChanged(nameof(ExportCreditCardDetail)); }
        }

        public string MigratedDatabaseInfo
        {
            get => BusinessObject.MigratedDatabaseInfo;
            set { BusinessObject.MigratedDatabaseInfo = value; OnPropertyChanged(nameof(MigratedDatabaseInfo)); }
        }

        public bool MigrationPerformed
        {
            get => BusinessObject.MigrationPerformed;
            set { BusinessObject.MigrationPerformed = value; OnPropertyChanged(nameof(MigrationPerformed)); }
        }

        public bool FileUploaded
        {
            get => BusinessObject.FileUploaded;
            set { BusinessObject.FileUploaded = value; OnPropertyChanged(nameof(FileUploaded)); }
        }

        public bool V1UpgradeBypassExists
        {
            get => BusinessObject.V1UpgradeBypassExists;
            set { BusinessObject.V1UpgradeBypassExists = value; OnPropertyChanged(nameof(V1UpgradeBypassExists)); }
        }

        /// <summary>The upgraded file's name with the company file extension.</summary>
        public string UpgradedFileNameWithExtension => UpgradedFileName + NewCompanyFileSettings.FileExtension;

        /// <summary>The folder the upgraded file goes into: the destination folder under the upgraded file path (a library server's folder when that path is empty).</summary>
        public string FolderPath => Path.Combine(UpgradedFilePath ?? string.Empty, (RelativeDestinationPath ?? string.Empty).TrimStart('\\'));

        /// <summary>
        /// Worked example: UpgradedFilePath "C:\Data", RelativeDestinationPath "\Sub" and
        /// UpgradedFileName "Books" give FolderPath "C:\Data\Sub". The result here is then
        /// "C:\Data\Sub\Books" followed by the company file extension. With both folder settings
        /// null, FolderPath is empty and the result is the bare file name.
        /// </summary>
        public string FileWithFolderpath => Path.Combine(FolderPath, UpgradedFileNameWithExtension);

        /// <summary>The copy of the older file in the working folder, which the upgrade reads.</summary>
        public string TempSourceMyoFullFileName => Path.Combine(TempWorkingPath, Path.GetFileName(SourceMyoFilePath));

        /// <summary>The upgraded file as made in the working folder, before it is put in its folder.</summary>
        public string TempMigratedFullFileName => Path.Combine(TempWorkingPath, UpgradedFileNameWithExtension);
    }
}
