/*
 * Drives the controller that upgrades an older-format company file. The tests cover how it tells
 * upgradable files by their extension, the rules that stop an upgrade, the copy-then-move steps of
 * an upgrade kept on this computer, and the checks that run before a file is uploaded. Tests that
 * need a company context either open the controller through the file or build it with injected
 * parts, so the older-file reader and the multicurrency scan give fixed answers. The Collection
 * attribute keeps xUnit from running these tests at the same time as other tests in the same
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Library;
using VALNEVIK.Huxley.API.Upgrader;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Migrator;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UpgradeUtility.Multicurrency;
using VALNEVIK.Huxley.Utilities.Compression;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class MigrateFileTests
    {
        [Fact]
        public void An_older_file_the_upgrader_cannot_read_gets_no_region_nor_edition_and_its_upload_fails_as_the_service_is_unreachable()
        {
            using (var file = new OpenCompanyFile())
            {
                var migrate = file.Open<MigrateMyoFileController>(UIViewType.MigrateMyoFile, new EntityInfo(EditMode.New));
                var older = Path.Combine(file.Folder, "Clearwater.dat");
                File.WriteAllText(older, "older format");
                // Setting the source path also sets UpgradedFileName: "Clearwater.dat" gives
                // "Clearwater".
                migrate.DataRecord.SourceMyoFilePath = older;

                Assert.Equal("Clearwater", migrate.DataRecord.UpgradedFileName);
                // A lower-case .dat name is enough to count as upgradable, even though the content
                // is plain text.
                Assert.True(migrate.FileIsV1Upgradable(older));
                // The file cannot be read, so the region comes back as NotSpecified, while asking
                // for the product code throws an unreadable-file error.
                Assert.Equal(ComplianceRegion.NotSpecified, migrate.GetMyoFileComplianceRegion());
                var unreadable = Assert.Throws<HuxleyUpgraderException>(() => migrate.GetMyoFileProductCode(older, out _, out _));
                Assert.Equal(ExceptionCodes.LegacyCompanyFileUnreadable, unreadable.Code);

                var started = false;
                migrate.UploadStarted += (s, e) => started = true;
                // Task.Run keeps the async upload off the test thread, and
                // GetAwaiter().GetResult() rethrows the endpoint error itself rather than wrapping
                // it in an AggregateException. UploadStarted is raised before the connection
                // fails, and neither FileUploaded nor MigrationPerformed gets set.
                Assert.Throws<EndpointNotFoundException>(() => Task.Run(() => migrate.UploadFileToCloudAsync()).GetAwaiter().GetResult());
                Assert.True(started);
                Assert.False(migrate.DataRecord.FileUploaded);
                Assert.False(migrate.DataRecord.MigrationPerformed);
            }
        }

        [Fact]
        public void Only_lowercase_dat_files_are_upgradable_and_multicurrency_or_high_level_features_stop_an_upgrade()
        {
            var migrate = new MigrateMyoFileController();
            // Only a name ending in lower-case .dat passes; an upper-case .DAT ending, .myo and no
            // extension at all are refused.
            Assert.False(migrate.FileIsV1Upgradable(@"C:\Books\Clearwater.DAT"));
            Assert.False(migrate.FileIsV1Upgradable("Clearwater.myo"));
            Assert.False(migrate.FileIsV1Upgradable("Clearwater"));

            var told = new List<string>();
            // Of the five flag combinations below, two allow the upgrade. Across all five calls,
            // the multicurrency notice is raised once and then the features notice once, in that
            // order, and no call raises a notice a second time.
            Assert.False(migrate.IsFileAllowedToUpgrade(true, false, true, () => true, () => told.Add("multicurrency"), () => told.Add("features")));
            Assert.True(migrate.IsFileAllowedToUpgrade(true, true, false, () => true, () => told.Add("multicurrency"), () => told.Add("features")));
            Assert.False(migrate.IsFileAllowedToUpgrade(true, false, false, () => false, () => told.Add("multicurrency"), () => told.Add("features")));
            Assert.False(migrate.IsFileAllowedToUpgrade(false, true, false, () => true, () => told.Add("multicurrency"), () => told.Add("features")));
            Assert.True(migrate.IsFileAllowedToUpgrade(false, false, true, () => true, () => told.Add("multicurrency"), () => told.Add("features")));
            Assert.Equal(new[] { "multicurrency", "features" }, told);
        }

        [Fact]
        public void An_upgrade_to_this_computer_works_on_a_copy_and_puts_the_upgraded_file_in_its_folder()
        {
            using (var file = new OpenCompanyFile())
            {
                var migrate = file.Open<MigrateMyoFileController>(UIViewType.MigrateMyoFile, new EntityInfo(EditMode.New));
                var settings = migrate.DataRecord;
                var older = Path.Combine(file.Folder, "Clearwater.myo");
                File.WriteAllText(older, "older format");
                settings.SourceMyoFilePath = older;
                settings.UpgradedFilePath = Path.Combine(file.Folder, "Library");
                // The upgrade is kept on this computer and goes into a folder that already exists.
                // The source is made read-only so the test can show that the working copy is not.
                settings.AccessLocallySelected = true;
                Directory.CreateDirectory(settings.UpgradedFilePath);
                File.SetAttributes(older, FileAttributes.ReadOnly);
                Assert.True(migrate.CheckIfCompanyFileReadOnly(older));

                // The pre-migrate step copies the source to a temporary file, and that copy is
                // writable even though the source is read-only.
                migrate.DoPreMigrateSteps();
                Assert.False(migrate.CheckIfCompanyFileReadOnly(settings.TempSourceMyoFullFileName));
                // The test writes the migrated temporary file itself, so the post-migrate step has
                // output to move, and nothing exists at the destination yet.
                File.WriteAllText(settings.TempMigratedFullFileName, "upgraded");
                Assert.False(migrate.UpgradedFileAlreadyExists());

                // The post-migrate step moves the output into the chosen folder, named after the
                // source with a .myox extension, and deletes both temporary files.
                Assert.True(migrate.DoPostMigrateSteps());
                Assert.Equal(Path.Combine(file.Folder, "Library", "Clearwater.myox"), settings.FileWithFolderpath);
                Assert.Equal("upgraded", File.ReadAllText(settings.FileWithFolderpath));
                Assert.True(migrate.UpgradedFileAlreadyExists());
                Assert.False(File.Exists(settings.TempSourceMyoFullFileName));
                Assert.False(File.Exists(settings.TempMigratedFullFileName));

                // With a source that does not exist, the copy in the pre-migrate step fails with
                // FileCopyException.
                settings.SourceMyoFilePath = Path.Combine(file.Folder, "Missing.myo");
                Assert.Equal(ExceptionCodes.FileCopyException, Assert.Throws<HuxleyUpgraderException>(() => migrate.DoPreMigrateSteps()).Code);
                // The read-only flag is cleared again so the file is not left read-only after the
                // test.
                File.SetAttributes(older, FileAttributes.Normal);
            }
        }

        [Fact]
        public void A_multicurrency_file_with_corrupt_currency_codes_cannot_be_uploaded()
        {
            using (var file = new OpenCompanyFile())
            {
                // Each scan the controller asks for takes the next entry in the queue. The first
                // has two corrupt codes and the error text "xyz", the second is clean, so the two
                // validations below get different results.
                var scans = new Queue<Scan>(new[] { new Scan(2, "xyz"), new Scan(0, "") });
                // The scan factory ignores the name and token it is given and hands out the queued
                // scans in order.
                var migrate = new MigrateMyoFileController(new MessageBoxAlert(), new OlderFile(), new FileCompressor(), multicurrencyCheckFactory: (name, token) => scans.Dequeue());
                migrate.InitializeController(UIContextFactory.ForController(file.Context(), typeof(MigrateMyoFileController)), new EntityInfo(EditMode.New));
                migrate.DataRecord.SourceMyoFilePath = Path.Combine(file.Folder, "Clearwater.myo");

                var corrupt = migrate.ValidateMultiCurrencyFileForUpload(migrate.DataRecord.SourceMyoFilePath, CancellationToken.None);
                Assert.False(corrupt.CanUpload);
                Assert.Equal(CheckFailReason.MismatchedCurrencyCodes, corrupt.CheckFailReason);
                // The error text comes back in upper case: "xyz" becomes "XYZ".
                Assert.Equal("XYZ", corrupt.MismatchedCurrencyCodes);
                Assert.True(migrate.ValidateMultiCurrencyFileForUpload(migrate.DataRecord.SourceMyoFilePath, CancellationToken.None).CanUpload);
                Assert.Equal(ComplianceRegion.NewZeland, migrate.GetMyoFileComplianceRegion());
            }
        }

        /// <summary>
        /// A fixed scan result in which only the count of corrupt currency codes and the error text
        /// vary. ScanFile does nothing, so Result is ready as soon as the object is built.
        /// </summary>
        private sealed class Scan : IMulticurrencyCheck
        {
            public Scan(int corruptCodes, string errors)
            {
                Result = new Dictionary<MulticurrencyReport, int> { { MulticurrencyReport.CorruptCurrencyCode, corruptCodes } };
                CurrencyCodeErrors = errors;
            }

            public IDictionary<MulticurrencyReport, int> Result { get; }
            public string CurrencyCodeErrors { get; }
            public double TimeTaken => 1;
            public void ScanFile() { }
            public void Dispose() { }
        }

        /// <summary>
        /// Fixed answers for the older-file reader: a set product code with no high-level features
        /// and empty file features, a multicurrency product, and a login check that always passes.
        /// </summary>
        private sealed class OlderFile : IUpgradeUtility
        {
            public ProductCode GetProductCode(string fileName, out bool highLevelFeaturesUsed, out UpgradeFileFeatures fileFeatures)
            {
                highLevelFeaturesUsed = false;
                fileFeatures = default(UpgradeFileFeatures);
                return ProductCode.AccountRightPlus;
            }

            public bool MYOLoginVerifier(RepositoryDetails repositoryDetails, string userName, SecureString password) => true;
            public string GetSerialNumber(string fileName) => "641234567890";
            public int GetCdfid(string fileName) => 7;
            public bool IsMultiCurrencyProduct(string fileName) => true;
            public void Dispose() { }
        }
    }
}
