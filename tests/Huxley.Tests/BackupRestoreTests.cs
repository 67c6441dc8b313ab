/*
 * Tests the backup and restore controllers on a temporary open company file. Start closes every
 * other form and opens the one view whose controller type is the requested one. Action packs a
 * path, a name and a request object into the trailing EntityInfo slots that PerformAction and
 * CancelAction read. The round trip writes a backup, restores it to a new path, and reads the
 * restored database to check the content survived.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.BackupRestore;
using VALNEVIK.Huxley.UI.Model.Context;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class BackupRestoreTests
    {
        private static T Start<T>(OpenCompanyFile file, EntityInfo entityInfo = null) where T : class, IController
        {
            file.Presenter.CloseAllFormsExcept();
            // Single requires exactly one view type mapped to T and throws otherwise.
            return file.Open<T>(UIViewPresenter.ViewTypes.Single(v => UIViewPresenter.GetControllerType(v) == typeof(T)), entityInfo);
        }

        private static EntityInfo Action(string path, string name, object request)
        {
            // Only the last three slots are filled; every other slot is null and the edit mode is
            // None.
            return new EntityInfo(null, null, EditMode.None, null, null, null, null, null, path, name, request);
        }

        [Fact]
        public void A_backup_is_restored_as_a_company_file_holding_what_was_backed_up()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                // The target folder is created before the backup runs.
                var zip = Path.Combine(file.Folder, "Backup", "Company.zip");
                Directory.CreateDirectory(Path.GetDirectoryName(zip));

                var backup = Start<BackupController>(file);
                backup.PerformAction(Action(zip, "Company", Guid.NewGuid()), null);
                backup.SaveLastBackupInformation(Path.GetDirectoryName(zip));
                // Reopening reads the backup folder and date back from the saved company settings.
                file.Reopen();
                Assert.Equal(Path.GetDirectoryName(zip), file.Context().CompanySettings.BackupDirName);
                Assert.NotNull(file.Context().CompanySettings.LastBackupDate);

                var restore = Start<RestoreController>(file);
                Assert.True(restore.IsSupportedFile(zip));
                Assert.False(restore.IsBackupFilePasswordProtected(zip));
                Assert.Equal("Company.myox", restore.GetBackupFileBackupInfo(zip).FileName);
                var info = restore.RestoreDataModel.RestoreInfo;
                info.TargetFilePath = Path.Combine(file.Folder, "Restored", "Company.myox");
                // The restore takes its target from the RestoreInfo object passed as the request.
                restore.PerformAction(Action(zip, "Local", info), null);

                Assert.Equal("Harbour Cafe", CompanyFileDatabase.Open(info.TargetFilePath).Table<Card>().Single().Name);
                // Restoring again to the same target throws IOException, since that file now
                // exists.
                Assert.Throws<IOException>(() => restore.PerformAction(Action(zip, "Local", info), null));
            }
        }

        [Fact]
        public void A_cancelled_backup_leaves_no_archive_and_a_restore_takes_only_zip_backups()
        {
            using (var file = new OpenCompanyFile())
            {
                var zip = Path.Combine(file.Folder, "Cancelled.zip");
                var request = Guid.NewGuid();
                var backup = Start<BackupController>(file);
                // The cancel uses the same request Guid as the backup that follows, and that
                // backup then leaves no archive.
                backup.CancelAction(Action(zip, "Company", request), null);
                backup.PerformAction(Action(zip, "Company", request), null);
                Assert.False(File.Exists(zip));

                var restore = Start<RestoreController>(file);
                // The company file itself is neither a valid zip nor a supported backup.
                Assert.False(restore.FileIsAValidZipFile(file.Path));
                Assert.False(restore.IsSupportedFile(file.Path));
                // Judged from the name alone, since no such file exists.
                Assert.True(restore.IsOldPremierFile("Old.MYO"));
                Assert.Throws<ArgumentException>(() => restore.PerformAction(EntityInfo.Empty, null));
            }
        }

        [Fact]
        public void The_backup_reminder_knows_cloud_files_from_the_file_type_it_is_given()
        {
            using (var file = new OpenCompanyFile())
            {
                Assert.True(Start<BackupAlertAdviseController>(file, new EntityInfo(null, null, CompanyFileType.Online)).IsCloudFile);
                Assert.False(Start<BackupAlertAdviseController>(file, new EntityInfo(null, null, CompanyFileType.Local)).IsCloudFile);
                // Without a file type parameter, reading IsCloudFile throws ArgumentException.
                Assert.Throws<ArgumentException>(() => Start<BackupAlertAdviseController>(file).IsCloudFile);
            }
        }
    }
}
