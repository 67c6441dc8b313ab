/*
 * Opens the Screens menu's screens on a file made by LedgerBankingJobsTests.NewFile. That file
 * comes with bank, expense and revenue accounts and tax codes that the tests look up. The tests
 * then fill fields and lines, press buttons and check stored rows after reopening, reading tables
 * straight from CompanyFileDatabase. Choose and Spend are shared steps: Choose picks a drop-down
 * item by the end of its text, and Spend records a one-line spend money through the menu. Each
 * test checks one thing about the menu's screens: which of them open on a new record, what their
 * kind drop-downs list and how their filters search. Others check which buttons are offered, how
 * combining accounts and tax codes moves their uses, and when a delete is refused. Messages go to
 * the failing alert unless a test installs an answering alert that keeps them for comparison.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Screens of the Screens menu: record screens open new, the kinds and id fields they offer, and no internal method as a button.</summary>
    [Collection("Company file")]
    public class ScreensMenuTests
    {
        /// <summary>
        /// Unlike ScreenReachTests.Start, this starts from a file that already holds accounts and
        /// tax codes, which the tests below pick by kind.
        /// </summary>
        private static OpenCompanyFile Start()
        {
            var file = LedgerBankingJobsTests.NewFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        /// <summary>
        /// The presenter's active file read as the database; after Reopen this gives the reopened
        /// file.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>Picks the item of that text in the drop-down beside the label.</summary>
        private static void Choose(Control view, string label, string text)
        {
            var choice = (ComboBox)ViewFieldsTests.Field(view, null, label);
            // Matching the end of the shown text lets a label such as "E2  Bo Park" be picked by
            // "Bo Park". When nothing matches, FindIndex gives -1 and the Items lookup on the next
            // line throws, failing the test at the pick.
            choice.SelectedIndex = choice.Items.Cast<object>().ToList().FindIndex(i => choice.GetItemText(i).EndsWith(text));
            choice.SelectedItem = choice.Items[choice.SelectedIndex];
        }

        /// <summary>A spend money of that amount from the first bank account, on a line of that account (and tax code, if given), recorded from the Screens menu.</summary>
        private static void Spend(OpenCompanyFile file, string account, decimal amount, string taxCode = null)
        {
            var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
            // The first non-header bank account in table order is the account paid from.
            Choose(spend, "Account", Database(file).Table<Account>().First(a => a.SubType == SubAccountType.Bank && !a.IsHeader).Name);
            ViewFieldsTests.Field(spend, null, "Paid Amount").Text = amount.ToString();
            // The line grid has no row until Add Line is pressed, so the Rows[0] lookup below
            // depends on it.
            Press(spend, "Add Line");
            var line = spend.Controls.OfType<DataGridView>().Single().Rows[0];
            // The account cell offers strings ending in the account name, so EndsWith picks the
            // account by name alone.
            line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith(account));
            line.Cells["Amount"].Value = amount;
            if (taxCode != null)
            {
                // The code is matched with a following space so that a code cannot match a longer
                // one sharing its start, e.g. "NT" against an "NT2" item.
                line.Cells["TaxCode"].Value = ((DataGridViewComboBoxCell)line.Cells["TaxCode"]).Items.Cast<string>().First(t => t.StartsWith(taxCode + " "));
            }
            Press(spend, "Record");
        }

        [Fact]
        public void Record_screens_of_the_screens_menu_open_on_a_new_record_and_a_spend_money_and_a_card_are_recorded_from_there()
        {
            using (var file = Start())
            {
                foreach (var screen in new[] { UIViewType.Activity, UIViewType.Comment, UIViewType.EmploymentClassification, UIViewType.InventoryItem, UIViewType.PaymentMethod, UIViewType.ReceiveMoney, UIViewType.RecordJournal, UIViewType.TaxesPayrollCategoryDetail, UIViewType.TransferMoney })
                {
                    var view = ScreenReachTests.FromScreensMenu(file, screen);
                    // Each listed screen must open holding a data record and offer a Record
                    // button; the screen name is the failure message.
                    Assert.True(view.DataRecord != null && Buttons(view).Any(b => b.Text == "Record"), screen.ToString());
                    // Turning off the close confirmation lets the untouched new record be closed
                    // without a question to the alert.
                    view.ConfirmOnClose = false;
                    view.Close();
                }
                // These two view types must not appear among the menu's screens.
                Assert.DoesNotContain(ScreenReachTests.ScreensMenuItems(file), i => i.Text == "ApplySaleReturn" || i.Text == "EmployeePayrollDetails");
                // The menu and each of its submenus fit a screen 768 pixels high: under Mono a drop-down neither scrolls nor passes the screen.
                var menu = file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Screens");
                // Append adds the Screens drop-down itself to its submenus, so every level is
                // measured. The lower bound of 100 fails an empty drop-down.
                Assert.All(menu.DropDownItems.OfType<ToolStripMenuItem>().Append(menu), m => Assert.InRange(m.DropDown.PreferredSize.Height, 100, 768));
                Spend(file, Database(file).Table<Account>().First(a => a.AccountType == AccountType.Expense && !a.IsHeader).Name, 80m);
                var card = ScreenReachTests.FromScreensMenu(file, UIViewType.Card);
                ViewFieldsTests.Field(card, null, "Name").Text = "Harbour Cafe";
                Press(card, "Record");

                file.Reopen();
                // The spend money recorded through the menu is stored as one payment with one line
                // of 80.
                Assert.Equal(80m, Database(file).Table<CashPayment>().Single().Lines.Single().Amount);
                Assert.Equal("Harbour Cafe", Database(file).Table<Card>().Single().Name);
            }
        }

        [Fact]
        public void The_kind_drop_downs_name_each_kind_once_as_the_code_does()
        {
            using (var file = Start())
            {
                var card = (ComboBox)ViewFieldsTests.Field(ScreenReachTests.FromScreensMenu(file, UIViewType.Card), null, "Kind");
                // The card kinds are listed once each, by name, in this order.
                Assert.Equal(new[] { "Customer", "Supplier", "Employee", "Personal" }, card.Items.Cast<object>().Select(card.GetItemText));
                var purchase = (ComboBox)ViewFieldsTests.Field(ScreenReachTests.FromScreensMenu(file, UIViewType.PurchaseBillView), null, "Kind");
                Assert.Equal(new[] { "Bill", "Quote", "Order", "ReceiveItem" }, purchase.Items.Cast<object>().Select(purchase.GetItemText));
                var type = (ComboBox)ViewFieldsTests.Field(ScreenReachTests.FromScreensMenu(file, UIViewType.Account), null, "Account Type");
                var names = type.Items.Cast<object>().Select(type.GetItemText).ToList();
                // Comparing the names with their distinct list fails on any account type shown
                // twice.
                Assert.Equal(names.Distinct(), names);
                Assert.Contains("Liability", names);
            }
        }

        [Fact]
        public void Find_transactions_and_the_activity_log_filter_by_a_record_chosen_by_name()
        {
            using (var file = Start())
            {
                var database = Database(file);
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Ann Lee" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Employee, CardID = "E2", Name = "Bo Park" });
                database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                // Both slips bill the same customer but have different providers, so filtering by
                // provider should leave exactly one slip.
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 1, SlipID = "00000001", Date = System.DateTime.Today, ProviderCardId = 1, CardId = 3, UnitCount = 1, Rate = 10 });
                database.Table<ActivitySlip>().Add(new ActivitySlip { Id = 2, SlipID = "00000002", Date = System.DateTime.Today, ProviderCardId = 2, CardId = 3, UnitCount = 2, Rate = 10 });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 3, InvoiceNumber = "00000007", DateOccurred = System.DateTime.Today, TotalAmount = 110m });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 3, InvoiceNumber = "00000008", DateOccurred = System.DateTime.Today, TotalAmount = 40m });
                // The order's charge is its total of 70 and its payment the 20 already paid, which
                // the search result below must show.
                database.Table<SaleOrder>().Add(new SaleOrder { Id = 1, CardId = 3, InvoiceNumber = "00000009", DateOccurred = System.DateTime.Today, TotalAmount = 70m, AmountPaid = 20m });
                database.Table<PurchaseOrder>().Add(new PurchaseOrder { Id = 1, CardId = 3, PurchaseNumber = "PO000004", DateOccurred = System.DateTime.Today, TotalAmount = 90m });
                database.Save();

                var log = ScreenReachTests.FromScreensMenu(file, UIViewType.ActivityLog);
                // Opened with no provider chosen, the log lists both slips.
                WaitFor(() => Rows(log).Count == 2);
                Assert.Single(ViewFieldsTests.All(log).OfType<Label>(), l => l.Text == "Provider Card Id");
                // The payroll liabilities screen must offer exactly one drop-down of pay liability
                // kinds.
                Assert.Single(ViewFieldsTests.All(ScreenReachTests.FromScreensMenu(file, UIViewType.PayrollLiabilities)).OfType<ComboBox>(), c => c.Items.Count > 0 && c.Items[0] is VALNEVIK.Huxley.API.Enums.Payroll.PayLiabilityType);
                Choose(log, "Provider Card Id", "Bo Park");
                Press(log, "Search");
                WaitFor(() => Rows(log).Count == 1);
                // Choosing the second provider and searching leaves only slip "00000002".
                Assert.Equal("00000002", Rows(log).Cast<VALNEVIK.Huxley.UI.Model.Facades.TimeBilling.UIActivityLogSummary>().Single().SlipID);
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactionsInvoice);
                Choose(find, "Sale Order ID", "00000009");
                // Choosing the order by its number puts the order's Id, 1, into the search filter,
                // not the number.
                Assert.Equal(1, ((VALNEVIK.Huxley.UI.Controllers.FindTransactions.FindTransactionsBaseController)find.Controller).SearchFilter.SaleOrderID);
                Press(find, "Search");
                WaitFor(() => Rows(find).Count > 0);
                var order = Rows(find).Cast<VALNEVIK.Huxley.UI.Model.Facades.FindTransactions.UIFindTransactionChargesPaymentsSummary>().Single();
                Assert.Equal(("00000009", 70m, 20m), (order.IdNumber, order.Charge, order.Payment));
                Choose(find, "Invoice ID", "00000008");
                Press(find, "Search");
                // The wait also requires every row to be invoice "00000008", so rows left from the
                // earlier order search are not read.
                WaitFor(() => Rows(find).Count > 0 && Rows(find).Cast<VALNEVIK.Huxley.UI.Model.Facades.FindTransactions.UIFindTransactionChargesPaymentsSummary>().All(r => r.IdNumber == "00000008"));
                // The invoice's charges add up to its total of 40.
                Assert.Equal(40m, Rows(find).Cast<VALNEVIK.Huxley.UI.Model.Facades.FindTransactions.UIFindTransactionChargesPaymentsSummary>().Sum(r => r.Charge));
                var bills = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactionsBill);
                Choose(bills, "Purchase Order ID", "PO000004");
                Press(bills, "Search");
                WaitFor(() => Rows(bills).Count > 0);
                Assert.Equal("PO000004", Rows(bills).Cast<VALNEVIK.Huxley.UI.Model.Facades.FindTransactions.UIFindTransactionChargesPaymentsSummary>().Single().IdNumber);
                // The employee drop-down lists only the two employee cards, each shown as card id,
                // two spaces and name; the customer card is left out.
                Assert.Equal(new[] { "E1  Ann Lee", "E2  Bo Park" }, ((ComboBox)ViewFieldsTests.Field(ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactionsPayrollCategory), null, "Employee ID")).Items.Cast<object>().Select(i => i.ToString()));
            }
        }

        [Fact]
        public void Screens_offer_no_step_their_code_takes_for_itself_and_keep_the_users_own_actions()
        {
            using (var file = Start())
            {
                var screens = new[] { UIViewType.Reconcile, UIViewType.BankDeposit, UIViewType.SaleInvoiceView, UIViewType.InTray, UIViewType.SpendMoney, UIViewType.Card, UIViewType.InventoryItem, UIViewType.PrintStatementsEmail };
                // Buttons of all the listed screens are gathered into one list, opening each
                // screen from the menu in turn.
                var offered = screens.SelectMany(screen => Buttons(ScreenReachTests.FromScreensMenu(file, screen)).Select(b => b.Text)).ToList();
                Assert.Empty(offered.Intersect(new[] { "Reset Container", "Reset Container Delta", "Reset Reconcile Header", "Data List Clear", "Update Journal Lines Clear Status", "Reset Data", "Store UIData Input", "Sync Payment Schedule",
                    "Subscribe Notification Handlers", "Paint Animated Cogs Images", "Update Memo", "Set Default Customer Selling Details", "Track Employee Card Creation", "Reset Accounts", "Analyse Report Drill Down Invoked", "Set Print Statements Filter", "Set Default Form For Type" }));
                // Each of these user actions must still be offered by at least one of the screens.
                Assert.Contains("Get Statement", offered);
                Assert.Contains("Unlink Document", offered);
                Assert.Contains("Remove Card Image", offered);
            }
        }

        [Fact]
        public void A_receipts_payment_details_are_entered_from_receive_money_and_kept_with_it()
        {
            using (var file = Start())
            {
                var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                var bank = Database(file).Table<Account>().First(a => a.SubType == SubAccountType.Bank && !a.IsHeader).Name;
                var income = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Name;
                Choose(receipt, "Account", bank);
                // The received amount of 55 matches the single line's 55.
                ViewFieldsTests.Field(receipt, null, "Received Amount").Text = "55";
                Press(receipt, "Add Line");
                var line = receipt.Controls.OfType<DataGridView>().Single().Rows[0];
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith(income));
                line.Cells["Amount"].Value = 55m;
                // The payment details open on a screen of their own; closing it keeps the typed
                // notes with the receipt, which Record then stores.
                Press(receipt, "Payment Details");
                var details = View(file, UIViewType.PaymentDetails);
                ViewFieldsTests.Field(details, null, "Notes").Text = "Cheque 1042";
                details.Close();
                Press(receipt, "Record");

                var pay = ScreenReachTests.FromScreensMenu(file, UIViewType.PayEmployees);
                // With no employee chosen, Banking Details refuses with this exception, which
                // Press passes up.
                Assert.Equal("Choose the employee whose pay it is first.", Assert.Throws<System.InvalidOperationException>(() => Press(pay, "Banking Details")).Message);

                file.Reopen();
                Assert.Equal("Cheque 1042", Database(file).Table<CashReceipt>().Single().PaymentBankingDetails.Notes);
            }
        }

        [Fact]
        public void A_historical_sale_is_entered_on_its_own_screen_from_the_setup_assistants_list_with_its_recap()
        {
            using (var file = Start())
            {
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                Database(file).Save();
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.ESASalesHistoricalSales);
                Press(list, "New");
                var sale = View(file, UIViewType.HistoricalSale);
                // The card was written straight to the table and saved, so the sale's card
                // drop-down can list it.
                Choose(sale, "Card", "Harbour Cafe");
                ViewFieldsTests.Field(sale, null, "Total Amount").Text = "80";
                Press(sale, "Recap");
                // A sale made before the conversion date posts nothing: its recap opens on no journal lines.
                Assert.Empty(Rows(View(file, UIViewType.HistoricalSaleRecap)));
                Press(sale, "Record");

                file.Reopen();
                var invoice = Database(file).Table<SaleEvent>().Single();
                Assert.True(invoice.IsHistorical);
                // The stored invoice is marked historical and its balance due is the 80 typed as
                // its total.
                Assert.Equal(80m, invoice.BalanceDue);
            }
        }

        [Fact]
        public void Combine_accounts_refuses_an_empty_choice_and_moves_the_second_accounts_payment_balance_budget_and_job_opening_balance_to_the_first_which_keeps_a_budget_typed_after()
        {
            using (var file = Start())
            {
                // The first two non-header expense accounts; the spend money below goes on the
                // second one.
                var expenses = Database(file).Table<Account>().Where(a => a.AccountType == AccountType.Expense && !a.IsHeader).Take(2).ToList();
                Spend(file, expenses[1].Name, 80m);
                System.Func<GenericView> openBudget = () =>
                {
                    var view = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountBudget);
                    // The budget screen lists profit and loss accounts only once this type is
                    // picked.
                    LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(view, null, "type"), "ProfitAndLoss");
                    return view;
                };
                // Finds the grid row for the account by name and gives its Period1 cell.
                System.Func<GenericView, Account, DataGridViewCell> month = (view, account) => view.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
                    .Single(r => ((VALNEVIK.Huxley.UI.Model.Facades.Budgets.UIAccountBudget)r.DataBoundItem).AccountName == account.Name).Cells["Period1"];
                // Types each account's first-month amount, then saves and closes the budget
                // screen.
                System.Action<GenericView, (Account, string)[]> budget = (view, amounts) =>
                {
                    foreach (var (account, amount) in amounts)
                    {
                        PurchasesInventoryTests.Type(view.Controls.OfType<DataGridView>().Single(), month(view, account).RowIndex, "Period1", amount);
                    }
                    Press(view, "Save Budget");
                    Press(view, "Close");
                };
                // Budgets of 100 and 40, so after combining the first account should hold 140.
                budget(openBudget(), new[] { (expenses[0], "100"), (expenses[1], "40") });
                var job = ScreenReachTests.FromScreensMenu(file, UIViewType.Job);
                ViewFieldsTests.Field(job, null, "Identifier").Text = "KILN7";
                ViewFieldsTests.Field(job, null, "Name").Text = "Kiln";
                Press(job, "Record");
                System.Func<DataGridView> openBalances = () =>
                {
                    var view = ScreenReachTests.FromScreensMenu(file, UIViewType.JobBalances);
                    LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(view, null, "Current Job"), "Kiln");
                    // The job's account rows load in the background once a job is picked.
                    WaitFor(() => Rows(view).Count > 0);
                    return view.Controls.OfType<DataGridView>().Single();
                };
                System.Func<DataGridView, Account, DataGridViewCell> jobBalance = (grid, account) => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["AccountName"].Value == account.Name).Cells["OpeningBalance"];
                var balances = openBalances();
                foreach (var (account, amount) in new[] { (expenses[0], "100"), (expenses[1], "40") })
                {
                    // Opening balances of 100 and 40 for the job, which combining should add into
                    // 140 on the first account.
                    PurchasesInventoryTests.Type(balances, jobBalance(balances, account).RowIndex, "OpeningBalance", amount);
                }
                // FindForm gives the screen that holds the grid, where Record is pressed.
                Press((GenericView)balances.FindForm(), "Record");
                // The two accounts' balances added up before combining; afterwards the first
                // account alone must hold this sum.
                var balance = expenses.Sum(e => Database(file).Table<Account>().Single(a => a.Id == e.Id).CurrentBalance);
                var combine = ScreenReachTests.FromScreensMenu(file, UIViewType.CombineAccounts);
                Choose(combine, "Primary Account", expenses[0].Name);
                // With no second account chosen, Record refuses with this message.
                Assert.Contains("Choose the account to combine", Assert.Throws<System.InvalidOperationException>(() => Press(combine, "Record")).Message);
                Choose(combine, "Secondary Account", expenses[1].Name);
                Press(combine, "Record");
                var combined = openBudget();
                // The second account's 40 is added to the first's 100 budget.
                Assert.Equal(140m, (decimal)month(combined, expenses[0]).Value);
                // A budget typed after combining replaces the moved total; 150 is read back after
                // reopening.
                budget(combined, new[] { (expenses[0], "150") });

                file.Reopen();
                Assert.Equal(150m, (decimal)month(openBudget(), expenses[0]).Value);
                Assert.Equal(140m, (decimal)jobBalance(openBalances(), expenses[0]).Value);
                Assert.DoesNotContain(Database(file).Table<Account>(), a => a.Id == expenses[1].Id);
                Assert.Equal(balance, Database(file).Table<Account>().Single(a => a.Id == expenses[0].Id).CurrentBalance);
                // The spend money's line, first on the second account, now points at the first.
                Assert.Equal(expenses[0].Id, Database(file).Table<CashPayment>().Single().Lines.Single().AccountId);
            }
        }

        [Fact]
        public void Combine_tax_codes_refuses_an_empty_choice_and_moves_the_second_codes_payment_line_to_the_first()
        {
            using (var file = Start())
            {
                var code = ScreenReachTests.FromScreensMenu(file, UIViewType.TaxCode);
                ViewFieldsTests.Field(code, null, "Code").Text = "NT2";
                ViewFieldsTests.Field(code, null, "Description").Text = "Not taxed";
                Press(code, "Record");
                // The spend money's line carries N-T, the code combining should move.
                Spend(file, Database(file).Table<Account>().First(a => a.AccountType == AccountType.Expense && !a.IsHeader).Name, 80m, "N-T");
                var combine = ScreenReachTests.FromScreensMenu(file, UIViewType.CombineTaxCodes);
                // The code to remove is picked by the end of its item text, leaving the code to
                // keep empty so Record refuses.
                Choose(combine, "Secondary Tax Code", "No tax");
                Assert.Contains("Choose the tax code to keep", Assert.Throws<System.InvalidOperationException>(() => Press(combine, "Record")).Message);
                Choose(combine, "Primary Tax Code", "Not taxed");
                Press(combine, "Record");

                file.Reopen();
                var kept = Database(file).Table<TaxCode>().Single(t => t.Code == "NT2").Id;
                Assert.DoesNotContain(Database(file).Table<TaxCode>(), t => t.Code == "N-T");
                // After combining, N-T is gone and the payment line carries NT2's Id.
                Assert.Equal(kept, ((CashPaymentLine)Database(file).Table<CashPayment>().Single().Lines.Single()).TaxCodeId);
            }
        }

        [Fact]
        public void A_customer_with_invoices_and_a_tax_code_on_a_spend_moneys_line_are_refused_delete_from_list_and_screen_and_unused_ones_are_deleted()
        {
            using (var file = Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                FindAndAgedOpenTests.NewCard(file, "Customer", "Idle Traders");
                foreach (var amount in new[] { 100m, 200m })
                {
                    var sale = ScreenReachTests.FromScreensMenu(file, UIViewType.SaleInvoiceView);
                    FindAndAgedOpenTests.Pick(sale, "Card", "Harbour Cafe");
                    SaleFreightAndExportTests.AddLine(sale, amount);
                    Press(sale, "Record");
                }
                var code = ScreenReachTests.FromScreensMenu(file, UIViewType.TaxCode);
                ViewFieldsTests.Field(code, null, "Code").Text = "NT2";
                Press(code, "Record");
                // N-T is now used by a payment line, while NT2 has no use.
                Spend(file, Database(file).Table<Account>().First(a => a.AccountType == AccountType.Expense && !a.IsHeader).Name, 80m, "N-T");
                // The delete question is answered Yes and any other message OK; the alert keeps
                // every message in order.
                var alert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                // Card rows carry their name; tax code rows are read through their business
                // object's code.
                string Name(object row) => row is UICard card ? card.Name : ((ITaxCode)((IUIObject)row).BusinessObject).Code;
                // For each list, the used record is deleted from the list and then from its own
                // screen, both refused. The unused record is then deleted from the list, which
                // works.
                foreach (var (list, screen, used, unused) in new[] { (UIViewType.CardList, UIViewType.Card, "Harbour Cafe", "Idle Traders"), (UIViewType.TaxCodeList, UIViewType.TaxCode, "N-T", "NT2") })
                {
                    var rows = ScreenReachTests.FromScreensMenu(file, list);
                    InTrayTests.Choose(rows, r => Name(r) == used);
                    Press(rows, "Delete");
                    Press(rows, "Open");
                    Press(View(file, screen), "Delete");
                    InTrayTests.Choose(rows, r => Name(r) == unused);
                    Press(rows, "Delete");
                }
                const string Asked = "Delete this record?", UsedCard = "A card used in transactions cannot be deleted.", UsedCode = "A tax code used in transactions cannot be deleted.";
                // Per list: question and refusal from the list, question and refusal from the
                // screen, then only a question for the unused record, which is deleted. Cards come
                // first, then tax codes.
                Assert.Equal(new[] { Asked, UsedCard, Asked, UsedCard, Asked, Asked, UsedCode, Asked, UsedCode, Asked }, alert.Messages);
                file.Reopen();
                Assert.Equal("Harbour Cafe", Database(file).Table<Card>().Single().Name);
                // Only NT2 was deleted; GST and N-T remain.
                Assert.Equal(new[] { "GST", "N-T" }, Database(file).Table<TaxCode>().Select(t => t.Code).OrderBy(c => c));
            }
        }

        [Fact]
        public void A_tax_code_on_a_journal_saved_as_recurring_is_refused_delete_and_kept_after_reopening()
        {
            using (var file = Start())
            {
                var code = ScreenReachTests.FromScreensMenu(file, UIViewType.TaxCode);
                ViewFieldsTests.Field(code, null, "Code").Text = "RCL";
                Press(code, "Record");
                var journal = ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal);
                ViewFieldsTests.Field(journal, null, "Memo").Text = "Rent";
                // A debit on Rent with the new code and a credit on the bank account with N-T, 100
                // each, so the journal balances.
                foreach (var (account, credit) in new[] { ("Rent", false), ("Cheque Account", true) })
                {
                    Press(journal, "Add Line");
                    // The grid's empty new-row placeholder is skipped, so the line just added is
                    // taken.
                    var line = journal.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                    PurchasesInventoryTests.Choose(line.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.HeaderText == "Account"), account);
                    var tax = (DataGridViewComboBoxCell)line.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.HeaderText == "Tax Code");
                    tax.Value = tax.Items.Cast<string>().First(t => t.StartsWith(credit ? "N-T" : "RCL"));
                    line.Cells["Amount"].Value = 100m;
                    line.Cells["IsCredit"].Value = credit;
                }
                // The journal is only saved as a recurring template, never recorded, so the
                // template is the code's only use.
                Press(journal, "Save as Recurring");
                var schedule = View(file, UIViewType.RecurringTransactionScheduleGeneralAccountingEvent);
                ViewFieldsTests.Field(schedule, null, "Name").Text = "Rent";
                Press(schedule, "Record");
                var alert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                var rows = ScreenReachTests.FromScreensMenu(file, UIViewType.TaxCodeList);
                InTrayTests.Choose(rows, r => ((ITaxCode)((IUIObject)r).BusinessObject).Code == "RCL");
                Press(rows, "Delete");
                // The delete is refused with the same message as for a code used in a recorded
                // transaction.
                Assert.Equal(new[] { "Delete this record?", "A tax code used in transactions cannot be deleted." }, alert.Messages);
                file.Reopen();
                Assert.Single(Database(file).Table<GeneralJournalTemplate>());
                Assert.Contains(Database(file).Table<TaxCode>(), t => t.Code == "RCL");
            }
        }
    }
}
