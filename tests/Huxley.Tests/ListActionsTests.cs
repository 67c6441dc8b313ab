/*
 * Drives list and record screens of a company file through their own buttons and checks what
 * reaches the saved file, a written file or a controller. Each test opens an OpenCompanyFile,
 * shows its main window with an alert that fails on any message, seeds rows straight into the
 * database tables, then saves and reopens so the screens read stored data. It then opens a screen,
 * waits for its rows, sets fields and presses buttons. Results are read back after another reopen,
 * from a file in the company folder, or from controller properties. Field and Descendants find an
 * input by the text of the label beside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>List screens act on their rows from their own buttons: print, save or record the ticked rows, take the date an action needs, show rows kept by their view controller.</summary>
    [Collection("Company file")]
    public class ListActionsTests
    {
        /// <summary>The file's main window shown (buttons press only on shown forms), failing on any message; answers the file's data.</summary>
        private static CompanyFileDatabase Shown(OpenCompanyFile file)
        {
            // Set before the window shows, so a message box raised by any later step fails the
            // test.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            // The cast holds only while the presenter's active file is a CompanyFileDatabase; any
            // other kind throws InvalidCastException here.
            return (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
        }

        [Fact]
        public void Print_pay_slips_lists_the_recorded_pays_once_loaded_and_prints_the_ticked_ones()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Ada Lane" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Employee, CardID = "E2", Name = "Ben Moss" });
                // Two pays dated today, one with slip status None and one with Print; both are
                // expected on the list and both end as Printed.
                database.Table<EmployeePaymentEvent>().Add(new EmployeePaymentEvent { Id = 1, EmployeeId = 1, EventId = "1", PaymentDate = DateTime.Today, Amount = 900m, PaySlipStatus = DocumentAction.None });
                database.Table<EmployeePaymentEvent>().Add(new EmployeePaymentEvent { Id = 2, EmployeeId = 2, EventId = "2", PaymentDate = DateTime.Today, Amount = 700m, PaySlipStatus = DocumentAction.Print });
                database.Save();
                // Reopening after Save makes the pay slip screen load the stored rows.
                file.Reopen();

                var slips = ScreenReachTests.FromScreensMenu(file, UIViewType.PayRun_PayslipOptionsView);
                // The rows arrive after the screen opens, so the count is awaited first; the
                // Assert then reports a list that never reached two rows.
                WaitFor(() => Rows(slips).Count == 2);
                Assert.Equal(2, Rows(slips).Count);
                // Every row is ticked, since the test expects Print to act on the ticked rows.
                Rows(slips).Cast<UIEmployeePaymentEventSummary>().ToList().ForEach(r => r.Checked = true);
                Press(slips, "Print");

                // Exactly one PDF must be in the Company Printed folder beside the file, and its
                // raw text must draw Record 1, move 18 units down with the PDF Td operator, then
                // draw Record 2, so both slips are in one document in row order.
                Assert.Contains("(Record 1) Tj 0 -18 Td (Record 2)", File.ReadAllText(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf").Single()));
                file.Reopen();
                // After another reopen every stored pay, including the one that began as None,
                // reads Printed.
                Assert.All(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<EmployeePaymentEvent>(), p => Assert.Equal(DocumentAction.Printed, p.PaySlipStatus));
            }
        }


        [Fact]
        public void A_due_recurring_bill_is_recorded_from_its_list_on_the_date_asked()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = 1 });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                // Due two days ago; the date answered later is yesterday, which differs from the
                // due date, so the stored date proves the date asked for was used.
                database.Table<PeriodicSchedule>().Add(new PeriodicSchedule { Id = 1, Name = "Monthly freight", NextDueDate = DateTime.Today.AddDays(-2), Frequency = ScheduleFrequency.Monthly });
                database.Table<PurchaseEventTemplate>().Add(new PurchaseEventTemplate { Id = 1, Event = new PurchaseEvent { CardId = 1, Lines = { new PurchaseLine { Description = "Freight in", Amount = 120m, AccountId = 2 } } } });
                // Ties schedule 1 to template 1 as a purchase bill, which is what the recurring
                // purchases list records.
                database.Table<CreateFromTemplateAction>().Add(new CreateFromTemplateAction { Id = 1, ScheduleId = 1, TemplateId = 1, TemplateType = TemplateType.PurchaseBillSubTransaction });
                database.Save();
                file.Reopen();

                file.Presenter.ShowUIView(UIViewType.RecurringPurchasesList, EntityInfo.Empty);
                var list = View(file, UIViewType.RecurringPurchasesList);
                WaitFor(() => Rows(list).Count == 1);
                // Started before the press, so a date dialog that the press opens and waits on is
                // still answered: a Forms timer ticks from the UI thread's message loop every 50
                // ms until the dialog appears.
                var answer = new Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.TransactionDate);
                    if (dialog != null)
                    {
                        // Stopped first so a later tick cannot press Record on the dialog a second
                        // time.
                        answer.Stop();
                        ((UITransactionDate)dialog.DataRecord).TransactionDate = DateTime.Today.AddDays(-1);
                        Press(dialog, "Record");
                    }
                };
                answer.Start();
                Press(list, "Record Transactions");

                file.Reopen();
                // Single also checks that the one due schedule produced exactly one purchase.
                Assert.Equal(DateTime.Today.AddDays(-1), ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseEvent>().Single().DateOccurred);
            }
        }

        [Fact]
        public void The_bank_feed_import_takes_back_the_result_its_progress_dialog_closes_with()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Save();
                var feed = Path.Combine(file.Folder, "feed.csv");
                // One CSV row under the header: a 45.50 debit (IsCredit false) dated 3/12/2026,
                // imported into the cheque account set below.
                File.WriteAllText(feed, "Date,Amount,IsCredit,Description\n3/12/2026,45.50,false,Coffee Beans Co\n");

                file.Presenter.ShowUIView(UIViewType.ImportBankFeedEducationTransaction, EntityInfo.Empty);
                var screen = View(file, UIViewType.ImportBankFeedEducationTransaction);
                var import = (ImportBankFeedEducationTransactionController)screen.Controller;
                import.Account = new UIAccountLookup(database.Table<Account>().Single());
                import.FilePath = feed;
                Press(screen, "Import");

                // ImportMessage is read right after the press, so the result the progress dialog
                // closed with must already be back on the controller when Press returns.
                Assert.Equal("Import successful.", import.ImportMessage);
            }
        }

        [Fact]
        public void Find_transactions_lists_the_journals_of_the_account_and_dates_entered_on_its_filter()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Shown(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Equity, AccountNumber = "3100", Name = "Capital" });
                database.Save();
                // Two balanced journals, 1000 debit to the bank and 1000 credit to capital, one
                // inside and one outside the March range searched below.
                foreach (var date in new[] { new DateTime(2026, 3, 10), new DateTime(2026, 5, 10) })
                {
                    var journal = new GeneralJournal { DateOccurred = date, Memo = "Capital in" };
                    journal.Lines.Add(new GeneralJournalLine { AccountId = 1, Amount = 1000m });
                    journal.Lines.Add(new GeneralJournalLine { AccountId = 2, Amount = 1000m, IsCredit = true });
                    // Inserted through the accounting service rather than the tables; the reopen
                    // after the loop lets the screen read them.
                    file.Context().CreateService<IGeneralAccountingService>().InsertItem(journal);
                }
                file.Reopen();

                file.Presenter.ShowUIView(UIViewType.FindTransactions, EntityInfo.Empty);
                var find = View(file, UIViewType.FindTransactions);
                ViewFieldsTests.Tick((DateTimePicker)Field(find, "From Date"));
                ViewFieldsTests.Tick((DateTimePicker)Field(find, "To Date"));
                ((DateTimePicker)Field(find, "From Date")).Value = new DateTime(2026, 3, 1);
                ((DateTimePicker)Field(find, "To Date")).Value = new DateTime(2026, 3, 31);
                var account = (ComboBox)Field(find, "Account ID");
                // Picks the item whose text holds account number 1110; FindIndex gives -1 when
                // none does, which clears the selection.
                account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().Contains("1110"));
                // The list the screen loads as it opens may still be loading; the search's own load ends last.
                var searched = false;
                ((VALNEVIK.Huxley.UI.Controllers.FindTransactions.FindTransactionsAccountController)find.Controller).ViewController.LoadCompleted += (sender, e) => searched = true;
                Press(find, "Search");

                WaitFor(() => searched);
                // Only the 10 March journal lies within 1 to 31 March; Single fails if the May one
                // appears too or no row matches.
                Assert.Equal(new DateTime(2026, 3, 10), Rows(find).Cast<UIFindTransactionDebitCreditSummary>().Single().Date);
            }
        }

        [Fact]
        public void The_amount_received_entered_on_a_payment_is_applied_to_the_oldest_invoices()
        {
            using (var file = new OpenCompanyFile())
            {
                Shown(file);
                ReceivePaymentTests.Setup(file);
                // A 50 invoice ten days old and a 100 invoice dated today for the customer picked
                // below.
                ReceivePaymentTests.Invoice(file.Context(), 50m, DateTime.Today.AddDays(-10));
                ReceivePaymentTests.Invoice(file.Context(), 100m, DateTime.Today);

                file.Presenter.ShowUIView(UIViewType.ReceivePayment, new EntityInfo(EditMode.New));
                var payment = View(file, UIViewType.ReceivePayment);
                var controller = (ReceivePaymentController)payment.Controller;
                // Fields are set only after the new payment record has loaded.
                WaitFor(() => controller.IsDataRecordLoaded);
                var customer = (ComboBox)Field(payment, "Card");
                customer.SelectedIndex = customer.Items.Cast<object>().ToList().FindIndex(c => c.ToString().Contains("Harbour Cafe"));
                // Worked: 80 received pays the older 50 in full and leaves 30 for today's 100, so
                // the lines read 50 then 30.
                Field(payment, "Amount Received").Text = "80";

                Assert.Equal(new[] { 50m, 30m }, controller.DataRecord.Lines.Select(l => l.AppliedAmount));
            }
        }

        /// <summary>The field beside the label of that text on the screen.</summary>
        private static Control Field(Control view, string label)
        {
            // Searches every nested control for the first TableLayoutPanel holding a Label with
            // exactly that text; First throws when no panel has one.
            var panel = Descendants(view).OfType<TableLayoutPanel>().First(t => t.Controls.OfType<Label>().Any(l => l.Text == label));
            // The field is the control added to the panel right after its label, so the lookup
            // depends on that order; a label placed last throws ArgumentOutOfRangeException.
            return panel.Controls[panel.Controls.IndexOf(panel.Controls.OfType<Label>().First(l => l.Text == label)) + 1];
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            // Depth-first and pre-order: each child comes before its own children; the control
            // passed in is not included.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
