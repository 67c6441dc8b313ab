/*
 * Runs the program's online-service screens end to end inside an opened company file, then checks
 * what the online side kept once the file is reopened. The online side covers single touch
 * payroll, super payment batches, onboarding invitations, electronic payments and the in tray's
 * e-mail address. PaysRecorded builds the payroll data that the payroll tests need.
 * AnswerAccountSignIn and the helpers of OnlineSignInAndFilesTests answer modal dialogs from a
 * WinForms timer, so each must be started before the press that opens its dialog. Every test signs
 * out at its end so the next one starts with no online session.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Services.Onboarding;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.Utilities.Online;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The online services' working replacements reached from the program's screens: single touch payroll, the super clearing house and onboarding.</summary>
    [Collection("Company file")]
    public class OnlineServicesTests
    {
        /// <summary>
        /// Shared with PayRunTests so that the dated prompts and date ranges here fall on the pays
        /// that PayRunTests' parameters record.
        /// </summary>
        private static readonly DateTime Payday = PayRunTests.Payday;

        /// <summary>
        /// The cast assumes the presenter's active file is a CompanyFileDatabase; any other kind
        /// throws InvalidCastException. Each call reads the presenter again, so after file.Reopen
        /// it returns the reopened database rather than a stale one.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>The two employees of the payroll jobs, paid into one super fund, their weekly pays to payday recorded.</summary>
        private static CompanyFileDatabase PaysRecorded(OpenCompanyFile file)
        {
            // PayrollJobsTests.Setup supplies the employees and payroll categories; the super test
            // later expects exactly two grid rows from them.
            var db = PayrollJobsTests.Setup(file);
            // Id 1 is the value every employee's payroll details point to on the next line.
            db.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 1, Description = "Good Super Fund" });
            // Pointing every employee at the one fund puts both employees' super into a single
            // batch.
            db.Table<EmployeePayrollDetails>().ToList().ForEach(d => d.SuperannuationFundId = 1);
            // Maps each category by type: wages to GrossPayments, tax to PaygWithholding,
            // superannuation to SuperannuationGuarantee, and every other type to NotReportable. A
            // wages category therefore reports its amounts as gross payments.
            db.FindAll<PayrollCategory>().ToList().ForEach(c => c.StpCategory = c.Type == PayrollCategoryType.Wages ? STPCategory.GrossPayments : c.Type == PayrollCategoryType.Tax ? STPCategory.PaygWithholding : c.Type == PayrollCategoryType.Superannuation ? STPCategory.SuperannuationGuarantee : STPCategory.NotReportable);
            // Saved before PayRunContext reads the file through file.Context, so the pay run sees
            // the fund and the STP categories.
            db.Save();
            var payRun = new PayRunContext(file.Context());
            payRun.StartPayRun(PayRunTests.Parameters(VALNEVIK.Huxley.API.Enums.Payroll.EmployeePaymentFrequency.Weekly), null);
            // ExecutePayRun must return an empty collection; any entry fails the test here, before
            // the online steps begin.
            Assert.Empty(payRun.ExecutePayRun(payRun.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true));
            return db;
        }

        /// <summary>Answers the next online account sign-in dialogs with the name and password typed and Sign In.</summary>
        internal static void AnswerAccountSignIn(string name, int times)
        {
            // Kept in the same static field as the sign-in answerer, so the open file's cleanup
            // stops this timer too. The 20 ms ticks run on the UI thread while a modal dialog
            // pumps messages, which is how the answer lands while ShowDialog blocks the test.
            var timer = OnlineSignInAndFilesTests.Answering = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // Only a visible dialog of this view type is answered; otherwise the tick returns
                // and the next tick polls again.
                var dialog = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.OAuthAuthenticationViewDialog && v.Visible);
                if (dialog == null) return;
                ((UIOAuthCredentials)dialog.DataRecord).UserName = name;
                ((UIOAuthCredentials)dialog.DataRecord).Password = "secret";
                Press(dialog, "Sign In");
                // The count falls after each dialog answered, so a count of 2 answers two sign-ins
                // and then stops the timer.
                if (--times == 0) timer.Stop();
            };
            timer.Start();
        }

        [Fact]
        public void A_file_without_an_abn_shown_its_readiness_list_from_the_stp_landing_screen_is_registered_once_put_right_lodges_a_pay_run_and_its_declaration_is_recorded_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                PaysRecorded(file);
                OnlineServerFolder.Path = Path.Combine(Path.GetTempPath(), "huxley-online-" + Guid.NewGuid().ToString("N"));
                file.Window.Show();
                // The not-ready message's first button, Check Payroll Details, answers OK.
                var alert = new PayRunTests.AnsweringAlert(m => m == VALNEVIK.Huxley.UI.Resources.Languages.SingleTouchPayroll_NotReadyForOnboarding_Message ? DialogResult.OK : DialogResult.Yes);
                file.Presenter.MessageBoxAlert = alert;
                // Up to ten online sign-in dialogs are answered during this flow; the timer stops
                // after the tenth.
                OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com", 10);

                // The readiness check stops a file with no ABN and lists it; put right, the check passes and the portal registers the file.
                var landing = ScreenReachTests.FromScreensMenu(file, UIViewType.SingleTouchPayrollLanding);
                Press(landing, "Launch Payroll Reporting Portal");
                // Single proves that the not-ready message was the only message raised so far.
                Assert.Equal(VALNEVIK.Huxley.UI.Resources.Languages.SingleTouchPayroll_NotReadyForOnboarding_Message, alert.Messages.Single());
                var readiness = View(file, UIViewType.SingleTouchPayrollReadinessCheckView);
                // Polls until the readiness grid has filled its rows.
                WaitFor(() => Rows(readiness).Count > 0);
                // The missing ABN is the one and only finding listed.
                Assert.Equal("ABN", Rows(readiness).Cast<VALNEVIK.Huxley.UI.Model.Interfaces.IUIStpReadinessSummary>().Single().Kind);
                var company = ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo);
                ViewFieldsTests.Field(company, null, "Company Name").Text = "Harbour Traders";
                // Recording the company details with an ABN is what lets the rerun check pass.
                ViewFieldsTests.Field(company, null, "ABN").Text = "53 004 085 616";
                Press(company, "Record");
                Press(readiness, "Rerun Check");
                Assert.Equal(VALNEVIK.Huxley.UI.Resources.Languages.SingleTouchPayroll_DataCheck_Success_Message, alert.Messages.Last());
                // A passing rerun closes the readiness view on its own.
                Assert.True(readiness.IsDisposed);
                Press(landing, "Launch Payroll Reporting Portal");
                // The second launch passes the check and registers the file; the registration is
                // read through a fresh context.
                Assert.True(new SingleTouchPayrollContext(file.Context()).IsStpRegistered);
                // The registration records the user who was signed in online.
                Assert.Equal("alex@example.com", SingleTouchPayrollReportingServer.Registrations().Single().RegisteredBy);

                var stp = ScreenReachTests.FromScreensMenu(file, UIViewType.SingleTouchPayroll);
                // Answers the pay-date prompt with the payday, so the weekly pays recorded earlier
                // are the ones sent.
                SalesPurchasesReachTests.AnswerDate(Payday);
                Press(stp, "Send To Stp");
                // Sending leaves two lodgements with the reporting server; after reopening, both
                // are shown to carry the same pay run id.
                Assert.Equal(2, SingleTouchPayrollReportingServer.Lodgements().Count);

                file.Reopen();
                Assert.True(new SingleTouchPayrollContext(file.Context()).IsStpRegistered);
                // The pay run id of the first payment event is what the lodgements and the
                // declaration must refer to.
                var payRunId = Database(file).Table<EmployeePaymentEvent>().First().PayRunId;
                // Opens that payment event read-only on the Pay Employees screen.
                file.Presenter.ShowUIView(UIViewType.PayEmployees, new EntityInfo(typeof(UIEmployeePaymentEvent), Database(file).Table<EmployeePaymentEvent>().First().Id, EditMode.Read));
                var cheque = View(file, UIViewType.PayEmployees);
                var status = ViewFieldsTests.All(cheque).OfType<Label>().Single(l => l.Name == "StpPayRunStatus");
                // Pressing Reporting Status refreshes the StpPayRunStatus label.
                Press(cheque, "Reporting Status");
                Assert.Equal("Sent", status.Text);
                Press(cheque, "Declare");
                // A Declare press with no declarer name or role sends no declaration.
                Assert.Empty(SingleTouchPayrollReportingServer.Declarations());
                ViewFieldsTests.All(cheque).OfType<TextBox>().Single(t => t.Name == "DeclarerName").Text = "Alex Admin";
                ViewFieldsTests.All(cheque).OfType<TextBox>().Single(t => t.Name == "UserRole").Text = "Owner";
                Press(cheque, "Declare");
                // Once declared, the same label reads Accepted.
                Assert.Equal("Accepted", status.Text);

                file.Reopen();
                var declaration = SingleTouchPayrollReportingServer.Declarations().Single();
                // Holds the declarer name, role, and signed-in user with the pay run id, as read
                // after reopening.
                Assert.Equal(new object[] { payRunId, "Alex Admin", "Owner", "alex@example.com" }, new object[] { declaration.PayRunId, declaration.DeclarerName, declaration.UserRole, declaration.DeclaredBy });
                Assert.All(SingleTouchPayrollReportingServer.Lodgements(), l => Assert.Equal(payRunId, l.PayRunId));
                // Ends the session so that no later test starts signed in.
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        [Fact]
        public void A_file_signed_up_by_launch_pay_super_settings_sends_a_batch_of_two_employees_super_a_wrong_code_refused_then_authorised_with_the_code_sent_and_read_on_manage_payments_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                PaysRecorded(file);
                file.Window.Show();
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                // Returns the online folder, where the super service's batches.json is read later
                // on.
                var folder = OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com");

                // Opens the command centre on its payroll tab, where the PaySuperannuation button
                // lives.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "PaySuperannuation").PerformClick();
                var view = View(file, UIViewType.PaySuperannuation);
                Press(view, "Launch Pay Super Settings");
                // Launching the settings signs the file up with the super service under the
                // signed-in user.
                Assert.Equal("alex@example.com", MSuperService.Registrations().Single().SignedUpBy);
                // Two account sign-in dialogs are expected in the payment steps that follow.
                AnswerAccountSignIn("alex@example.com", 2);
                var account = (ComboBox)ViewFieldsTests.Field(view, null, "Account");
                // Picks the combo item whose text ends in "Account 1".
                account.SelectedItem = account.Items.Cast<object>().First(i => i.ToString().EndsWith("Account 1"));
                ((DateTimePicker)ViewFieldsTests.Field(view, null, "Dated From")).Value = Payday.AddDays(-30);
                ((DateTimePicker)ViewFieldsTests.Field(view, null, "Dated To")).Value = Payday;
                // The range runs from 30 days before payday to payday, so the weekly pays fall
                // inside it.
                var grid = view.Controls.OfType<DataGridView>().Single();
                // One row per employee paid into the fund.
                Assert.Equal(2, grid.Rows.Count);
                grid.Rows.Cast<DataGridViewRow>().ToList().ForEach(r => r.Cells["Checked"].Value = true);
                Press(view, "Record");

                // Yes to "authorise it now?" opens the payment; its authorisation takes the sign-in, then the code sent (a wrong one is refused, the dialog left open).
                Func<MSuperService.Batch> batch = () => JsonConvert.DeserializeObject<MSuperService.Batch[]>(File.ReadAllText(Path.Combine(folder, "MSuper", "batches.json"))).Single();
                // After Record the batch holds both employees' lines and the sending user, with a
                // status code of 1.
                Assert.Equal(new object[] { 2, "alex@example.com", 1 }, new object[] { batch().Lines.Count, batch().SentBy, batch().Status.Code });
                // Filled inside the dialog callback and asserted only after Authorise Payment
                // returns, because the dialog runs modally from the timer.
                var refused = new object[2];
                OnlineSignInAndFilesTests.WhenShown(file, UIViewType.MSuperAuthorisation, dialog =>
                {
                    var login = (VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive.UIAuthorisePayment)dialog.DataRecord;
                    login.UserName = "alex@example.com";
                    login.Password = "secret";
                    Press(dialog, "Sign In");
                    ViewFieldsTests.Field(dialog, null, "Authorisation Code").Text = "000000";
                    Press(dialog, "Authorise");
                    // Captures the message and the dialog's visibility straight after the wrong
                    // code; the dialog still showing is what proves the refusal left it open.
                    refused = new object[] { alert.Messages.Last(), dialog.Visible };
                    // The correct code is read back from the batch file that the service wrote.
                    ViewFieldsTests.Field(dialog, null, "Authorisation Code").Text = batch().AuthorisationCode;
                    Press(dialog, "Authorise");
                });
                // Press blocks while the authorisation dialog is open; the WhenShown callback acts
                // inside that wait.
                Press(View(file, UIViewType.PaySuperannuation), "Authorise Payment");
                Assert.Equal(new object[] { VALNEVIK.Huxley.UI.Resources.Languages.Authorisation_InvalidCode_Message, true }, refused);

                file.Reopen();
                // After authorisation the stored batch's status code becomes 3.
                Assert.Equal(3, batch().Status.Code);
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Payroll));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "ManagePayments").PerformClick();
                Press(View(file, UIViewType.ManagePayments), "Refresh Batch Status");
                // The file's own BatchPayment record takes the service's status only after Refresh
                // Batch Status, so the test polls until its code is 3.
                WaitFor(() => Database(file).Table<BatchPayment>().Single().Status.Code == 3);
                Assert.Equal("Authorised", Database(file).Table<BatchPayment>().Single().Status.Description);
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        [Fact]
        public void An_onboarding_invitation_sent_from_an_employee_card_tells_of_no_default_super_fund_and_is_kept_by_the_onboarding_service_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayrollJobsTests.Setup(file);
                // The card's Name2 is what returns as the invitation's first name.
                db.Table<Card>().Single(c => c.Id == 1).Name2 = "Jo";
                db.Save();
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com");
                // Opens card 1 from the card list and presses its Onboarding button.
                Press(PayrollReachTests.Open(file, UIViewType.CardList, r => ((VALNEVIK.Huxley.UI.Model.Facades.Cards.UICard)r).Id == 1, UIViewType.Card), "Onboarding");
                var screen = View(file, UIViewType.EmployeeFlareOnboarding);
                ((VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding.UIEmployeeSelfOnboardingDetails)screen.DataRecord).EmailAddress = "jo@example.com";
                Press(screen, "Record");
                // Record sends the invitation and closes the screen; the test waits for the close.
                WaitFor(() => screen.IsDisposed);
                // The business has no default super fund: the user is told so before the invitation is sent.
                Assert.StartsWith("The business has no default superannuation fund.", alert.Messages[0]);
                Assert.StartsWith("The invitation has been sent.", alert.Messages.Skip(1).Single());

                file.Reopen();
                // The session is not ended by Reopen, so its token still identifies the user to
                // the onboarding service.
                var token = VALNEVIK.Huxley.Utilities.IdamClient.Instance.GetTokenInfo().AccessToken.SessionToken;
                // Retrieves the invite for employee 1 straight from the service with that token;
                // the cast reaches the invitation's recorded fields.
                var invitation = (EmployeeSelfOnboardingContainerService.Invitation)new EmployeeSelfOnboardingContainerService(Database(file))
                    .RetrieveOnboardingInvite(new VALNEVIK.Huxley.ApplicationServices.Container.API.EmployeeSelfOnboardedContainer { EmployeeId = 1, UserToken = token });
                Assert.Equal(new object[] { "jo@example.com", "Jo", "alex@example.com" }, new object[] { invitation.EmailAddress, invitation.FirstName, invitation.InvitedBy });
                // The invitation adds no employee card; the file still holds two.
                Assert.Equal(2, Database(file).Table<Card>().Count(c => c.Type == VALNEVIK.Huxley.API.Entities.CardType.Employee));
                OnlineSignInAndFilesTests.SignOut();
            }
        }
        [Fact]
        public void A_recorded_electronic_payment_is_sent_online_and_its_status_read_on_its_page_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = Database(file);
                // Account 1 is the bank account paid from, and account 3 is the expense the
                // payment line posts to.
                db.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                db.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                db.Save();
                // Inserted through the cash payment service so that it is recorded as an entered
                // payment would be; the out value is discarded.
                file.Context().CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = 1, EventId = "EP000001", PaidAmount = 110m, DateOccurred = Payday, IsTaxInclusive = true, Lines = { new CashPaymentLine { AccountId = 3, Amount = 110m } } }, out _);
                var payment = db.Table<CashPayment>().Single();
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com");
                // Opens the prepare-electronic-payments screen on that payment's id.
                file.Presenter.ShowUIView(UIViewType.ProcessPayment_PrepareElectronicPayments, new EntityInfo(null, payment.Id, EditMode.OpenExistingEntity));
                var screen = View(file, UIViewType.ProcessPayment_PrepareElectronicPayments);
                var page = ViewFieldsTests.All(screen).OfType<LinkLabel>().Single(l => l.Name == "OnlinePaymentPage");
                Press(screen, "Send Online");
                // The page link's text is set from the send's result and begins with "OK file:".
                Assert.StartsWith("OK file:", page.Text);

                file.Reopen();
                // Exactly one sent payment is kept in the ElectronicPayments folder.
                var kept = Directory.GetFiles(Path.Combine(OnlineServerFolder.Path, "ElectronicPayments")).Single();
                var sent = JsonConvert.DeserializeObject<VALNEVIK.Huxley.Services.OnlinePayments.ElectronicPaymentsOnlineClient.SentPayment>(File.ReadAllText(kept));
                // The kept payment holds its event id, its amount, the sending user, and the
                // status "Awaiting approval".
                Assert.Equal(new object[] { "EP000001", 110m, "alex@example.com", "Awaiting approval" }, new object[] { sent.EventId, sent.Amount, sent.SentBy, sent.Status });
                OnlineSignInAndFilesTests.SignOut();
            }
        }
        [Fact]
        public void The_in_trays_e_mail_address_is_renewed_on_its_screen_and_kept_for_the_file_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                // A fresh folder, also kept locally, so that addresses.json is read from it after
                // reopening.
                var folder = OnlineServerFolder.Path = Path.Combine(Path.GetTempPath(), "huxley-online-" + Guid.NewGuid().ToString("N"));
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var screen = ScreenReachTests.FromScreensMenu(file, UIViewType.InTrayEmailIn);
                var answer = ViewFieldsTests.All(screen).OfType<Label>().Single(l => l.Name == "RegenerateUniqueEmailAddressAnswer");
                Press(screen, "Regenerate Unique Email Address");
                var first = answer.Text;
                // The generated address belongs to the in tray's domain.
                Assert.EndsWith("@intray.huxley.invalid", first);

                file.Reopen();
                // The kept addresses are keyed by the company file's Id, so each file has its own
                // address.
                var kept = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<Guid, string>>(File.ReadAllText(Path.Combine(folder, "InTray", "addresses.json")));
                Assert.Equal(first, kept[Database(file).Id]);
                screen = ScreenReachTests.FromScreensMenu(file, UIViewType.InTrayEmailIn);
                Press(screen, "Regenerate Unique Email Address");
                // A second regeneration yields a different address from the one kept.
                Assert.NotEqual(first, ViewFieldsTests.All(screen).OfType<Label>().Single(l => l.Name == "RegenerateUniqueEmailAddressAnswer").Text);
            }
        }
    }
}
