/*
 * Covers the email settings screen, the sent email log, and the program's update and announcement
 * screens, each against a company file opened for the test. The email tests save through a
 * controller, reopen the file, and read the settings back through the company preferences, the
 * container services and a freshly opened controller. The log test puts a message in the outbox
 * through the email provider and then filters the log by type and by date. The update tests run a
 * download to completion, run a scheduler against the update orchestrator, and check that screens
 * opened without their required inputs throw ArgumentNullException.
 */
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.RF.Framework.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.Controllers.EmailAssistant;
using VALNEVIK.Huxley.UI.Controllers.SmartEmail;
using VALNEVIK.Huxley.UI.Model.Facades.SmartEmail;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;
using VALNEVIK.Huxley.UI.Controllers.ProductMessage;
using VALNEVIK.Huxley.UI.Controllers.Update;
using Xunit;

namespace Huxley.Tests
{
    public class EmailAndUpdateTests
    {
        private static EmailAssistantController OpenEmailAssistant(OpenCompanyFile file)
        {
            // The controller is built by hand, not through a screen: it is initialised with a
            // send-email profile context in edit mode, then given its own data record, so the
            // profile is in place before the test edits it.
            var controller = new EmailAssistantController();
            controller.InitializeController(new CompanySendEmailProfileContext(file.Context()), new EntityInfo(null, null, EditMode.Edit));
            controller.InvokeInjectDataRecord(controller.DataRecord);
            return controller;
        }

        [Fact]
        public void Email_assistant_keeps_the_sender_and_online_email_in_the_settings_record()
        {
            using (var file = new OpenCompanyFile())
            {
                var assistant = OpenEmailAssistant(file);
                var profile = (UICompanySendEmailProfile)assistant.DataRecord.CompanySendEmailProfile;
                profile.FromName = "Harbour Traders";
                profile.ReplyToEmail = "accounts@harbour.example";
                // Turned on before saving, so the single SaveChanges stores both the profile and
                // the online email setting.
                assistant.ActivateOnlineEmail();
                assistant.SaveChanges(new[] { assistant.DataRecord });

                file.Reopen();

                // After reopening, the settings are read three ways: the preference flag, the
                // default profile from the service, and a newly opened assistant.
                Assert.True(file.Context().CompanyPreferences.IsOnlineEmail);
                Assert.Equal("accounts@harbour.example", file.Context().CreateService<ICompanySendEmailProfileContainerService>().GetCompanyDefaultSendEmailProfile().ReplyToEmail);
                var reopened = OpenEmailAssistant(file);
                Assert.True(reopened.HasEnabledOnlineEmail());
                Assert.Equal("Harbour Traders", ((UICompanySendEmailProfile)reopened.DataRecord.CompanySendEmailProfile).FromName);
            }
        }

        [Fact]
        public void Email_assistant_refuses_a_bad_reply_address_and_stores_the_default_form_it_falls_back_to()
        {
            using (var file = new OpenCompanyFile())
            {
                var assistant = OpenEmailAssistant(file);
                var profile = (UICompanySendEmailProfile)assistant.DataRecord.CompanySendEmailProfile;
                profile.FromName = "Harbour Traders";
                profile.ReplyToEmail = "not an address";
                // Text that isn't in the form of an address gives at least one error; once the
                // address is valid, validation returns nothing.
                Assert.Contains(assistant.Validate(), r => r.Severity == Severity.Error);
                profile.ReplyToEmail = "accounts@harbour.example";
                Assert.Empty(assistant.Validate());

                // Asking for the invoice's default form name also stores it as the last used
                // value, which the service then returns.
                var name = assistant.GetDefaultFormName(CompanyDefaultFormType.Invoice);
                Assert.Equal(CompanyDefaultForms.GetCompanyDefaultFormNameByType(CompanyDefaultFormType.Invoice), name);
                Assert.Equal(name, file.Context().CreateService<ICompanyDefaultFormContainerService>().GetStoredLastUsedFormsValue(CompanyDefaultFormType.Invoice));
            }
        }
    
        private static SentEmailLogController OpenSentEmailLog(OpenCompanyFile file)
        {
            var controller = new SentEmailLogController();
            var session = (UIContext)file.Context();
            // The log is opened as signed-in user 1, who is set on the context before the
            // controller's context is made from it.
            session.CurrentUser = new VALNEVIK.Huxley.Data.User { Id = 1, UserName = "Administrator" };
            controller.InitializeController(UIContextFactory.ForController(session, typeof(SentEmailLogController)));
            return controller;
        }

        [Fact]
        public void An_email_put_in_the_outbox_is_listed_in_the_sent_email_log_as_queued()
        {
            using (var file = new OpenCompanyFile())
            {
                // The context is made before the provider is used; its value isn't needed here.
                file.Context();
                // Two addresses separated by a semicolon, for invoice number 00000123.
                Assert.True(new MapiEmailProvider().SendMessage("ann@client.example; bob@client.example", "Invoice 00000123", "Please find attached.", EmailResourceType.Invoice, "00000123", null));

                file.Reopen();

                var log = OpenSentEmailLog(file);
                // The All filter shows every type, so the one queued invoice is the only row.
                log.SelectedEmailResourceTypeFilters = log.EmailTypeFilterList.First(f => f.Value == "All").Key;
                var line = new UISmartEmailDetailLog(log.FilterRecord().Single());
                Assert.Equal("00000123", line.DocumentNumber);
                // The semicolon list is split into one delivery status per address, in the order
                // typed.
                Assert.Equal(new[] { "ann@client.example", "bob@client.example" }, line.DeliveryStatuses.Select(d => d.Email));
                log.BuildDeliveryStatusToolTip(line, out var header, out var body);
                // The message has not been sent yet, so its tooltip header is the queued one.
                Assert.Equal(Languages.SendEmailQueued_Header, header);

                // Picks any filter of a single type other than invoices, and the queued invoice
                // must drop out.
                log.SelectedEmailResourceTypeFilters = log.EmailTypeFilterList.Keys.First(k => k.Length == 1 && k[0] != EmailResourceType.Invoice);
                Assert.Empty(log.FilterRecord());
                log.SelectedEmailResourceTypeFilters = log.EmailTypeFilterList.First(f => f.Value == "All").Key;
                // A range of only yesterday leaves out the message queued today.
                log.DateTo = log.DateFrom = System.DateTime.Today.AddDays(-1);
                Assert.Empty(log.FilterRecord());
            }
        }
    
        [Fact]
        public void The_download_screen_shows_the_update_and_passes_on_the_end_of_its_download()
        {
            using (var file = new OpenCompanyFile())
            {
                // The download source is a local file given as a URI, so no network is needed.
                var source = System.IO.Path.Combine(file.Folder, "Setup.exe");
                System.IO.File.WriteAllText(source, "installer");
                var manager = new DownloadStatusManager();
                var update = new UpdateInfo(new UpdateState { NewVersion = "2.4.0", ReleaseNotesHtml = "<p>New</p>" });
                // The update info and the download manager reach the controller through the entity
                // info.
                var download = file.Open<UpdateDownloadController>(UIViewType.UpdateDownload, new EntityInfo(null, null, update, manager));
                Assert.Equal("2.4.0", download.DataSource.NewVersionDetailText);
                var completed = false;
                download.DownloadCompleted += (sender, e) => completed = true;
                manager.Download(new System.Uri(source), System.IO.Path.Combine(file.Folder, "Downloaded.exe"));
                // Polls for up to 500 rounds of 10 ms, about 5 seconds, pumping window messages
                // between waits so the completion handler can run.
                for (var i = 0; i < 500 && !completed; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.True(completed);
                // The downloaded copy holds the same text as the source.
                Assert.Equal("installer", System.IO.File.ReadAllText(System.IO.Path.Combine(file.Folder, "Downloaded.exe")));

                var withoutManager = new UpdateDownloadController();
                // Without the manager in the entity info, initialising throws.
                Assert.Throws<System.ArgumentNullException>(() => withoutManager.InitializeController(file.Context(), new EntityInfo(null, null, update)));
            }
        }

        private sealed class RequestBuilder : IUpdateRequestBuilder
        {
            /// <summary>
            /// Builds a request that keeps only the two flags, so the test can see how the
            /// scheduler passed them on.
            /// </summary>
            public UpdateRequest BuildRequest(IUpdateContext updateContext, bool resume = false, bool waitForLonger = false) => new UpdateRequest { IsResuming = resume, WaitForLonger = waitForLonger };
        }

        [Fact]
        public void An_update_check_through_the_scheduler_asks_the_update_server_and_finds_no_update_on_offer()
        {
            var server = new AccountRight.UpdateServices.Model.Api.UpdateOrchestrator();
            IUpdateScheduler scheduler = new UpdateScheduler(new RequestBuilder(), server);
            // Started with resume and wait-for-longer both true, which the server's last request
            // must echo.
            scheduler.StartUpdate(null, true, true);
            Assert.Null(scheduler.FinishUpdate(System.Threading.CancellationToken.None).NewVersion);
            Assert.True(server.LastRequest.IsResuming && server.LastRequest.WaitForLonger);

            scheduler.StartUpdate(null);
            // A token that is already cancelled may either give null or throw
            // OperationCanceledException; both are accepted.
            var cancelled = new System.Threading.CancellationToken(true);
            try
            {
                Assert.Null(scheduler.FinishUpdate(cancelled));
            }
            catch (System.OperationCanceledException)
            {
            }
            // The do-nothing scheduler also reports no new version.
            Assert.Null(new DoNothingScheduler().FinishUpdate(System.Threading.CancellationToken.None).NewVersion);
        }

        [Fact]
        public void The_announcement_window_shows_the_page_of_the_message()
        {
            using (var file = new OpenCompanyFile())
            {
                var message = new ProductMessageEntity { ContentId = "Release", AnnouncementUrl = new System.Uri("https://example.com/news") };
                var window = new VALNEVIK.Huxley.UI.Controllers.Update.InProductMessagingNotificationController();
                window.InitializeController(file.Context(), new EntityInfo(typeof(ProductMessageEntity), "Release", message));
                Assert.Equal(message.AnnouncementUrl, window.DataSource.AnnouncementUrl);
                // Without the message in the entity info, initialising throws.
                Assert.Throws<System.ArgumentNullException>(() => new VALNEVIK.Huxley.UI.Controllers.Update.InProductMessagingNotificationController().InitializeController(file.Context(), new EntityInfo(typeof(ProductMessageEntity), "Release")));
            }
        }
    
        [Fact]
        public void The_update_check_of_an_opened_file_names_its_edition_and_finds_it_on_this_computer()
        {
            using (var file = new OpenCompanyFile())
            {
                // Built on the active company file, for a full installer update.
                var update = new OpenedCompanyFileUpdateContext(file.Presenter.ActiveCompanyFile, VALNEVIK.Huxley.UI.Controllers.Update.UpdateType.FullInstaller);
                // The region and product code must match the file's product profile; the file is
                // local and writable, so it is neither read-only nor on a remote server, and the
                // server locator names localhost.
                Assert.Equal(file.Context().ProductProfile.ComplianceRegion, update.GetCompanyFileComplianceRegion());
                Assert.Equal(file.Context().ProductProfile.ProductCode, update.GetCompanyFileProductCode());
                Assert.False(update.IsCompanyFileReadOnly());
                Assert.False(update.IsNetworkRemoteServer());
                Assert.Equal("localhost", update.GetServerLocatorInformation().ServerName);
            }
        }
    }
}
