/*
 * Checks screens that open only from a parent screen's buttons. The Screens menu must offer none
 * of them. A journal saved as recurring and then used from the journal screen must record as a new
 * general journal. The contact synchronisation screens, reached past their warning, must copy a
 * customer's card ID into a contact folder. Start gives each test an open, shown company file with
 * the sale entry tests' FailingAlert as its alert. Tests that check storage reopen the file before
 * reading.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Utilities;
using Xunit;
using static Huxley.Tests.ViewJoinTests;
using static Huxley.Tests.ScreenReachTests;

namespace Huxley.Tests
{
    /// <summary>Screens that open on their parent's data, from the parent's buttons; the Screens menu offers none of them.</summary>
    [Collection("Company file")]
    public class SubScreensTests
    {
        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            // The alert is set before the window is shown, so any message raised while screens
            // open reaches it.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        [Fact]
        public void The_screens_menu_offers_no_screen_that_opens_only_from_its_parent()
        {
            using (var file = Start())
            {
                // The menu's item texts are compared with the names of the view types in
                // UIViewPresenter.OpenedFromParent, and no name may appear in both. The two
                // Contains checks keep this from passing on an empty set: credit terms must be a
                // parent-only screen, and RecordJournal must still be in the menu.
                var offered = ScreensMenuItems(file).Select(i => i.Text).ToList();
                Assert.Empty(offered.Intersect(UIViewPresenter.OpenedFromParent.Keys.Select(v => v.ToString())));
                Assert.Contains(UIViewType.CreditTerms, UIViewPresenter.OpenedFromParent.Keys);
                Assert.Contains("RecordJournal", offered);
            }
        }

        [Fact]
        public void A_recurring_journal_chosen_through_use_recurring_opens_as_a_new_journal_recorded_after_reopening()
        {
            using (var file = Start())
            {
                // Two accounts are written straight to the database and saved, giving the journal
                // a bank account (id 1) and an expense account (id 2).
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Save();
                // The command centre opens on its accounts tab, and its RecordJournal button is
                // found by control name and clicked.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Accounts, new DateTimeProvider(), new ReportFactoryWrapper(), new BrowserUtility()));
                View(file, UIViewType.CommandCentre).Controls.Find("RecordJournal", true).OfType<Button>().Single().PerformClick();
                var screen = View(file, UIViewType.RecordJournal);
                var journal = (RecordJournalController)screen.Controller;
                journal.DataRecord.Memo = "Office rent";
                // Each pair is account id and credit flag: 250 is debited to the expense account 2
                // and 250 credited to the bank account 1, so the journal's two lines balance.
                foreach (var (account, credit) in new[] { (2, false), (1, true) })
                {
                    var line = (UIGeneralAccountingEventLine)journal.DataRecord.Lines.AddNew();
                    line.AccountId = account;
                    line.Amount = 250m;
                    line.IsCredit = credit;
                }
                // Save as Recurring opens a schedule screen for this journal; naming it and
                // recording stores the schedule.
                Press(screen, "Save as Recurring");
                var schedule = View(file, UIViewType.RecurringTransactionScheduleGeneralAccountingEvent);
                ((UIRecurringTransactionScheduleGeneralAccountingEvent)schedule.DataRecord).Name = "Office rent";
                Press(schedule, "Record");

                // The schedule list is a dialog: its one row is chosen once listed.
                var answer = new Timer { Interval = 50 };
                // Use Recurring opens the schedule list as a dialog, so the Press call below does
                // not return until the list closes. This Windows Forms timer ticks every 50 ms on
                // the UI thread while the dialog runs. Once the list shows its one row, the timer
                // stops itself, moves to the first visible cell and presses OK.
                answer.Tick += (sender, e) =>
                {
                    var list = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.RecurringTransactionScheduleList);
                    if (list != null && Rows(list).Count == 1)
                    {
                        answer.Stop();
                        var grid = list.Controls.OfType<DataGridView>().Single();
                        grid.CurrentCell = grid.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                        Press(list, "OK");
                    }
                };
                // The timer must start before Use Recurring is pressed, because that press blocks
                // until the dialog is answered.
                answer.Start();
                Press(screen, "Use Recurring");
                // The chosen schedule opens a new journal transaction screen that carries the
                // schedule's memo.
                var made = View(file, UIViewType.JournalTransaction);
                Assert.Equal("Office rent", ((RecordJournalController)made.Controller).DataRecord.Memo);
                Press(made, "Record");

                // After reopening, exactly one general journal must exist, and it holds the two
                // 250 lines.
                file.Reopen();
                var recorded = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>().Single();
                Assert.Equal(new[] { 250m, 250m }, recorded.Lines.Select(l => l.Amount));
            }
        }

        [Fact]
        public void Past_the_outlook_warning_from_the_screens_menu_the_customers_are_synchronised_to_their_contact_folder()
        {
            using (var file = Start())
            {
                // The contact folder path is set under the test's own folder, and both the
                // synchronisation and the final read use this path.
                ExMAPIFolder.ContactsPath = Path.Combine(file.Folder, "Contacts");
                ((UserLoginContext)UIContextFactory.Create(file.Presenter, UIViewType.UserLogin)).Login("Administrator", string.Empty);
                // The customer is inserted through the card service after the administrator login
                // above, with CUS001 as the card ID to look for afterwards.
                var card = file.Context().CreateService<ICardService>().GetNewCustomer();
                card.Name = "Harbour Cafe";
                card.CardID = "CUS001";
                file.Context().CreateService<ICardService>().InsertItem(card);

                // Continue passes the warning and Synchronise on the settings opens the progress
                // screen. Setting IsImport to false makes the run send cards out rather than read
                // them in.
                Press(FromScreensMenu(file, UIViewType.OutlookSynchronisationWarning), "Continue");
                Press(View(file, UIViewType.OutlookSyncSettings), "Synchronise");
                var sync = View(file, UIViewType.OutlookSynchronisation);
                ((OutlookSynchronisationController)sync.Controller).IsImport = false;
                Press(sync, "Synchronise");

                // The only item in the Customers folder must carry the customer's card ID in
                // User1.
                Assert.Equal("CUS001", new ExMAPIFolder().GetFolder("Customers").Items.Single().User1);
            }
        }
    }
}
