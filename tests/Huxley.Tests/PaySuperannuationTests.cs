/*
 * Tests paying recorded superannuation through the pay superannuation screen, from choosing a date
 * range and ticking lines to posting, reversing and recapping the payment. PayRecorded builds a
 * file with one recorded weekly pay carrying $120 of super. Screen and NewPayment then build the
 * controller the way the presenter does, with a scripted alert and a sign-in token already set.
 * Each test saves, reopens the file and reads payments, batches and account balances back. Before
 * a payment, account 1 stands at -900 and account 5 holds the 120 owed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using Xunit;

namespace Huxley.Tests
{
    public class PaySuperannuationTests
    {
        /// <summary>Gives the same answer (No unless told) to every question and keeps what it was asked.</summary>
        private sealed class AnsweringAlert : IMessageBoxAlert
        {
            /// <summary>
            /// Messages recorded in the order the screen raised them, so a test can assert the
            /// exact single message a save produced.
            /// </summary>
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Returned for every question; a test that needs a question confirmed sets it, for
            /// example to OK to go ahead with a reversal.
            /// </summary>
            public DialogResult Answer { get; set; } = DialogResult.No;

            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Ask(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Ask(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Ask(message);

            public DialogResult ShowErrorMessage(string message) => Ask(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Ask(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Ask(message);

            private DialogResult Ask(string message)
            {
                Messages.Add(message);
                return Answer;
            }
        }

        /// <summary>
        /// A minimal access token given to the screen's context so that saving finds a sign-in and
        /// does not prompt for one.
        /// </summary>
        private sealed class Token : IAccessToken
        {
            public string SessionToken { get; set; }
            public string RefreshToken { get; set; }
            public DateTime ExpiryUtc { get; set; }
            /// <summary>
            /// A token counts as expired at or after ExpiryUtc; the tests set it an hour ahead, so
            /// it stays valid for the whole test.
            /// </summary>
            public bool HasExpired => ExpiryUtc <= DateTime.UtcNow;
        }

        private static readonly DateTime Payday = PayRunTests.Payday;

        /// <summary>The payroll file of the pay run tests, its employee in a super fund, with one weekly pay recorded: $120 of super.</summary>
        internal static CompanyFileDatabase PayRecorded(OpenCompanyFile file)
        {
            // Starts from the payroll file the pay run tests build, then gives its single employee
            // fund 1 before the pay run, so the pay's super is tied to a fund.
            var db = PayRunTests.Payroll(file);
            db.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 1, Description = "Good Super Fund" });
            db.Table<EmployeePayrollDetails>().Single().SuperannuationFundId = 1;
            db.Save();
            var payRun = new PayRunContext(file.Context());
            // Runs a weekly pay run with the pay run tests' parameters; its single pay produces
            // the $120 of super later offered for payment.
            payRun.StartPayRun(PayRunTests.Parameters(EmployeePaymentFrequency.Weekly), null);
            // ExecutePayRun must return an empty collection; the setup fails right here, not in a
            // later assertion, if recording the pay goes wrong.
            Assert.Empty(payRun.ExecutePayRun(payRun.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true));
            return db;
        }

        /// <summary>A pay superannuation screen made as the presenter makes it (with the alert given), signed in to the super payment service.</summary>
        private static PaySuperannuationController Screen(OpenCompanyFile file, AnsweringAlert alert, EntityInfo entityInfo)
        {
            // The constructor taking the alert and the event publisher is not public, so
            // reflection calls it, letting the screen's questions reach the scripted alert.
            var screen = (PaySuperannuationController)Activator.CreateInstance(typeof(PaySuperannuationController), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { alert, UIContext.EventPublisher }, null);
            // The context is built for the pay superannuation view type, so the controller gets
            // the same settings it has when the presenter opens it.
            screen.InitializeController(UIContextFactory.ForController(file.Context(UIViewType.PaySuperannuation), typeof(PaySuperannuationController)), entityInfo);
            // Feeds the data record back in as the screen would on load, so its bound fields and
            // summaries are set up before a test changes them.
            screen.InvokeInjectDataRecord(screen.DataRecord);
            // Stores a session token for the super payment service that is valid for an hour, so
            // saving treats the screen as signed in.
            screen.Context.SetOAuthResult(OAuthResource.MSuperService, new AuthenticationResult(new Token { SessionToken = "session", ExpiryUtc = DateTime.UtcNow.AddHours(1) }));
            return screen;
        }

        /// <summary>A new payment's screen, paying from account 1 the pays of the month before payday.</summary>
        private static PaySuperannuationController NewPayment(OpenCompanyFile file, AnsweringAlert alert)
        {
            var screen = Screen(file, alert, new EntityInfo(EditMode.New));
            screen.DataRecord.BusinessObject.AccountId = 1;
            // A range of 30 days up to and including payday takes in the weekly pay recorded on
            // payday.
            screen.DataRecord.DatedFrom = Payday.AddDays(-30);
            screen.DataRecord.DatedTo = Payday;
            // DateChanged is raised before the summaries are refreshed, as every date change in
            // these tests does, so the refresh works from the new range.
            screen.DateChanged = true;
            screen.UpdatePaySuperannuationSummaries();
            return screen;
        }

        /// <summary>
        /// Reads the stored current balance of one account straight from the database table,
        /// bypassing the screens.
        /// </summary>
        private static decimal Balance(OpenCompanyFile file, int accountId) => ((UIContext)file.Context()).Database.Table<Account>().Single(a => a.Id == accountId).CurrentBalance;

        [Fact]
        public void Super_of_a_recorded_pay_is_paid_from_the_bank_account_posted_and_no_longer_offered_and_the_recap_shows_the_payment()
        {
            using (var file = new OpenCompanyFile())
            {
                PayRecorded(file);
                // A failing alert on the presenter makes the test fail if opening the screen
                // through the presenter raises any message.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                Assert.NotNull(file.Open<PaySuperannuationController>(UIViewType.PaySuperannuation, new EntityInfo(EditMode.New)));

                var alert = new AnsweringAlert();
                var screen = NewPayment(file, alert);
                var line = screen.PaySuperannuationEventLines.Single();
                // The single offered line carries the whole $120, the fund name, the super
                // guarantee category and the pay's date.
                Assert.Equal(new object[] { 120m, "Good Super Fund", "Superannuation Guarantee", Payday }, new object[] { line.Amount, line.SuperannuationFundName, line.PayrollCategoryName, line.DateOccurred });
                // Processing stays disabled while no line is ticked; ticking alone is not enough
                // until PaySuperannuationSelectionChanged recomputes the total.
                Assert.False(screen.IsProcessingEnabled);
                line.Checked = true;
                screen.PaySuperannuationSelectionChanged();
                Assert.Equal(120m, screen.TotalAmount);
                Assert.True(screen.IsProcessingEnabled);
                // The payment is dated a week after payday, which is the date read back from the
                // saved payment.
                screen.DataRecord.DateOccurred = Payday.AddDays(7);
                screen.UpdateCheckedLines();
                screen.SaveChanges(new IUIObject[] { screen.DataRecord });
                // Saving asks exactly one question, whether to authorise now; the alert answers
                // No, and the payment is still kept.
                Assert.Equal(Languages.PaySuper_AuthoriseNow_Message, alert.Messages.Single());

                file.Reopen();
                var payment = file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems().Single();
                Assert.Equal(new object[] { "PS000001", 120m, Payday.AddDays(7) }, new object[] { payment.EventId, payment.Lines.Single().Amount.Value, payment.DateOccurred });
                // Account 1 drops by 120, from -900 to -1020, and account 5 clears from 120 to 0,
                // so the payment credits the bank and debits the super liability.
                Assert.Equal(new[] { -1020m, 0m }, new[] { 1, 5 }.Select(id => Balance(file, id)));
                // Once paid, the same pay's super is no longer offered for the same range.
                Assert.Empty(NewPayment(file, new AnsweringAlert()).PaySuperannuationEventLines);

                var saved = file.Open<PaySuperannuationController>(UIViewType.PaySuperannuation, new EntityInfo(typeof(IPaySuperannuationEvent), payment.Id, EditMode.Edit));
                Assert.Equal("PS000001", saved.EventIdRead);
                Assert.True(saved.PaySuperannuationEventLines.Single().Checked);
                // An opened saved payment shows its line ticked, counts as migrated and cannot be
                // processed again.
                Assert.True(saved.IsPaySuperEventMigrated);
                Assert.False(saved.IsProcessingEnabled);
                saved.UpdateCheckedLines();
                // Builds the recap journal from the saved payment's business object without
                // posting anything.
                var journal = saved.Context.RecapJournalTransaction(new PaySuperannuationContainer { PaySuperannuationEvent = saved.DataRecord.BusinessObject });
                var recap = file.Open<PaySuperannuationRecapController>(UIViewType.JournalTransactions, new EntityInfo(typeof(UIPaySuperannuationEvent), null, EditMode.View, journal, "Pay Superannuation", UIViewType.PaySuperannuation));
                // Each entry is written as account:debit:credit, so this expects account 5 debited
                // 120 and account 1 credited 120.
                Assert.Equal(new[] { "5:120:0", "1:0:120" }, recap.JournalList.Select(j => j.AccountId + ":" + j.Debit.ToString("0") + ":" + j.Credit.ToString("0")));
            }
        }

        [Fact]
        public void A_payment_with_nothing_chosen_is_refused_the_dates_filter_the_pays_offered_and_a_registered_file_is_refused_by_the_super_payment_service_without_a_sign_in_it_issued()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayRecorded(file);
                var screen = NewPayment(file, new AnsweringAlert());
                screen.UpdateCheckedLines();
                // Saving with no line ticked throws a validation exception, and nothing is
                // written.
                var refused = Assert.Throws<HuxleyUIValidationException>(() => screen.SaveChanges(new IUIObject[] { screen.DataRecord }));
                Assert.Contains(refused.ValidationResults, r => r.Message == "Choose the superannuation to pay.");

                screen.PaySuperannuationEventLines.Single().Checked = true;
                // Moving the end date to the day before payday leaves the payday pay out of range,
                // so no line is offered and the tick placed earlier is lost.
                screen.DataRecord.DatedTo = Payday.AddDays(-1);
                screen.DateChanged = true;
                screen.UpdatePaySuperannuationSummaries();
                Assert.Empty(screen.PaySuperannuationEventLines);
                Assert.False(screen.IsProcessingEnabled);
                screen.DataRecord.DatedTo = Payday;
                screen.DateChanged = true;
                screen.UpdatePaySuperannuationSummaries();
                screen.PaySuperannuationEventLines.Single().Checked = true;

                // Marking the file as registered with the super service makes saving go through
                // that service; the locally set token was not issued by it, so the save is
                // refused.
                db.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().SuperStatus = LiveSuperServiceRegisterStatus.Registered;
                db.Save();
                screen.UpdateCheckedLines();
                var refusedSignIn = Assert.Throws<HuxleyMPoweredServicesException>(() => screen.SaveChanges(new IUIObject[] { screen.DataRecord }));
                // HandlePerformActionException returns false for this refusal.
                Assert.False(screen.HandlePerformActionException(refusedSignIn));
                file.Reopen();
                // The refused save leaves no payment, no batch payment and the full 120 still owed
                // in account 5.
                Assert.Empty(file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems());
                Assert.Empty(((UIContext)file.Context()).Database.Table<BatchPayment>());
                Assert.Equal(120m, Balance(file, 5));
            }
        }

        [Fact]
        public void Super_is_ticked_in_the_screens_grid_and_paid_by_its_Record_button_nothing_ticked_being_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                PayRecorded(file);
                // Showing the window creates the view's grid and buttons, so the test can drive
                // them as a user would.
                file.Window.Show();
                var alert = new AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                var screen = file.Open<PaySuperannuationController>(UIViewType.PaySuperannuation, new EntityInfo(EditMode.New));
                // Replaces the controller's private alert field as well as the presenter's, so
                // messages raised by the screen itself land in the scripted alert.
                typeof(PaySuperannuationController).GetField("_messageBoxAlert", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, alert);
                screen.Context.SetOAuthResult(OAuthResource.MSuperService, new AuthenticationResult(new Token { SessionToken = "session", ExpiryUtc = DateTime.UtcNow.AddHours(1) }));
                screen.DataRecord.BusinessObject.AccountId = 1;
                screen.DataRecord.DatedFrom = Payday.AddDays(-30);
                screen.DataRecord.DatedTo = Payday;
                screen.DateChanged = true;
                screen.UpdatePaySuperannuationSummaries();
                var view = (GenericView)file.Presenter.GetOpenFormOfType(UIViewType.PaySuperannuation);
                var grid = view.Controls.OfType<DataGridView>().Single();
                // Finds the Record button by its text among the buttons held in the view's flow
                // panels.
                var record = view.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Record");
                Assert.Equal(120m, grid.Rows.Cast<DataGridViewRow>().Single().Cells["Amount"].Value);

                record.PerformClick();
                // Clicking Record with nothing ticked shows the refusal message once instead of
                // throwing.
                Assert.Equal("Choose the superannuation to pay.", alert.Messages.Single());
                // Ticking the grid's Checked cell is enough for Record to pay the line; the view
                // then closes and is disposed.
                grid.Rows[0].Cells["Checked"].Value = true;
                record.PerformClick();
                Assert.True(view.IsDisposed);

                file.Reopen();
                var payment = file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems().Single();
                Assert.Equal(120m, payment.Lines.Single().Amount.Value);
                // The same balance movement as a payment made through the controller: account 1
                // from -900 to -1020, account 5 from 120 to 0.
                Assert.Equal(new[] { -1020m, 0m }, new[] { 1, 5 }.Select(id => Balance(file, id)));
            }
        }

        [Fact]
        public void The_pay_runs_Pay_Superannuation_action_opens_a_new_payment()
        {
            using (var file = new OpenCompanyFile())
            {
                PayRecorded(file);
                // The pay run's action opens the modal variant of the screen, so its controller is
                // found through the modal view type.
                file.Open<ProcessPayrollController>(UIViewType.ProcessPayroll, new EntityInfo(EditMode.Edit)).LaunchPaySuperannuation();
                var screen = (PaySuperannuationController)((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.PaySuperannuationModal)).Controller;
                // The screen opens as a new record, numbered with the first payment number because
                // no payment exists yet.
                Assert.Equal(new object[] { EditMode.New, true, "PS000001" }, new object[] { screen.EntInfo.Mode, screen.DataRecord.IsNew, screen.EventIdRead });
            }
        }

        /// <summary>The superannuation liabilities the pay liabilities screen offers for the month before payday.</summary>
        private static PayLiabilitiesController SuperLiabilities(OpenCompanyFile file)
        {
            var screen = file.Open<PayLiabilitiesController>(UIViewType.PayrollLiabilities, new EntityInfo(EditMode.New));
            // The liability type is set before filtering, so only superannuation liabilities are
            // listed.
            screen.LastSelectedLiabilityType = PayLiabilityType.Superannuation;
            screen.DataRecord.FromDate = Payday.AddDays(-30);
            screen.DataRecord.ToDate = Payday;
            screen.FilterLiabilityInformation();
            return screen;
        }

        [Fact]
        public void A_reversed_payment_offers_the_super_again_and_super_is_paid_once_whether_here_or_as_a_pay_liability()
        {
            using (var file = new OpenCompanyFile())
            {
                PayRecorded(file);
                var screen = NewPayment(file, new AnsweringAlert());
                screen.PaySuperannuationEventLines.Single().Checked = true;
                screen.UpdateCheckedLines();
                screen.SaveChanges(new IUIObject[] { screen.DataRecord });
                // Once the super is paid here, the pay liabilities screen has no superannuation
                // liability to offer for the same range.
                Assert.Null(SuperLiabilities(file).PayLiabilityInformation);

                var id = file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems().Single().Id;
                // The alert answers OK, so the reversal's confirmation goes ahead.
                var reverse = Screen(file, new AnsweringAlert { Answer = DialogResult.OK }, new EntityInfo(typeof(IPaySuperannuationEvent), id, EditMode.Edit));
                Assert.True(reverse.IsReverseAvailable);
                reverse.ReverseTransaction();
                // Reversing negates the payment, giving a total of -120, and enables processing so
                // the reversal can be saved.
                Assert.Equal(-120m, reverse.TotalAmount);
                Assert.True(reverse.IsProcessingEnabled);
                reverse.UpdateCheckedLines();
                reverse.SaveChanges(new IUIObject[] { reverse.DataRecord });

                file.Reopen();
                var reversal = file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems().Last();
                // The reversal is saved as the next payment number, flagged as a reversal, with a
                // line of -120.
                Assert.Equal(new object[] { "PS000002", true, -120m }, new object[] { reversal.EventId, reversal.IsReversal, reversal.Lines.Single().Amount.Value });
                // Reversal restores both accounts: account 1 back to -900 and account 5 owing 120
                // again.
                Assert.Equal(new[] { -900m, 120m }, new[] { 1, 5 }.Select(account => Balance(file, account)));
                Assert.Equal(120m, NewPayment(file, new AnsweringAlert()).PaySuperannuationEventLines.Single().Amount);

                var liabilities = SuperLiabilities(file);
                liabilities.DataRecord.BusinessObject.AccountId = 1;
                liabilities.DataRecord.DateOccurred = Payday.AddDays(20);
                // Paying the same super as a pay liability, dated 20 days after payday, removes it
                // from this screen too, so it is never paid twice.
                liabilities.SaveChanges(new IUIObject[] { liabilities.DataRecord });
                Assert.Empty(NewPayment(file, new AnsweringAlert()).PaySuperannuationEventLines);
            }
        }
    }
}
