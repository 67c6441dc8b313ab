/*
 * Tests recurring transactions, the find screen, reminders and the cash position view against a
 * company file. Setup adds a bank, capital, rent and credit card account, and Journal builds
 * two-line journals between them. SaveAsRecurring stores a journal as a schedule through the
 * schedule controller, and Stored later reads that schedule back by name. Screens that load in the
 * background are waited on with WaitFor before asserting. Most tests reopen the file, so they
 * check saved data rather than what the screens hold in memory.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Controllers.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.RecurringTransactions;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class RecurringAndFindTests
    {
        /// <summary>
        /// Record ids for the four accounts; the card is a liability, so a credit to it raises what
        /// is owed on it.
        /// </summary>
        private const int Bank = 1, Capital = 2, Rent = 3, Card = 4;

        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Capital, AccountType = AccountType.Equity, AccountNumber = "3100", Name = "Capital" });
            database.Table<Account>().Add(new Account { Id = Rent, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Card, AccountType = AccountType.Liability, SubType = SubAccountType.CreditCard, AccountNumber = "2100", Name = "Visa" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Both lines carry the same amount, one as a debit and one flagged IsCredit, so the
        /// journal balances: Journal(d, Bank, Capital, 1000) debits Bank 1000 and credits Capital
        /// 1000.
        /// </summary>
        private static GeneralJournal Journal(DateTime date, int debit, int credit, decimal amount)
        {
            var journal = new GeneralJournal { DateOccurred = date, Memo = "Journal" };
            journal.Lines.Add(new GeneralJournalLine { AccountId = debit, Amount = amount });
            journal.Lines.Add(new GeneralJournalLine { AccountId = credit, Amount = amount, IsCredit = true });
            return journal;
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 500 times, 10 ms apart, pumping the message loop so background loads can
            // finish on the UI thread; on timeout it returns silently, leaving the next assertion
            // to report the failure.
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Saves the journal as a recurring transaction of the name through the schedule screen, due on the date.</summary>
        private static void SaveAsRecurring(OpenCompanyFile file, GeneralJournal journal, string name, DateTime due, bool remind = false)
        {
            var type = typeof(RecurringTransactionScheduleControllerGeneralAccountingEvent);
            // The controller is built and initialised by hand, with a context made for its type,
            // instead of being opened as a screen; the using disposes it once the schedule is
            // saved.
            using (var schedule = new RecurringTransactionScheduleControllerGeneralAccountingEvent())
            {
                // EditMode.New with the name and journal makes the journal the template of a new
                // schedule.
                schedule.InitializeController(UIContextFactory.ForController(file.Context(), type), new EntityInfo(typeof(IGeneralAccountingEvent), null, EditMode.New, name, journal, null));
                // The record is injected back into the controller before the due date and
                // recording mode are set on it.
                schedule.InvokeInjectDataRecord(schedule.DataRecord);
                schedule.DataRecord.NextDueDate = due;
                // remind set to true stores a reminder; false stores a schedule that is recorded
                // automatically.
                schedule.SetAutomaticallyRecordThisTransaction(!remind);
                schedule.SaveChanges(new[] { schedule.DataRecord });
            }
        }

        private static IScheduleList Stored(OpenCompanyFile file, string name)
        {
            // SingleOrDefault gives null when no schedule has the name, and throws if two share
            // it.
            return file.Context().CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationService>().GetRecurringTransactions().SingleOrDefault(s => s.Name == name);
        }

        private static UIFindTransactionDebitCreditSummary[] Find(OpenCompanyFile file, int account, DateTime from, DateTime to)
        {
            // The screen is opened with the account alone, then given the full filter with the
            // date range.
            var find = file.Open<FindTransactionsAccountController>(UIViewType.FindTransactions, new EntityInfo(null, null, new FindTransactionsSearchFilter { AccountID = account }));
            find.SetSearchFilter(new FindTransactionsSearchFilter { AccountID = account, FromDate = from, ToDate = to });
            // With the worker off, RefreshDataView loads on this thread, so DataView is filled by
            // the time it is read below.
            find.ViewController.UseWorker = false;
            // Only a view that is already loaded is refreshed here.
            if (find.ViewController.IsDataViewLoaded)
            {
                find.ViewController.RefreshDataView();
            }
            return find.ViewController.DataView.Cast<UIFindTransactionDebitCreditSummary>().ToArray();
        }

        [Fact]
        public void A_recorded_journal_is_found_by_its_account_and_date_range_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Context().CreateService<IGeneralAccountingService>().InsertItem(Journal(new DateTime(2026, 3, 10), Bank, Capital, 1000m));

                file.Reopen();

                // The journal debits the bank, so its row has the debit and no credit; it is the
                // first general journal, numbered GJ000001.
                var row = Find(file, Bank, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)).Single();
                Assert.Equal("GJ000001", row.IdNumber);
                Assert.Equal(1000m, row.Debit);
                Assert.Equal(0m, row.Credit);
                // A one-day range on the journal's own day still finds it, so both ends of the
                // range include that day.
                Assert.Equal(1000m, Find(file, Capital, new DateTime(2026, 3, 10), new DateTime(2026, 3, 10)).Single().Credit);
            }
        }

        [Fact]
        public void A_search_on_another_account_or_outside_the_dates_finds_nothing()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                file.Context().CreateService<IGeneralAccountingService>().InsertItem(Journal(new DateTime(2026, 3, 10), Bank, Capital, 1000m));

                // Rent is not on the journal, and the next two ranges start the day after it and
                // end the day before it.
                Assert.Empty(Find(file, Rent, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)));
                Assert.Empty(Find(file, Bank, new DateTime(2026, 3, 11), new DateTime(2026, 4, 30)));
                Assert.Empty(Find(file, Bank, new DateTime(2026, 2, 1), new DateTime(2026, 3, 9)));
            }
        }

        [Fact]
        public void A_journal_saved_as_recurring_is_listed_due_on_the_to_do_list_and_recording_it_moves_the_schedule_on()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // Office rent is three days overdue and Storage is due in ten days, so only Office
                // rent should be offered for recording.
                var due = DateTime.Today.AddDays(-3);
                SaveAsRecurring(file, Journal(due, Rent, Bank, 250m), "Office rent", due);
                SaveAsRecurring(file, Journal(due, Rent, Bank, 90m), "Storage", DateTime.Today.AddDays(10));

                file.Reopen();

                var list = file.Open<RecurringTransactionsController>(UIViewType.RecurringTransactions);
                // The list loads in the background, so it is waited on until both schedules are
                // there.
                WaitFor(() => list.DataList.Count == 2);
                Assert.Equal(new[] { "Office rent", "Storage" }, list.DataList.Select(r => r.Name).OrderBy(n => n));

                var toDo = file.Open<ToDoListController>(UIViewType.ToDoList);
                toDo.SetCurrentContextToDoContainerType(ToDoContainerType.Transaction);
                // The due-transactions list is set up on the to-do screen's context after that
                // screen was switched to transactions.
                using (var recurring = new RecurringTransactionsListController())
                {
                    recurring.InitializeController(toDo.Context, EntityInfo.Empty);
                    WaitFor(() => recurring.DataList.Count > 0);
                    // Single shows that Storage, not yet due, is left out.
                    var row = recurring.DataList.Single();
                    Assert.Equal("Office rent", row.Name);
                    row.Checked = true;
                    // The transaction is recorded on today's date, not on its overdue date.
                    recurring.SelectedTransactionDate = DateTime.Today;
                    recurring.SaveChanges(new[] { row });
                }

                file.Reopen();

                var recorded = file.Context().CreateService<IGeneralAccountingService>().GetAllItems().Single();
                Assert.Equal(DateTime.Today, recorded.DateOccurred);
                Assert.Equal(250m, recorded.Lines.First(l => l.AccountId == Rent).Amount);
                // The journal credits the bank 250, taking the asset from zero to -250.
                Assert.Equal(-250m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                // The next due date is a month after the day it was recorded, not a month after
                // the old due date three days earlier.
                Assert.Equal(DateTime.Today.AddMonths(1), Stored(file, "Office rent").NextDueDate);
                // Storage was not recorded, so its due date is unchanged.
                Assert.Equal(DateTime.Today.AddDays(10), Stored(file, "Storage").NextDueDate);
            }
        }

        [Fact]
        public void A_due_reminder_is_listed_and_recording_it_moves_it_on_while_skipping_moves_it_without_recording()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // true makes both of these reminders rather than automatic schedules, both due
                // today.
                SaveAsRecurring(file, Journal(DateTime.Today, Rent, Bank, 75m), "Cleaning", DateTime.Today, true);
                SaveAsRecurring(file, Journal(DateTime.Today, Rent, Bank, 40m), "Water", DateTime.Today, true);
                // The due reminders cache is cleared so the list is built from the schedules just
                // saved.
                RemindersController.ClearDueRemindersCache();
                var session = (UIContext)file.Context();
                // A current user is set on the session before the reminders are loaded.
                session.CurrentUser = new User { Id = 1, UserName = "Administrator" };

                using (var reminders = new RemindersController())
                {
                    reminders.InitializeController(session, EntityInfo.Empty);
                    WaitFor(() => reminders.DataList.Count == 2);
                    var cleaning = reminders.DataList.Single(r => r.Name == "Cleaning");
                    // RecordTransactions returns true once Cleaning's journal is recorded on
                    // today's date; Water is skipped, which moves it on without recording it.
                    Assert.True(reminders.RecordTransactions(DateTime.Today, cleaning));
                    reminders.SkipThisPeriod(reminders.DataList.Single(r => r.Name == "Water"));
                }

                file.Reopen();

                // Only one journal exists, Cleaning's 75.
                Assert.Equal(75m, file.Context().CreateService<IGeneralAccountingService>().GetAllItems().Single().Lines.First().Amount);
                // Both schedules moved on a month, whether they were recorded or skipped.
                Assert.Equal(DateTime.Today.AddMonths(1), Stored(file, "Cleaning").NextDueDate);
                Assert.Equal(DateTime.Today.AddMonths(1), Stored(file, "Water").NextDueDate);
                // With a fresh cache and a new session after reopening, nothing is due any more.
                RemindersController.ClearDueRemindersCache();
                session = (UIContext)file.Context();
                session.CurrentUser = new User { Id = 1, UserName = "Administrator" };
                Assert.Empty(RemindersController.GetDueReminders(session));
            }
        }

        [Fact]
        public void Business_insights_show_the_bank_and_card_balances_from_the_recorded_journals()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journals = file.Context().CreateService<IGeneralAccountingService>();
                // 1000 goes into the bank from capital, and 200 of rent is charged to the card.
                journals.InsertItem(Journal(DateTime.Today, Bank, Capital, 1000m));
                journals.InsertItem(Journal(DateTime.Today, Rent, Card, 200m));

                file.Reopen();

                var insights = file.Open<BusinessInsightsCashPositionController>(UIViewType.BusinessInsights);
                WaitFor(() => insights.DataList.Count == 2);
                // The total balance is the bank less the card: 1000 - 200 = 800.
                Assert.Equal(1000m, insights.TotalBank);
                Assert.Equal(200m, insights.TotalCards);
                Assert.Equal(800m, insights.TotalBalance);
            }
        }

        [Fact]
        public void A_month_end_schedule_moves_to_the_next_month_end_and_a_template_that_fails_checks_is_not_recorded()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // A schedule due on the last day of a 31-day month.
                SaveAsRecurring(file, Journal(new DateTime(2026, 1, 31), Rent, Bank, 120m), "Month end", new DateTime(2026, 1, 31));
                var schedules = file.Context().CreateService<IScheduleService>();
                // Performing the action records the journal and moves the due date on; the next
                // month ends on the 28th, so the date lands on that month end rather than past it.
                schedules.PerformScheduleAction(Stored(file, "Month end").Id, new DateTime(2026, 1, 31));
                Assert.Equal(new DateTime(2026, 2, 28), Stored(file, "Month end").NextDueDate);

                // Removing the Rent account that the template posts to makes the next recording
                // fail.
                database.Table<Account>().Remove(database.Table<Account>().Single(a => a.Id == Rent));
                database.Save();
                // The failed action records nothing: there is still one journal, and the due date
                // stays where it was.
                Assert.ThrowsAny<Exception>(() => schedules.PerformScheduleAction(Stored(file, "Month end").Id, new DateTime(2026, 2, 28)));
                Assert.Single(file.Context().CreateService<IGeneralAccountingService>().GetAllItems());
                Assert.Equal(new DateTime(2026, 2, 28), Stored(file, "Month end").NextDueDate);
            }
        }
    }
}
