/*
 * Covers five controller areas against a temporary company file: online restore when the service
 * keeps no backup, sending the file to an accountant, billing activity slips from the invoice
 * summary, turning migration faults into messages, and inviting an employee from a card. Each test
 * drives its controller the way the screen would: it sets DataRecord fields, saves them, and often
 * reopens the file to show the change reached disk. RecordingAlert collects whatever would have
 * been shown. The Collection attribute keeps xUnit from running these tests at the same time as
 * the other company-file tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Migrator;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Controllers.SendToAccountant;
using VALNEVIK.Huxley.UI.Controllers.TimeBilling.TimeBillingInvoice;
using VALNEVIK.Huxley.UI.Framework.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class MigrateRestoreAccountantTests
    {
        /// <summary>
        /// Unlike a recorder that declines, this one answers every call with OK, so any prompt is
        /// accepted and the flow carries on.
        /// </summary>
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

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

        [Fact]
        public void An_online_restore_of_a_file_the_online_service_does_not_keep_fails_and_leaves_the_file_open()
        {
            using (var file = new OpenCompanyFile())
            {
                // Opening through the file shows the restore screen can be created. The test then
                // builds its own controller so the recording alert can be injected.
                Assert.NotNull(file.Open<OnlineRestoreController>(UIViewType.OnlineRestore));

                var alert = new RecordingAlert();
                var restore = new OnlineRestoreController(alert, null, null);
                restore.InitializeController(UIContextFactory.ForController(file.Context(), typeof(OnlineRestoreController)), EntityInfo.Empty);

                // The online service keeps no backup of the file's id.
                restore.RefreshBackupEntries();
                // An empty backup list is not treated as an error, so no alert is shown.
                Assert.Empty(alert.Messages);
                Assert.Empty(restore.OnlineBackupList);

                // The entry is built by hand because the service lists none, so it names a backup
                // the service does not keep.
                var entry = new UIOnlineBackupEntry(new OnlineBackupEntry { Id = 3, Name = "Month end", BlobSize = 1024, CreatedDate = new DateTime(2026, 11, 30, 17, 5, 0) }, "Month end");
                // The restore fails with the company-file-not-found message, sets no restore
                // details and leaves the open file active.
                Assert.Equal(BackupRestoreResult.Failed, restore.RestoreBackupEntry(entry));
                Assert.Equal(Languages.OnlineRestore_CompanyFileNotFound, alert.Messages.Last());
                Assert.Null(restore.RestoreDetails);
                Assert.NotNull(file.Presenter.ActiveCompanyFile);
            }
        }

        [Fact]
        public void Send_to_accountant_keeps_the_linked_accountant_packs_the_file_and_sends_it()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Card 7 is a supplier card that serves as the linked accountant. Its id is what
                // the session setting stores and what is read back after reopening.
                database.Table<Card>().Add(new Card { Id = 7, Type = CardType.Supplier, CardID = "ACC", Name = "Ledger and Co" });
                database.Single<CompanySettings>().CompanyName = "Bayside Bakery";
                database.Save();

                var send = file.Open<SendToAccountantController>(UIViewType.SendToAccountant, new EntityInfo(EditMode.Edit));
                // The default subject is built from the company name, which is why the name is
                // saved before the screen opens.
                Assert.Equal("VALNEVIK Export Data from Bayside Bakery.", send.DataRecord.Subject);
                send.DataRecord.LinkAccountantCardId = 7;
                send.DataRecord.StartReportingMonth = 2;
                // SaveSessionSetting writes the link to the file, so it survives the reopen below.
                send.SaveSessionSetting();

                file.Reopen();

                send = file.Open<SendToAccountantController>(UIViewType.SendToAccountant, new EntityInfo(EditMode.Edit));
                Assert.Equal(7, send.DataRecord.LinkAccountantCardId);

                send.DataRecord.Action = SendToAccountantAction.Email;
                // A unique name keeps the archive in the shared temp folder from clashing with
                // other runs.
                send.DataRecord.MyeFileName = "Send-" + Guid.NewGuid().ToString("N");
                // The archive is expected in the temp folder as the chosen name plus .zip. Its
                // bytes start with "PK", the zip signature, and contain the name plus .hux as an
                // entry name.
                send.CompressFiles(send, true);
                var zip = Path.Combine(Path.GetTempPath(), send.DataRecord.MyeFileName + ".zip");
                try
                {
                    var bytes = File.ReadAllBytes(zip);
                    Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
                    Assert.Contains(send.DataRecord.MyeFileName + ".hux", System.Text.Encoding.ASCII.GetString(bytes));
                    // With the email action, PerformAction is expected to return without throwing.
                    // It sits inside the try so the archive is deleted whichever way it ends.
                    send.PerformAction(new EntityInfo(null, null, EditMode.AddNew, new object[] { null, null, null }), null, send);
                }
                finally
                {
                    File.Delete(zip);
                }

                Assert.False(send.CheckAOEntityId());

                // A date one day before the file's conversion date fails and the conversion date
                // itself passes, so the allowed range includes its start. A missing date also
                // fails.
                var earliest = database.AccountingProperties.ConvertDate;
                Assert.False(send.CheckFinancialDateValidation(earliest.AddDays(-1)));
                Assert.True(send.CheckFinancialDateValidation(earliest));
                Assert.False(send.CheckFinancialDateValidation(null));
            }
        }

        /// <summary>
        /// Builds the invoice summary for one customer. Loading runs on the calling thread, so the
        /// test can read DataList straight after, and the job and employee filters are widened so
        /// they hide no slip.
        /// </summary>
        private static InvoiceSummaryListController InvoiceSummary(OpenCompanyFile file, UIInvoiceList type, int customerId)
        {
            var list = new InvoiceSummaryListController { LoadDataOnBackgroundWorker = false, InvoiceType = type };
            list.ListFilter.AllJobs = true;
            list.ListFilter.AllEmployees = true;
            list.InitializeController(UIContextFactory.ForController(file.Context(), typeof(InvoiceSummaryListController)), new EntityInfo(null, null, EditMode.New, customerId));
            return list;
        }

        [Fact]
        public void Billing_slips_on_the_invoice_summary_leaves_a_slip_billed_in_full_off_both_lists_and_keeps_adjustments()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Client" });
                // The first activity is chargeable by the hour at 100. The second is marked
                // non-chargeable, and only slip 3 uses it, which is the slip missing from the
                // work-in-progress list.
                database.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 100, UnitType = ActivityUnit.Hour });
                database.Table<Activity>().Add(new Activity { Id = 2, Identifier = "ADMIN", Name = "Admin", Rate = 50, IsChargeable = false });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 1, SlipID = "00000001", ProviderCardId = 1, CardId = 2, ActivityId = 1, UnitCount = 2, Rate = 100, Date = new DateTime(2026, 12, 1) });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 2, SlipID = "00000002", ProviderCardId = 1, CardId = 2, ActivityId = 1, UnitCount = 3, Rate = 100, Date = new DateTime(2026, 12, 2) });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 3, SlipID = "00000003", ProviderCardId = 1, CardId = 2, ActivityId = 2, UnitCount = 1, Rate = 50, Date = new DateTime(2026, 12, 3) });
                database.Save();

                var list = InvoiceSummary(file, UIInvoiceList.WorkInProgress, 2);
                Assert.Equal(new[] { 1, 2 }, list.DataList.Select(s => s.Id));
                var first = list.DataList[0];
                // Slip 1 is billed in full: 2 units at 100 comes to 200.
                first.BillInDollar = 200;
                first.BillInUnits = 2;
                var second = list.DataList[1];
                // Slip 2 is adjusted down by half a unit and by 50, and the calculated adjustment
                // count follows the units entered, giving -0.5.
                second.AdjustmentInDollar = -50;
                second.AdjustmentInUnits = -0.5m;
                Assert.Equal(-0.5m, second.CalculatedAdjustmentCount);
                list.SaveChanges(list.DataList.Cast<IUIObject>());

                // The file is reopened so both lists are rebuilt from what was saved.
                file.Reopen();

                var open = InvoiceSummary(file, UIInvoiceList.WorkInProgress, 2);
                // Only slip 2 is still open, with its adjustment kept; slip 1, billed in full, has
                // left the list.
                var remaining = Assert.Single(open.DataList);
                Assert.Equal(2, remaining.Id);
                Assert.Equal(-50, remaining.AdjustmentAmount);
                Assert.Equal(-0.5m, remaining.AdjustmentUnits);
                // The service list shows slip 2 alone, with an actual total of 3 units at 100 =
                // 300 and the -50 adjustment.
                var service = InvoiceSummary(file, UIInvoiceList.Service, 2);
                Assert.Equal(2, Assert.Single(service.DataList).Id);
                Assert.Equal(300, service.ActuaHourTotal);
                Assert.Equal(-50, service.AdjustmentHourTotal);

                // Billing 4 units on a slip that has 3 is refused when saved, with a message about
                // more units than the slip has.
                remaining.BillInDollar = 400;
                remaining.BillInUnits = 4;
                Assert.Contains("more units than it has", Assert.ThrowsAny<Exception>(() => open.SaveChanges(open.DataList.Cast<IUIObject>())).Message);
            }
        }

        [Fact]
        public void A_failed_migration_shows_the_message_of_its_fault_and_stops_validating()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new RecordingAlert();
                var context = new MigrateMyoFileContext(file.Context());
                var processor = new MigrateMyoFileExceptionsProcessor();
                // Every case passes the same fallback message, serial and id, so only the
                // exception varies between calls.
                Func<Exception, MigrateMyoFileExceptionProcessorResult> process = e => processor.Process(e, "Could not migrate.", alert, context, null, "612345678901", 1);

                // Cloud access denied for an individual shows the subscription-admin message and
                // stops validating.
                var denied = process(new System.ServiceModel.FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.CloudAccessDeniedForIndividual));
                Assert.False(denied.ContinueValidating);
                // A timeout, an unreachable endpoint, an offline data centre and an unrelated
                // exception each add one message in call order. The unrelated exception falls back
                // to the message passed in.
                process(new TimeoutException());
                process(new System.ServiceModel.EndpointNotFoundException());
                process(new System.ServiceModel.FaultException<DataCenterOfflineFault>(new DataCenterOfflineFault()));
                process(new InvalidOperationException());
                Assert.Equal(new[] { Languages.MigrateMyoFileWizard_UserNotSubscriptionAdmin, Languages.Cloud_TimeoutError, Languages.Cloud_InternetError_UnableToConnect_NoLocalFile, Languages.MigrateMyoFileWizard_DataCenterOffline, "Could not migrate." }, alert.Messages);

                // An Unauthorized create fault is not turned into a message; the call ends in an
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => process(new System.ServiceModel.FaultException<CreateCompanyFileFault>(CreateCompanyFileFault.Unauthorized)));
            }
        }

        [Fact]
        public void Inviting_an_employee_from_the_card_needs_a_name_and_email_and_is_not_sent_without_an_online_sign_in()
        {
            using (var file = new OpenCompanyFile())
            {
                var invite = file.Open<InviteEmployeeController>(UIViewType.CardFileDialogFlareInviteForm, new EntityInfo(EditMode.New));
                // A new invitation with nothing filled in fails validation; first name, family
                // name and email together make it valid.
                Assert.NotEqual(ValidationState.Valid, invite.Validate());
                invite.DataRecord.FirstName = "Ana";
                invite.DataRecord.FamilyName = "Ruiz";
                invite.DataRecord.EmailAddress = "ana@example.com";
                Assert.Equal(ValidationState.Valid, invite.Validate());
                // With no online sign-in, sending returns false and no id.
                Assert.Equal((false, (int?)null), invite.SendInvitation());
            }
        }
    }
}
