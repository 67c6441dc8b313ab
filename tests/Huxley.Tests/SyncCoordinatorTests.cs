/*
 * Checks sync decisions made around an online company file. One test asks whether a local copy's
 * program version differs from the online file. Another checks how the sync coordinator treats an
 * open file when the server cannot be reached. The last checks that checkout is refused for a file
 * that is not online. ListingCloudFiles answers the file listing from a fixed array and inherits
 * every other call. The first test creates a real sync-folder file and link entry and removes both
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using Huxley.Sync.Client.Providers;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Collaboration.Services;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class SyncCoordinatorTests
    {
        /// <summary>The online service as it would be when reachable, listing the given files.</summary>
        private sealed class ListingCloudFiles : CloudFileClientService, ICloudFileClientService
        {
            /// <summary>
            /// Returned as given. Built with no arguments it is an empty array, so no file is
            /// listed.
            /// </summary>
            private readonly CloudFileDisplayInfo[] _files;

            public ListingCloudFiles(params CloudFileDisplayInfo[] files)
            {
                _files = files;
            }

            /// <summary>
            /// Explicit interface implementation: only calls made through ICloudFileClientService
            /// reach this listing.
            /// </summary>
            IEnumerable<CloudFileDisplayInfo> ICloudFileClientService.ListCompanyFiles() => _files;
        }

        [Fact]
        public void A_local_copy_differs_from_the_online_file_unless_both_have_one_program_version()
        {
            var operations = new SyncFileOperations();
            var links = new SyncLinkCreationService();
            var onlineId = Guid.NewGuid();
            // The copy's name carries the online id in N format, keeping it apart from other runs'
            // copies.
            var path = operations.EnsureSyncFolderPath("Copy-" + onlineId.ToString("N") + ".myox");
            // A new database is saved at the path and linked to the online id together with a new
            // second GUID.
            CompanyFileDatabase.Create(path).Save();
            links.AddSyncLinkEntry(onlineId, Guid.NewGuid(), path);
            try
            {
                var metaData = new FileMetadataService(false).GetFileMetaData(path);
                var sameVersion = new ListingCloudFiles(new CloudFileDisplayInfo { Id = onlineId, Version = metaData["MajorVersion"] + "." + metaData["MinorVersion"] + ".0.0" });
                var newerVersion = new ListingCloudFiles(new CloudFileDisplayInfo { Id = onlineId, Version = (int.Parse(metaData["MajorVersion"]) + 1) + ".0.0.0" });

                // Same major and minor counts as no difference and a higher major counts as
                // different. With the base service in place of the listing, the answer is also
                // different.
                Assert.False(CSMDIParentController.IsLocalFileVersionDifferentToOnline(operations, links, sameVersion, onlineId));
                Assert.True(CSMDIParentController.IsLocalFileVersionDifferentToOnline(operations, links, newerVersion, onlineId));
                Assert.True(CSMDIParentController.IsLocalFileVersionDifferentToOnline(operations, links, new CloudFileClientService(), onlineId));

                // With the local file removed but its link kept, the versions count as different
                // even against the matching listing.
                operations.RemoveSyncFile(path);
                Assert.True(CSMDIParentController.IsLocalFileVersionDifferentToOnline(operations, links, sameVersion, onlineId));
            }
            finally
            {
                // Runs even when an assertion fails. The link entry and file are removed, the file
                // through the Try form since it may already be gone.
                links.RemoveSyncLinkEntry(onlineId, path);
                operations.TryRemoveSyncFile(path);
            }
        }

        [Fact]
        public void A_local_file_gets_no_auto_sync_and_a_sync_against_the_unreachable_server_reports_its_fault_and_blocks_the_next()
        {
            using (var file = new OpenCompanyFile())
            {
                // Auto sync is started on the locally opened file and must then be reported
                // unavailable.
                var coordinator = new SyncCoordinator(new FileSyncService(), new SyncLinkCreationService(), file.Presenter.ActiveCompanyFile, new SyncFileOperations(), TaskScheduler.Default);
                coordinator.StartAutoSync();
                Assert.False(coordinator.IsAutoSyncAvailable);
                Assert.False(coordinator.IsNotSyncableLocalFile);

                var statuses = new List<SyncStatus>();
                var faulted = new ManualResetEventSlim();
                // Progress can arrive off the test thread through the default scheduler. The fault
                // is therefore signalled with an event the test waits on for up to five seconds.
                coordinator.CloudSyncProviderProgress += (sender, e) =>
                {
                    statuses.Add(e.JobStatus);
                    if (e.JobStatus == SyncStatus.Faulted)
                    {
                        faulted.Set();
                    }
                };
                var details = new SyncDetails { CompanyFileId = Guid.NewGuid() };
                coordinator.BeginSync(details);
                Assert.True(faulted.Wait(5000));
                // The one sync attempt goes Determining then Faulted, and auto sync is left off.
                Assert.Equal(new List<SyncStatus> { SyncStatus.Determining, SyncStatus.Faulted }, statuses);
                Assert.False(coordinator.IsAutoSync);

                // A second BeginSync with the same details must raise no further progress within
                // 300 ms, so the count stays at two; the sync is then cancelled.
                coordinator.BeginSync(details);
                Thread.Sleep(300);
                Assert.Equal(2, statuses.Count);
                coordinator.CancelSync();
            }
        }

        [Fact]
        public void Checking_out_is_refused_for_a_file_that_is_not_online()
        {
            using (var file = new OpenCompanyFile())
            {
                var context = file.Context();
                var alerts = new MessageBoxAlert();
                var checkout = new CheckoutCompanyFileCoordinator(file.Presenter, alerts, context.CreateService<IUserService>(), new UIApplication(),
                    new FileSyncService(), new SyncLinkCreationService(), new SyncFileOperations(), context.CreateService<ILicenceService>(),
                    new WritableCompanyFileHelper(file.Presenter, new UIApplication(), new OnlineCompanyFileHelper()), new CloudFileClientService(),
                    file.Presenter.ActiveCompanyFile.Preferences);

                // The open file is local, so Checkout throws InvalidOperationException and leaves
                // the cancelled, success and open-offline flags all false.
                Assert.Throws<InvalidOperationException>(() => checkout.Checkout(file.Presenter.ActiveCompanyFile));
                Assert.False(checkout.IsCancelled || checkout.Success || checkout.OpenOfflineFile);
            }
        }
    }
}
