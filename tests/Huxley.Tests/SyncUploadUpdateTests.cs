/*
 * Covers report batches, uploading, downloading and syncing online files, update checks and the
 * offline-file upload screen. Most tests drive controllers on an open company file while the
 * online service cannot be reached. RecordingAlert keeps every alert message and answers OK, so a
 * test can check which messages were shown. WaitFor pumps the message loop so that lists and
 * downloads running in the background can finish. Batch builds a report batch from the editor's
 * own report tree, so batch lines are real tree entries. Tests that check stored data reopen the
 * file first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountRight.UpdateServices.Model.Api;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Reporting;
using VALNEVIK.Huxley.UI.Controllers.Sync;
using VALNEVIK.Huxley.UI.Controllers.Update;
using VALNEVIK.Huxley.UI.Controllers.Upload;
using UploadLocalCompanyFileController = VALNEVIK.Huxley.UI.Controllers.Upload.UploadLocalCompanyFileController;
using LocalFileToCloudCoordinator = VALNEVIK.Huxley.UI.Controllers.Upload.LocalFileToCloudCoordinator;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SyncUploadUpdateTests
    {
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Every Show overload, whatever buttons it is given, records the message and returns
            /// OK, so any question is answered OK.
            /// </summary>
            public DialogResult Show(MessageBoxAlertType type = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return DialogResult.OK;
            }
        }

        /// <summary>
        /// Polls at most 500 times with 10 ms sleeps, about five seconds plus time spent in done
        /// and DoEvents. It returns quietly on timeout, so the assertions after it are what fail.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                // DoEvents lets queued window messages and posted callbacks run on the test thread
                // while it waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static UIReportBatch Batch(ReportBatchesController editor, string name, params ReportTypes[] reports)
        {
            var batch = new UIReportBatch { Name = name };
            // Keeps the tree lines whose report type is among those asked for, in the tree's order
            // rather than the order given.
            foreach (var line in editor.GetReportsTree(RFFactory.GetReportsFactory()).Where(l => reports.Contains(l.ReportType)))
            {
                batch.BatchLines.Add(line);
            }
            return batch;
        }

        [Fact]
        public void A_report_batch_made_from_the_report_tree_is_listed_after_reopening_and_can_be_changed_and_deleted()
        {
            using (var file = new OpenCompanyFile())
            {
                var editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                // InsertItem stores the batch; after reopening it is read only through the list
                // controller.
                editor.InsertItem(Batch(editor, "Month end", ReportTypes.BalanceSheet, ReportTypes.ProfitAndLoss));

                file.Reopen();
                var list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                // DataList may still be null right after the list opens, so the wait checks for
                // null before counting.
                WaitFor(() => list.DataList != null && list.DataList.Count == 1);
                var row = list.DataList.Single();
                Assert.Equal("Month end", row.BatchName);
                var stored = list.GetReportBatch(row.Id);
                // The stored lines must come back as balance sheet then profit and loss.
                Assert.Equal(new[] { ReportTypes.BalanceSheet, ReportTypes.ProfitAndLoss }, stored.BatchLines.Select(l => l.ReportType).ToArray());
                // The print period list's last entry must have the key LastYear.
                Assert.Equal(ReportBatchPeriod.LastYear, list.GetReportBatchPrintPeriodList().Last().Key);

                // A fresh editor saves a batch carrying the old batch's id. UpdateItem replaces
                // the stored lines, so only trial balance remains.
                editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                var changed = Batch(editor, "Month end", ReportTypes.TrialBalance);
                changed.Id = row.Id;
                editor.UpdateItem(changed);
                file.Reopen();
                list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                WaitFor(() => list.DataList != null && list.DataList.Count == 1);
                Assert.Equal(new[] { ReportTypes.TrialBalance }, list.GetReportBatch(row.Id).BatchLines.Select(l => l.ReportType).ToArray());

                // Deleting the one row leaves an empty list after reopening. The wait checks only
                // that DataList is set, since the expected count is zero.
                list.DeleteItem(list.DataList.Single());
                file.Reopen();
                list = file.Open<ReportBatchesListController>(UIViewType.ReportBatchesList);
                WaitFor(() => list.DataList != null);
                Assert.Empty(list.DataList);
            }
        }

        [Fact]
        public void A_report_batch_needs_a_name_of_its_own()
        {
            using (var file = new OpenCompanyFile())
            {
                var editor = file.Open<ReportBatchesController>(UIViewType.ReportBatches, new EntityInfo(EditMode.New));
                // A one-space name is refused. After Tax time is stored, a second batch with that
                // name is refused even with different reports.
                Assert.Throws<HuxleyValidationException>(() => editor.InsertItem(Batch(editor, " ", ReportTypes.BalanceSheet)));
                editor.InsertItem(Batch(editor, "Tax time", ReportTypes.BalanceSheet));
                Assert.Throws<HuxleyValidationException>(() => editor.InsertItem(Batch(editor, "Tax time", ReportTypes.TrialBalance)));
            }
        }

        [Fact]
        public void Uploading_a_file_the_online_service_refuses_leaves_it_in_the_library_and_removes_the_copy_set_aside()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new RecordingAlert();
                // The controller is given a factory that receives the company file and schema
                // version. The factory builds the upload manager and coordinator on the file's
                // cloud file service, the local file system, the recent-files manager and the
                // local library path helper.
                var upload = new UploadLocalCompanyFileController(alert, (cf, schemaVersion) => new LocalFileToCloudCoordinator(cf,
                    new FileUploadManager(cf.Application.CreateCollabService<ICloudFileClientService>(), schemaVersion),
                    new FileSystem(), cf.Application.CreateCollabService<ICloudFileClientService>(), null, MRUManager.GetInstance(), new MyLocalLibraryPathHelper()));
                // InitializeController takes the context made for this controller type, with the
                // open file passed as an IUICompanyFile.
                upload.InitializeController(UIContextFactory.ForController(file.Context(), typeof(UploadLocalCompanyFileController)), new EntityInfo(typeof(IUICompanyFile), null, file.Presenter.ActiveCompanyFile));
                var failed = false;
                upload.UploadFailed += (sender, e) => failed = true;
                // With Synchronous set, the test checks the outcome right after
                // StartCompanyFileUpLoad without waiting.
                upload.Synchronous = true;

                upload.StartCompanyFileUpLoad();

                // The refusal must raise UploadFailed, leave the upload incomplete, show the
                // upload error message and keep the original file. No copy may remain in the local
                // library's .uploads folder.
                Assert.True(failed);
                Assert.False(upload.Model.UploadCompleted);
                Assert.Contains(VALNEVIK.Huxley.UI.Resources.Languages.Sync_File_Upload_Error, alert.Messages);
                Assert.True(File.Exists(file.Path));
                Assert.False(File.Exists(Path.Combine(new MyLocalLibraryPathHelper().GetLocalLibraryRoot(), ".uploads", Path.GetFileName(file.Path))));
            }
        }

        [Fact]
        public void Downloading_and_syncing_an_online_file_while_the_online_service_cannot_be_reached_end_in_a_fault_and_leave_no_local_copy()
        {
            using (var file = new OpenCompanyFile())
            {
                var syncFiles = new Huxley.Sync.Client.SyncFileOperations();
                var fileName = "Download " + Guid.NewGuid().ToString("N") + ".myox";
                // The download runs once with checkout and once without. Each time it must end in
                // an Unknown fault with downloading stopped. No sync-folder file may be left under
                // the name, with or without its extension.
                foreach (var checkOut in new[] { true, false })
                {
                    var download = file.Open<DownloadOnlineCompanyFileController>(UIViewType.DownloadCompanyFile, new EntityInfo(null, null, file.Presenter.ActiveCompanyFile, fileName, checkOut));
                    CheckoutFault? fault = null;
                    download.DownloadFailed += f => fault = f;
                    download.StartCompanyFileDownload();
                    WaitFor(() => fault != null);
                    Assert.Equal(CheckoutFault.Unknown, fault);
                    Assert.False(download.Model.IsDownloading);
                    Assert.False(syncFiles.SyncFileExists(Path.GetFileNameWithoutExtension(fileName)));
                    Assert.False(syncFiles.SyncFileExists(fileName));
                    // Screens are closed before the next round, so that round opens its own
                    // download screen.
                    file.Presenter.CloseAllFormsExcept();
                }

                // Syncing down fails the same way, and its status message must be the sync-failed
                // status bar text.
                var syncDown = file.Open<SyncDownOnlineCompanyFileProgressBarController>(UIViewType.SyncDownOnlineCompanyFile);
                CheckoutFault? syncFault = null;
                syncDown.DownloadFailed += f => syncFault = f;
                syncDown.StartSyncing();
                WaitFor(() => syncFault != null);
                Assert.Equal(CheckoutFault.Unknown, syncFault);
                Assert.Equal(VALNEVIK.Huxley.UI.Resources.Languages.MDIParentForm_SyncFailedStatusBarMsg, syncDown.Model.StatusMessage);
            }
        }

        [Fact]
        public void An_update_check_asks_about_the_open_file_and_the_running_version_and_asks_nothing_when_no_update_is_wanted()
        {
            using (var file = new OpenCompanyFile())
            {
                var application = new UIApplication();
                var orchestrator = new UpdateOrchestrator();
                // The orchestrator keeps the last request it received, which the test reads after
                // each FinishUpdate.
                var scheduler = new UpdateScheduler(new UpdateRequestBuilder(application, "https://updates.example/check"), orchestrator);

                scheduler.StartUpdate(new OpenedCompanyFileUpdateContext(file.Presenter.ActiveCompanyFile, UpdateType.ClientInstaller));
                // FinishUpdate is given a token that never cancels, and it must return update
                // info.
                var info = scheduler.FinishUpdate(CancellationToken.None);

                var request = orchestrator.LastRequest;
                Assert.True(request.IsClientInstallerUpdate);
                Assert.Equal(new Version(application.Version.Major, application.Version.Minor, 0, 0), request.VersionOfProduct);
                Assert.Equal(file.Presenter.ActiveCompanyFile.ProductProfile.ComplianceRegion.ToString(), request.CountryCode);
                Assert.Contains(new Version(application.Version.Major, application.Version.Minor), request.InstalledVersions);
                Assert.NotNull(info);

                // With UpdateType.None a request still reaches the orchestrator, but it has no
                // country code and no service address.
                scheduler.StartUpdate(new OpenedCompanyFileUpdateContext(file.Presenter.ActiveCompanyFile, UpdateType.None));
                scheduler.FinishUpdate(CancellationToken.None);
                Assert.Null(orchestrator.LastRequest.CountryCode);
                Assert.Null(orchestrator.LastRequest.ServiceUrl);
            }
        }

        [Fact]
        public void An_offline_file_is_checked_for_activation_before_upload_and_an_unactivated_one_is_told_apart()
        {
            using (var file = new OpenCompanyFile())
            {
                // A new company file is created beside the open one and saved.
                var offlinePath = Path.Combine(file.Folder, "Offline.hux");
                VALNEVIK.Huxley.Services.Core.CompanyFileDatabase.Create(offlinePath).Save();
                var upload = file.Open<UploadOfflineFileController>(UIViewType.UploadOfflineFile, new EntityInfo(EditMode.New));
                Assert.NotNull(upload);
                Assert.NotNull(upload.DataRecord);
                // A new upload screen starts with an empty source path, not null.
                Assert.Equal(string.Empty, upload.DataRecord.SourceMyoFilePath);
                // A one-space path gives ValidationFailed while the new file gives NotActivated,
                // so an unusable path and an unactivated file get different results.
                Assert.Equal(OfflineFileActivationValidationResult.ValidationFailed, upload.ValidateOfflineFileActivationState(" "));
                Assert.Equal(OfflineFileActivationValidationResult.NotActivated, upload.ValidateOfflineFileActivationState(offlinePath));
            }
        }
    }
}
