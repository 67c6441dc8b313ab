/*
 * Exercises attachments, product messages, per-user synchronisation settings, company file
 * check-in and update offers, each against a company file opened for that test. Attachments are
 * opened through their controller as a sale's attachment screen would open them. WaitFor pumps
 * window messages while background work finishes. Each test then checks what was written beside
 * the company file, or what was reported back through events and data records. Several tests
 * reopen the file to prove that settings and attachment lists are kept.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Attachments;
using VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync;
using VALNEVIK.Huxley.UI.Controllers.ProductMessage;
using VALNEVIK.Huxley.UI.Controllers.Sync;
using VALNEVIK.Huxley.UI.Controllers.Update;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class OnlineFilesAndAttachmentsTests
    {
        /// <summary>
        /// Pumps window messages and sleeps 10 ms up to 500 times, about five seconds in all. It
        /// returns silently on timeout, so the assertion after it is what reports the failure.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>The attachments of a sale, as the sale's attachments screen opens them.</summary>
        private static AttachmentsController OpenAttachments(OpenCompanyFile file, string saleUid)
        {
            var controller = new AttachmentsController();
            // Edit mode keyed by saleUid ties the controller to that sale, so each Guid sees only
            // its own attachments.
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(AttachmentsController)), new EntityInfo(null, null, EditMode.Edit, "saleUid", saleUid));
            foreach (NewDocumentState state in Enum.GetValues(typeof(NewDocumentState)))
            {
                // A 1x1 bitmap for every NewDocumentState fills the image table, so no state lacks
                // an image when documents are added.
                controller.DocumentStateImages[state] = new Bitmap(1, 1);
            }
            var loaded = false;
            // The handler is attached before DataList is first read, so a load that completes
            // during that read still sets loaded.
            controller.OnDataListLoadCompleted += (sender, e) => loaded = true;
            Assert.NotNull(controller.DataList);
            WaitFor(() => loaded);
            return controller;
        }

        [Fact]
        public void A_file_attached_to_a_sale_is_kept_beside_the_company_file_and_listed_with_that_sale_only()
        {
            using (var file = new OpenCompanyFile())
            {
                var sale = Guid.NewGuid().ToString();
                var attachments = OpenAttachments(file, sale);
                attachments.AddNewDocument(Path.Combine(file.Folder, "Receipt.pdf"), new byte[] { 1, 2, 3 });
                // Waits until the upload queue is empty, after which the bytes are expected under
                // Company Attachments beside the company file.
                WaitFor(() => attachments.AttachmentsToUpload.Count == 0);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(file.Folder, "Company Attachments", "Receipt.pdf")));

                file.Reopen();
                attachments = OpenAttachments(file, sale);
                var document = attachments.DataList.Single();
                Assert.Equal("Receipt.pdf", document.FileName);
                // A different sale Guid lists nothing, so attachments are filed per sale.
                Assert.Empty(OpenAttachments(file, Guid.NewGuid().ToString()).DataList);

                // Deleting removes both the listed document and the stored file.
                attachments.DeleteDocument(document.DocumentId);
                Assert.Empty(attachments.DataList);
                Assert.False(File.Exists(Path.Combine(file.Folder, "Company Attachments", "Receipt.pdf")));
            }
        }

        [Fact]
        public void A_file_that_is_empty_too_large_or_of_another_kind_is_not_attached()
        {
            using (var file = new OpenCompanyFile())
            {
                var attachments = OpenAttachments(file, Guid.NewGuid().ToString());
                attachments.AddNewDocument("Empty.pdf", new byte[0]);
                // Three refused files: one with no bytes, one of 10485761 bytes, and a .docx. Each
                // is expected to stay queued with the state that names its reason.
                attachments.AddNewDocument("Large.pdf", new byte[10485761]);
                attachments.AddNewDocument("Letter.docx", new byte[] { 1 });
                // The folder is never expected to appear, so this waits the full bound, giving any
                // stray write time to happen before its absence is asserted.
                WaitFor(() => Directory.Exists(Path.Combine(file.Folder, "Company Attachments")));
                Assert.Equal(new[] { NewDocumentState.EmptyFile, NewDocumentState.FileExceedsMaxSize, NewDocumentState.InvalidFileType },
                    attachments.AttachmentsToUpload.Select(d => d.DocumentState).ToArray());
                Assert.False(Directory.Exists(Path.Combine(file.Folder, "Company Attachments")));
            }
        }

        [Fact]
        public void Product_messages_come_only_from_a_configured_message_server_and_a_kept_message_remembers_not_to_show_again()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = (VALNEVIK.Huxley.UI.Model.Facades.Common.UIContext)file.Context();
                session.CurrentUser = new VALNEVIK.Huxley.Data.User { Id = 1, UserName = "Administrator" };
                // Announce returns a task; with no message server configured it is expected to
                // complete without opening a message window.
                var announced = new InProductMessaging(session).Announce(VALNEVIK.Huxley.UI.Controllers.ProductMessage.UpdateType.FullInstaller);
                WaitFor(() => announced.IsCompleted);
                Assert.True(announced.IsCompleted);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.InProductMessaging));

                var kept = new ArlPersistedMessageData { MessageId = "Welcome", MessageContent = "info.example/welcome", Trigger = "CompanyFile.Open" }.ConvertToProductMessage();
                Assert.Equal(new Uri("http://info.example/welcome"), kept.AnnouncementUrl);
                var message = new LocalMessageEntity { ContentId = kept.ContentId, AnnouncementUrl = kept.AnnouncementUrl };
                var window = new VALNEVIK.Huxley.UI.Controllers.ProductMessage.InProductMessagingNotificationController();
                window.InitializeController(file.Context(), new EntityInfo(typeof(ProductMessageEntity), message.ContentId, message));
                Assert.Equal(message.AnnouncementUrl, window.DataSource.AnnouncementUrl);
                // Passing true on close marks the message as not to be shown again.
                window.PingBackServerOnClose(true);
                Assert.True(message.DontShowAgain);
            }
        }
    
        private static OutlookSynchronisationSettingsController OpenOutlookSettings(OpenCompanyFile file)
        {
            var session = (VALNEVIK.Huxley.UI.Model.Facades.Common.UIContext)file.Context();
            // A current user is set because the settings are read and saved for that user.
            session.CurrentUser = new VALNEVIK.Huxley.Data.User { Id = 1, UserName = "Administrator" };
            var settings = new OutlookSynchronisationSettingsController();
            settings.InitializeController(session, EntityInfo.Empty);
            return settings;
        }

        [Fact]
        public void Outlook_synchronisation_settings_are_kept_for_the_user_and_offer_only_fields_not_already_chosen()
        {
            using (var file = new OpenCompanyFile())
            {
                var settings = OpenOutlookSettings(file);
                // A fresh file starts with None in the first field.
                Assert.Equal("None", settings.UserSettings1);
                settings.UserSettings1 = "Spouse";
                settings.UserSettings2 = "Birthday";
                settings.UserSettings3 = "None";
                settings.UserSettings4 = true;
                Assert.True(settings.SaveSettings());

                file.Reopen();

                settings = OpenOutlookSettings(file);
                Assert.Equal(new[] { "Spouse", "Birthday", "None" }, new[] { settings.UserSettings1, settings.UserSettings2, settings.UserSettings3 });
                Assert.True(settings.UserSettings4);
                // With Spouse and None passed, Spouse is left out of the offered fields, while
                // Anniversary, Birthday, None and Categories remain, in that order.
                Assert.Equal(new[] { CustomField.Anniversary, CustomField.Birthday, CustomField.None, CustomField.Categories },
                    settings.GetCustomFieldEnum(CustomField.Spouse, CustomField.None).Select(f => f.Key).ToArray());
            }
        }
    
        [Fact]
        public void Checking_in_a_file_the_online_service_does_not_keep_closes_as_failed_with_the_reason()
        {
            using (var file = new OpenCompanyFile())
            {
                // A new Guid names a file the online service does not hold, so the sync is
                // expected to fail.
                var checkIn = file.Open<CheckInCompanyFileController>(UIViewType.CheckInCompanyFile, new EntityInfo(null, null, EditMode.None, Guid.NewGuid()));
                CheckInCompanyFileController.CloseDialogEventArgs closed = null;
                var cancelStates = new System.Collections.Generic.List<bool>();
                checkIn.CloseDialogRequested += (sender, e) => closed = e;
                checkIn.CancelButtonEnableChanged += (sender, e) => cancelStates.Add(e.CancelButtonEnabled);
                // Both handlers are attached before StartSync, so events raised during the sync
                // are not missed.
                checkIn.StartSync();
                WaitFor(() => closed != null);
                Assert.False(closed.SyncSuccessful);
                // The failure carries the service's CompanyFileNotFoundFault. The cancel button is
                // enabled exactly once, and progress stops at step 1 of 10.
                Assert.IsType<System.ServiceModel.FaultException<VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts.CompanyFileNotFoundFault>>(closed.Exception);
                Assert.Equal(new[] { true }, cancelStates);
                Assert.Equal(1, checkIn.DataRecord.CurrentProgress);
                Assert.Equal(10, checkIn.DataRecord.TotalProgress);
            }
        }
    
        private sealed class OfferedUpdate : VALNEVIK.Huxley.UI.Controllers.Update.IUpdateInfo
        {
            public string NewVersion => "2.3.5";
            public string ReleaseNotesHtml => "<p>New</p>";
        }

        /// <summary>
        /// Supplies no serial number and the default region and product code; Remote alone decides
        /// whether the file counts as being on a network server.
        /// </summary>
        private sealed class FileOnServer : IUpdateContext
        {
            public bool Remote { get; set; }
            public string GetCompanyFileSerialNumber() => string.Empty;
            public bool IsCompanyFileReadOnly() => false;
            public VALNEVIK.Huxley.API.Configuration.ComplianceRegion GetCompanyFileComplianceRegion() => default(VALNEVIK.Huxley.API.Configuration.ComplianceRegion);
            public VALNEVIK.Huxley.API.Configuration.ProductCode GetCompanyFileProductCode() => default(VALNEVIK.Huxley.API.Configuration.ProductCode);
            public VALNEVIK.Huxley.UI.Controllers.Update.UpdateType UpdateType => VALNEVIK.Huxley.UI.Controllers.Update.UpdateType.FullInstaller;
            public bool IsNetworkRemoteServer() => Remote;
            /// <summary>
            /// The server locator information is a freshly made dynamic instance.
            /// </summary>
            public VALNEVIK.Huxley.UI.Model.Interfaces.IServerAddressInfomation GetServerLocatorInformation() => VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.UI.Model.Interfaces.IServerAddressInfomation>.NewInstance();
        }

        [Fact]
        public void An_offered_update_can_be_installed_now_unless_the_remote_file_server_is_known_to_lack_that_version()
        {
            using (var file = new OpenCompanyFile())
            {
                var local = file.Open<UpdateNotifyController>(UIViewType.UpdateNotify, new EntityInfo(null, null, new OfferedUpdate(), new FileOnServer()));
                Assert.Equal("<p>New</p>", local.GetHtmlForBrowser());
                Assert.True(local.CanUpdateNow);
                // The first dialog is closed before the second is opened.
                file.Presenter.CloseAllFormsExcept();

                var remote = file.Open<UpdateNotifyController>(UIViewType.UpdateNotify, new EntityInfo(null, null, new OfferedUpdate(), new FileOnServer { Remote = true }));
                // With Remote set, the update is still expected to be installable now.
                Assert.True(remote.CanUpdateNow);
            }
        }
    }
}
