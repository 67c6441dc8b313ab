/*
 * Drives the running app's screens as a user would, checking that a button on one screen opens
 * another screen on the first screen's data and that changes made there come back. Each test opens
 * a company file, seeds its tables and saves, shows the main window, then opens a screen through
 * the presenter or a controller. Helpers find an open screen by its view type, press buttons by
 * caption, read a grid's bound rows, and pump the message loop until a condition holds. The tests
 * share the "Company file" collection, so xUnit runs them one after another rather than in
 * parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CreditTerms;
using VALNEVIK.Huxley.UI.Controllers.InventoryItems;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Controllers.RecurringTransactions;
using VALNEVIK.Huxley.UI.Controllers.Reimburse;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>Screens that open on what another screen holds, through that screen's buttons.</summary>
    [Collection("Company file")]
    public class ViewJoinTests
    {
        /// <summary>
        /// Casts the presenter's open form of that view type to GenericView; the cast throws for
        /// any other kind of form and passes null through when none is open, which the filters test
        /// relies on after Record.
        /// </summary>
        internal static GenericView View(OpenCompanyFile file, UIViewType viewType)
        {
            return (GenericView)file.Presenter.GetOpenFormOfType(viewType);
        }

        /// <summary>
        /// Single makes a press fail unless exactly one button anywhere in the view has that
        /// caption, so a duplicate or renamed caption stops the test instead of clicking the wrong
        /// button.
        /// </summary>
        internal static void Press(GenericView view, string text)
        {
            Buttons(view).Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Walks the control tree depth first and yields every Button, so buttons inside nested
        /// panels are found; a Button's own child controls are not searched.
        /// </summary>
        internal static IEnumerable<Button> Buttons(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
        }

        /// <summary>
        /// Expects exactly one DataGridView placed directly on the view and returns its DataSource
        /// as a list, so rows show up here only once the screen has bound its data.
        /// </summary>
        internal static IList Rows(GenericView view)
        {
            return (IList)view.Controls.OfType<DataGridView>().Single().DataSource;
        }

        /// <summary>
        /// Polls up to 500 times with a 10 ms sleep, about five seconds in all; when time runs out
        /// it returns quietly and leaves the next assertion to report the failure.
        /// </summary>
        internal static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                // DoEvents handles the window messages queued on this thread while the test waits,
                // so work the screens post to the UI thread can run.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Seeds one invoice of 110 and one quote of 40 for the same customer. With the default
        /// filter the print list shows only the invoice, and after the advanced filters switch the
        /// kind to Quote it shows only the quote.
        /// </summary>
        [Fact]
        public void The_print_invoices_screen_lists_the_sale_kind_chosen_on_its_advanced_filters()
        {
            using (var file = new OpenCompanyFile())
            {
                // The alert is replaced before any screen opens, so screens opened afterwards
                // report their messages to the test's alert object.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 110m });
                database.Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = 1, InvoiceNumber = "00000002", DateOccurred = DateTime.Today, TotalAmount = 40m });
                // Save writes the seeded rows before any screen reads them.
                database.Save();
                file.Presenter.ShowUIView(UIViewType.PrintInvoicesPrinting, EntityInfo.Empty);
                var print = View(file, UIViewType.PrintInvoicesPrinting);
                // The list fills after the screen opens, so the test waits for at least one row
                // before reading it.
                WaitFor(() => Rows(print).Count > 0);
                Assert.Equal("00000001", Rows(print).Cast<UIPrintInvoicesSummary>().Single().InvoiceNumber);

                // Advanced Filters opens a second screen on the print list's own filter.
                Press(print, "Advanced Filters");
                var filters = View(file, UIViewType.PrintInvoicesAdvancedFilters);
                var filter = (UIPrintInvoicesFilter)filters.DataRecord;
                // Same checks reference identity: the filters screen edits the very filter object
                // the print controller holds, and that is how the change reaches the list.
                Assert.Same(((PrintInvoicesPrintingController)print.Controller).PrintStatementsFilter, filter);
                filter.SalesTypesDetailed = SalesTypesDetailed.Quote;
                // Record closes the filters screen, as the next assertion shows, and the list is
                // then expected to reload with the new kind.
                Press(filters, "Record");

                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.PrintInvoicesAdvancedFilters));
                // Waits for the quote's number rather than a row count, because the list holds one
                // row both before and after the reload.
                WaitFor(() => Rows(print).Cast<UIPrintInvoicesSummary>().Any(r => r.InvoiceNumber == "00000002"));
                // Single also proves that the invoice has left the list.
                var quote = Rows(print).Cast<UIPrintInvoicesSummary>().Single();
                Assert.Equal("00000002", quote.InvoiceNumber);
                Assert.Equal(40m, quote.Amount);
            }
        }

        /// <summary>
        /// The terms are changed in memory on the screen opened from the invoice's Terms button,
        /// and the due date is read back without recording them, so the change must reach the
        /// invoice while the terms screen is still open.
        /// </summary>
        [Fact]
        public void The_credit_terms_changed_from_a_sale_screen_set_the_sale_due_date()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var invoice = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(EditMode.New));
                WaitFor(() => invoice.GetDataRecord() != null);
                // The due date is worked out from this date: day 1 of the month plus 30 days gives
                // day 31 of the same month, as asserted below.
                invoice.DataRecord.DateOccurred = new DateTime(2026, 12, 1);

                Press(View(file, UIViewType.SaleInvoiceView), "Terms");
                var terms = ((CreditTermsController)View(file, UIViewType.CreditTerms).Controller).CreditTerms.CreditTerms;
                terms.PaymentType = PaymentTermsType.InAGivenNumberOfDays;
                terms.NumberOfDaysForBalanceDue = 30;

                Assert.Equal(new DateTime(2026, 12, 31), invoice.DataRecord.DueDate);
            }
        }

        /// <summary>
        /// Two lines of 250, a debit to Rent and a credit to the cheque account, keep the journal
        /// balanced. It is saved as a recurring template, listed, and copied from the recurring
        /// list, which leaves two templates.
        /// </summary>
        [Fact]
        public void A_journal_saved_as_recurring_from_its_screen_is_listed_and_copied_from_the_recurring_list()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Save();
                // The journal is opened new and filled in code; only its Save as Recurring button
                // is used through the screen.
                var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(EditMode.New));
                journal.DataRecord.Memo = "Office rent";
                // Each pair gives an account id and whether the line is a credit; AddNew asks the
                // bound lines list for a new line, which the loop then fills.
                foreach (var (account, credit) in new[] { (2, false), (1, true) })
                {
                    var line = (UIGeneralAccountingEventLine)journal.DataRecord.Lines.AddNew();
                    line.AccountId = account;
                    line.Amount = 250m;
                    line.IsCredit = credit;
                }

                Press(View(file, UIViewType.RecordJournal), "Save as Recurring");
                // Save as Recurring opens a schedule screen for this journal; the name typed there
                // is the one the recurring list shows later.
                var schedule = View(file, UIViewType.RecurringTransactionScheduleGeneralAccountingEvent);
                ((UIRecurringTransactionScheduleGeneralAccountingEvent)schedule.DataRecord).Name = "Office rent";
                Press(schedule, "Record");

                // The recurring list is opened only after the schedule has been recorded, so it
                // can read the saved template.
                file.Presenter.ShowUIView(UIViewType.RecurringTransactions, EntityInfo.Empty);
                var list = View(file, UIViewType.RecurringTransactions);
                // Waits for exactly one row, the template just recorded.
                WaitFor(() => Rows(list).Count == 1);
                Assert.Equal("Office rent", Rows(list).Cast<UIRecurringTransactions>().Single().Name);

                // With a single row in the list, only the new template can be copied. Its copy
                // screen is recorded with the name it offers, which the test expects to be the
                // original name followed by "copy".
                Press(list, "Create Copy");
                var copy = View(file, UIViewType.CreateCopyGeneralAccounting);
                Press(copy, "Record");
                WaitFor(() => Rows(list).Count == 2);
                // Names are sorted before comparing, so the order the list shows them in does not
                // matter.
                Assert.Equal(new[] { "Office rent", "Office rent copy" }, Rows(list).Cast<UIRecurringTransactions>().Select(r => r.Name).OrderBy(n => n));
                // Sum adds line amounts without regard to IsCredit (250 + 250 = 500), so a count
                // of 2 means the copy kept both lines and their amounts.
                Assert.Equal(2, database.Table<GeneralJournalTemplate>().Count(t => t.Lines.Sum(l => l.Amount) == 500m));
            }
        }

        /// <summary>A sale screen for a new invoice to a customer with a job, and what was spent on the job (a spend money line of 80 before tax).</summary>
        private static EnterSalesInvoiceController SaleToCustomerWithJob(OpenCompanyFile file, bool jobTracked)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Materials" });
            database.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = 4, AccountType = AccountType.Revenue, AccountNumber = "4200", Name = "Freight Collected" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = 3 });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = 1 });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = 1 });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.Freight, AccountId = 4 });
            database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            // jobTracked becomes the job's IsReimbursed flag. The two tests below expect the
            // Reimburse button to lead straight to the expenses screen when it is set and to the
            // jobs screen first when it is not.
            database.Table<Job>().Add(new Job { Id = 1, Identifier = "J1", Name = "Fit-out", CustomerCardId = 1, IsReimbursed = jobTracked });
            var payment = new CashPayment { Id = 1, AccountId = 1, DateOccurred = DateTime.Today, Memo = "Timber", PaidAmount = 80m };
            // The payment's only line charges 80 to job 1 with a memo; that memo is what the sale
            // line's description later shows.
            payment.Lines.Add(new CashPaymentLine { AccountId = 2, JobId = 1, Amount = 80m, Memo = "Timber for the fit-out" });
            database.Table<CashPayment>().Add(payment);
            database.Save();
            var sale = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(EditMode.New));
            // The sale screen's record is not there at once, so the test waits for it before
            // setting the card.
            WaitFor(() => sale.GetDataRecord() != null);
            ICardLookup card;
            // Looks up card 1, the customer seeded above, through the screen's own context and
            // then wraps it as the sale's card.
            sale.Context.TryGetLookupObject(1, out card);
            sale.DataRecord.Card = new VALNEVIK.Huxley.UI.Model.Facades.Cards.UICardLookup(card);
            // Called after the card is set, so the sale takes on that customer's defaults before
            // any button is pressed.
            sale.SetDefaultValuesForCard();
            return sale;
        }

        /// <summary>
        /// The 80 expense ticked on the reimburse screen is expected to become a sale line once
        /// that screen closes, to show in the lines grid, and to be stored as reimbursed on the
        /// spend money line after the file is reopened.
        /// </summary>
        [Fact]
        public void The_expenses_ticked_on_the_reimburse_screen_of_a_sale_become_its_lines_and_are_kept_as_reimbursed()
        {
            using (var file = new OpenCompanyFile())
            {
                var sale = SaleToCustomerWithJob(file, true);

                Press(View(file, UIViewType.SaleInvoiceView), "Reimburse");
                var reimburse = View(file, UIViewType.CustomerReimburse);
                // The reimburse list fills after the screen opens, so the test waits for its rows
                // before reading the single expense.
                WaitFor(() => Rows(reimburse).Count > 0);
                var expense = Rows(reimburse).Cast<UICustomerReimburseSummary>().Single();
                Assert.Equal(80m, expense.Cost);
                expense.Checked = true;
                // The screen is only closed, with no Record press; this is the step after which
                // the test expects the line on the sale.
                reimburse.Close();

                // Filters on a non-zero amount because the sale may hold other lines of zero
                // amount besides the reimbursed one.
                var line = sale.DataRecord.Lines.Cast<UISaleEventLine>().Single(l => l.Amount != 0);
                Assert.Equal("Timber for the fit-out", line.Description);
                Assert.Equal(80m, line.Amount);
                // The lines grid shows the line's values under their own columns.
                var row = View(file, UIViewType.SaleInvoiceView).Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem == line);
                Assert.Equal("Timber for the fit-out", row.Cells["Description"].Value);
                Assert.Equal(80m, row.Cells["Amount"].Value);
                // Reopen reads the file again, so the IsReimbursed flag checked next is the stored
                // value and not the one held in memory.
                file.Reopen();
                Assert.True(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CashPayment>().Single().Lines.Cast<CashPaymentLine>().Single().IsReimbursed);
            }
        }

        /// <summary>
        /// With IsReimbursed off, the Reimburse button opens the jobs screen, which lists job J1
        /// with its 80 of spending. After the job is ticked and the screen closed, a second press
        /// is expected to open the expenses screen.
        /// </summary>
        [Fact]
        public void A_sale_to_a_customer_whose_jobs_track_no_reimbursements_opens_the_jobs_to_reimburse_and_a_job_ticked_there_reimburses_next()
        {
            using (var file = new OpenCompanyFile())
            {
                SaleToCustomerWithJob(file, false);

                Press(View(file, UIViewType.SaleInvoiceView), "Reimburse");
                var jobs = View(file, UIViewType.JobReimburse);
                WaitFor(() => Rows(jobs).Count > 0);
                var job = Rows(jobs).Cast<UIJobReimburseSummary>().Single();
                Assert.Equal("J1", job.JobNumber);
                Assert.Equal(80m, job.ReimbursableAmount);
                job.Checked = true;
                jobs.Close();

                // Between the two presses, the only change is the job ticked on the jobs screen.
                Press(View(file, UIViewType.SaleInvoiceView), "Reimburse");
                Assert.NotNull(View(file, UIViewType.CustomerReimburse));
            }
        }

        /// <summary>
        /// Slip 1 (2 units at 100, so 200) is already billed by a slip transaction line of 200, and
        /// slips 2 and 3 are not. The slip list opened from the customers list is therefore
        /// expected to hold slips 2 and 3 only.
        /// </summary>
        [Fact]
        public void A_customer_chosen_on_the_time_billing_customers_list_opens_on_its_slips_left_to_bill()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The employee card is the slips' provider, and the customer card is the one they
                // are charged to.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Client" });
                database.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 100, UnitType = ActivityUnit.Hour, IsChargeable = true });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 1, SlipID = "00000001", ProviderCardId = 1, CardId = 2, ActivityId = 1, UnitCount = 2, Rate = 100, Date = new DateTime(2026, 12, 1) });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 2, SlipID = "00000002", ProviderCardId = 1, CardId = 2, ActivityId = 1, UnitCount = 3, Rate = 100, Date = new DateTime(2026, 12, 3) });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 3, SlipID = "00000003", ProviderCardId = 1, CardId = 2, ActivityId = 1, UnitCount = 1, Rate = 100, Date = new DateTime(2026, 12, 4) });
                var billed = new ActivitySlipTransaction { Id = 1, CustomerId = 2, ActivitySlipTransactionDate = new DateTime(2026, 12, 2) };
                billed.TransactionLines.Add(new ActivitySlipTransactionLine { ActivitySlipTransactionId = 1, ActivitySlipId = 1, ActivityId = 1, Units = 2, Amount = 200m });
                database.Table<ActivitySlipTransaction>().Add(billed);
                database.Save();
                file.Presenter.ShowUIView(UIViewType.TimeBillingCustomersList, EntityInfo.Empty);
                var customers = View(file, UIViewType.TimeBillingCustomersList);
                WaitFor(() => Rows(customers).Count > 0);

                // Open is pressed once the list has rows; the client is the only customer card
                // seeded.
                Press(customers, "Open");
                var slips = View(file, UIViewType.InvoiceSummaryList);
                WaitFor(() => Rows(slips).Count > 0);
                // Ids are compared in list order, so the order 2 then 3 is part of the check.
                Assert.Equal(new[] { 2, 3 }, Rows(slips).Cast<UIActivitySlipSummary>().Select(s => s.Id));
            }
        }

        /// <summary>
        /// The first movement has no LocationId and the second is at location 2. The summary is
        /// therefore expected to show 10 at MAIN, the primary location, and 4 at BACK; VAN has no
        /// movements and is not expected in the list.
        /// </summary>
        [Fact]
        public void The_locations_of_an_item_screen_list_the_item_stock_by_location()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Location>().Add(new Location { Id = 1, Identifier = "MAIN", Name = "Main store", IsPrimary = true });
                database.Table<Location>().Add(new Location { Id = 2, Identifier = "BACK", Name = "Back room" });
                database.Table<Location>().Add(new Location { Id = 3, Identifier = "VAN", Name = "Van" });
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsInventory = true });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 20 });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 2, ItemId = 1, LocationId = 2, Date = DateTime.Today, Quantity = 4, Amount = 8 });
                database.Save();
                file.Open<InventoryItemController>(UIViewType.InventoryItem, new EntityInfo(null, 1, EditMode.Edit));

                Press(View(file, UIViewType.InventoryItem), "Locations");
                var locations = View(file, UIViewType.ItemLocationSummary);
                WaitFor(() => Rows(locations).Count > 0);
                // The expected sequence puts BACK before MAIN, so the order in which the summary
                // lists locations is checked as well.
                Assert.Equal(new[] { "BACK 4", "MAIN 10" }, Rows(locations).Cast<UIItemLocationSummary>().Select(l => l.LocationIdentifier + " " + l.Quantity));
            }
        }
    }
}
