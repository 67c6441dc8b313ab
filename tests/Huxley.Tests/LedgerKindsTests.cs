/*
 * Records accounts, cards, receipts, journals, spend money and bank feed imports by clicking
 * screens on a new file, then reopens the file and checks the stored rows. It also supplies shared
 * helpers for other tests: picking a drop-down item as a user would, choosing a grid row,
 * recording a transaction with its lines, switching the changeable-transactions preference, and
 * opening a transaction from Find Transactions. Several tests compare every account's balance
 * before and after a reversal, and check that debit-nature balances minus credit-nature balances
 * come to zero.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.OnlinePayments;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Ledger and banking kinds, payment methods, transactions opened from their lists and the bank feeds' account, by clicks on a new file, read back after reopening.</summary>
    [Collection("Company file")]
    public class LedgerKindsTests
    {
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>
        /// The labelled field is cast to ComboBox, which throws if the field is some other control.
        /// </summary>
        private static ComboBox Choice(Control view, string label) => (ComboBox)ViewFieldsTests.Field(view, null, label);

        /// <summary>
        /// GetItemText applies the combo's display formatting, so these texts match what the
        /// drop-down shows.
        /// </summary>
        private static string[] Texts(ComboBox choice) => choice.Items.Cast<object>().Select(choice.GetItemText).ToArray();

        /// <summary>Picks the item of that text (or ending with it) as the user does (the drop-down's change committed).</summary>
        internal static void Pick(ComboBox choice, string text)
        {
            // An exact text match is preferred. Otherwise the first item ending with the text is
            // taken, since account items read like "1-1120  Cash on Hand". If neither matches, the
            // index is -1 and the selection is cleared.
            choice.SelectedIndex = Array.IndexOf(Texts(choice), text) is int exact && exact >= 0 ? exact : Array.FindIndex(Texts(choice), t => t.EndsWith(text));
            // Setting SelectedIndex alone does not raise SelectionChangeCommitted. The protected
            // handler is invoked by reflection so the screen's reaction to a user's choice runs.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(choice, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void An_account_of_each_kind_offered_and_a_card_of_the_kind_chosen_are_recorded()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // These must equal the account type drop-down's items in this exact order.
                var kinds = new[] { "Asset", "Liability", "Equity", "Revenue", "CostOfSales", "Expense", "OtherIncome", "OtherExpense" };
                foreach (var kind in kinds)
                {
                    var account = ScreenReachTests.FromScreensMenu(file, UIViewType.Account);
                    Assert.Equal(kinds, Texts(Choice(account, "Account Type")));
                    Pick(Choice(account, "Account Type"), kind);
                    // Every kind is given the same number, and each is still expected to be stored
                    // under its own name.
                    ViewFieldsTests.Field(account, null, "Account Number").Text = "1977";
                    ViewFieldsTests.Field(account, null, "Account Name").Text = "Odd " + kind;
                    Press(account, "Record");
                }
                var card = ScreenReachTests.FromScreensMenu(file, UIViewType.Card);
                Assert.Equal(new[] { "Customer", "Supplier", "Employee", "Personal" }, Texts(Choice(card, "Type")));
                Pick(Choice(card, "Kind"), "Supplier");
                card = View(file, UIViewType.Card);
                ViewFieldsTests.Field(card, null, "Name").Text = "Dockside Supplies";
                Press(card, "Record");

                file.Reopen();
                // Parsed enum values are boxed, so the stored types are cast to object and both
                // sequences compare as objects.
                Assert.Equal(kinds.Select(k => Enum.Parse(typeof(AccountType), k)), kinds.Select(k => (object)Database(file).Table<Account>().Single(a => a.Name == "Odd " + k).AccountType));
                // An account made as Revenue is stored with the Income subtype.
                Assert.Equal(SubAccountType.Income, Database(file).Table<Account>().Single(a => a.Name == "Odd Revenue").SubType);
                Assert.Equal(CardType.Supplier, Database(file).Table<Card>().Single().Type);
                file.Presenter.ShowUIView(UIViewType.CardList, EntityInfo.Empty);
                var list = View(file, UIViewType.CardList);
                WaitFor(() => Rows(list).Count > 0);
                // The card list shows the stored type by its text.
                Assert.Equal("Supplier", list.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Type"].FormattedValue);
            }
        }

        [Fact]
        public void A_receipt_by_a_payment_method_of_the_new_file_s_list_shows_it_on_receive_money()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                Pick(Choice(receipt, "Account"), "Cash on Hand");
                ViewFieldsTests.Field(receipt, null, "Received Amount").Text = "55";
                Press(receipt, "Add Line");
                var line = receipt.Controls.OfType<DataGridView>().Single().Rows[0];
                // The first line's account is picked from the combo cell item ending in the
                // account name.
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith("Interest Income"));
                line.Cells["Amount"].Value = 55m;
                Press(receipt, "Payment Details");
                var details = View(file, UIViewType.PaymentDetails);
                // The new file's payment methods are listed in this order.
                Assert.Equal(new[] { "Cash", "Cheque", "Credit Card", "Debit Card", "Direct Transfer", "Other" }, Texts(Choice(details, "Payment Method")));
                // The screen must not show its payment method id field.
                Assert.DoesNotContain(ViewFieldsTests.All(details).OfType<Label>(), l => l.Text == "Payment Method Id");
                Pick(Choice(details, "Payment Method"), "Cheque");
                ViewFieldsTests.Field(details, null, "Notes").Text = "Cheque 1042";
                // Closing the details screen carries the chosen method and notes onto the receipt,
                // as the next assertion reads.
                details.Close();
                Assert.Equal(new[] { "Cheque", "Cheque 1042" }, new[] { Choice(receipt, "Payment Method").Text, ViewFieldsTests.Field(receipt, "Payment Details", "Notes").Text });
                Press(receipt, "Record");

                file.Reopen();
                var cheque = Database(file).Table<PaymentMethod>().Single(m => m.Description == "Cheque");
                Assert.Equal(PaymentType.Cheque, cheque.MethodType);
                // The receipt's banking details point at the Cheque method by its id.
                Assert.Equal(cheque.Id, Database(file).Table<CashReceipt>().Single().PaymentBankingDetails.PaymentMethodId);
            }
        }

        [Fact]
        public void The_bank_register_lists_a_receipt_into_cash_on_hand_of_last_month_for_the_account_and_dates_chosen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The receipt is dated a month back so the register's date range has to reach it.
                var lastMonth = DateTime.Today.AddMonths(-1);
                var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                Pick(Choice(receipt, "Account"), "Cash on Hand");
                ((DateTimePicker)ViewFieldsTests.Field(receipt, null, "Date Occurred")).Value = lastMonth;
                ViewFieldsTests.Field(receipt, null, "Received Amount").Text = "55";
                Press(receipt, "Add Line");
                var line = receipt.Controls.OfType<DataGridView>().Single().Rows[0];
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith("Interest Income"));
                line.Cells["Amount"].Value = 55m;
                Press(receipt, "Record");

                file.Reopen();
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                // Before an account is chosen, the register lists nothing.
                Assert.Empty(Rows(register));
                Pick(Choice(register, "Account"), "Cash on Hand");
                ((DateTimePicker)ViewFieldsTests.Field(register, null, "From Date")).Value = lastMonth.AddDays(-1);
                ((DateTimePicker)ViewFieldsTests.Field(register, null, "To Date")).Value = lastMonth.AddDays(1);
                Press(register, "Search");
                var row = (UIBankRegisterSummary)Rows(register).Cast<object>().Single();
                // Dates are compared by day only, so the time of day does not matter.
                Assert.Equal((lastMonth.Date, 55m), (row.BusinessObject.Date.Date, row.BusinessObject.Deposit));
            }
        }

        /// <summary>
        /// Makes the first row whose bound item passes the test current. First throws if no row
        /// passes. The current cell is set to a visible cell, since DataGridView refuses an
        /// invisible one.
        /// </summary>
        internal static void ChooseRow(GenericView list, Func<object, bool> row)
        {
            var grid = list.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => row(r.DataBoundItem)).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        [Fact]
        public void A_recorded_electronic_payment_opened_from_the_bank_register_is_sent_online_and_its_status_read()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The asset accounts numbered 1110 and 1120 are looked up by number.
                int bank = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), clearing = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1180");
                // Rent is paid through the clearing account; the electronic payment inserted next
                // pays it from the bank account.
                var rent = LedgerBankingJobsTests.PayRent(file, clearing, 110m);
                // The electronic payment's single line points back at the rent payment through its
                // id and carries the same 110.
                file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = bank, EventId = "EP000001", PaidAmount = 110m, DateOccurred = DateTime.Today, Lines = { new CashPaymentElectronicPaymentFromCashPaymentLine { AccountId = clearing, CashPaymentEventId = rent.Id, Amount = { Value = 110m } } } }, out _);

                file.Reopen();
                // Returns the folder where the sent payments are written.
                var folder = OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com");
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                ChooseRow(register, r => ((UIBankRegisterSummary)r).IdNumber == "EP000001");
                Press(register, "Open");
                var payment = View(file, UIViewType.TabPrepareElectronicPayments);
                Press(payment, "Send Online");
                // After sending, the online payment link's text starts with OK followed by a file
                // location.
                Assert.StartsWith("OK file:", ViewFieldsTests.All(payment).OfType<LinkLabel>().Single(l => l.Name == "OnlinePaymentPage").Text);

                file.Reopen();
                // Expects exactly one file in the folder's ElectronicPayments subfolder and reads
                // it as the sent payment.
                var sent = JsonConvert.DeserializeObject<ElectronicPaymentsOnlineClient.SentPayment>(File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "ElectronicPayments")).Single()));
                Assert.Equal(new object[] { "EP000001", 110m, "Awaiting approval" }, new object[] { sent.EventId, sent.Amount, sent.Status });
                // Sign out again so later tests do not start signed in.
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        [Fact]
        public void A_journal_found_in_find_transactions_opens_on_its_journal_screen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                int bank = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), interest = LedgerBankingJobsTests.AccountId(file, AccountType.OtherIncome, "1000");
                // A balanced journal: 30 debited to the bank account and 30 credited to the income
                // account.
                file.Context().CreateService<IGeneralAccountingService>().InsertItem(new GeneralJournal { DateOccurred = DateTime.Today, Memo = "Interest", Lines = { new GeneralJournalLine { AccountId = bank, Amount = 30m }, new GeneralJournalLine { AccountId = interest, Amount = 30m, IsCredit = true } } }, out _);

                file.Reopen();
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                Pick(Choice(find, "Account ID"), "Cheque Account");
                Press(find, "Search");
                WaitFor(() => Rows(find).Count > 0);
                ChooseRow(find, r => ((UIFindTransactionDebitCreditSummary)r).Memo == "Interest");
                Press(find, "Open");
                var journal = (UIGeneralAccountingEvent)View(file, UIViewType.JournalTransaction).DataRecord;
                // The opened journal carries both of its lines.
                Assert.Equal(("Interest", 2), (journal.Memo, journal.Lines.Count));
                var transactions = ScreenReachTests.FromScreensMenu(file, UIViewType.TransactionJournal);
                WaitFor(() => Rows(transactions).Count > 0);
                Press(transactions, "Open");
                // Opening from the transaction journal adds a second journal screen instead of
                // reusing the one opened from Find Transactions.
                Assert.Equal(2, Application.OpenForms.OfType<GenericView>().Count(v => v.ViewType == UIViewType.JournalTransaction));
            }
        }

        /// <summary>A new transaction of that screen, on the account or card (when it has one), with a line of the amount on the account named; a journal's from the Cheque Account to it.</summary>
        internal static void Record(GenericView view, string account, string memo, string amountField, string lineAccount, decimal amount, string card = null)
        {
            if (account != null) Pick(Choice(view, "Account"), account);
            if (card != null) Pick(Choice(view, "Card"), card);
            ViewFieldsTests.Field(view, null, "Memo").Text = memo;
            if (amountField != null) ViewFieldsTests.Field(view, null, amountField).Text = amount.ToString();
            // A screen with no amount field and no card, a journal, gets two lines: a debit to
            // Cheque Account and a credit to the named account. For example, Accrual for 900 gives
            // Cheque debit 900 and Rent credit 900. Every other screen gets one debit line on the
            // named account.
            foreach (var (name, credit) in amountField == null && card == null ? new[] { ("Cheque Account", false), (lineAccount, true) } : new[] { (lineAccount, false) })
            {
                Press(view, "Add Line");
                // The new-row placeholder is skipped, so the line just added is the last real row.
                var line = view.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                // The account cell is found by its header text instead of a column name.
                var cell = (DataGridViewComboBoxCell)line.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.HeaderText == "Account");
                cell.Value = cell.Items.Cast<string>().First(a => a.EndsWith(name));
                line.Cells["Amount"].Value = amount;
                if (credit) line.Cells["IsCredit"].Value = true;
            }
            Press(view, "Record");
        }

        /// <summary>Changeable Transactions ticked or not on Screens > Preferences, and recorded.</summary>
        internal static void Changeable(OpenCompanyFile file, bool changeable)
        {
            var preferences = ScreenReachTests.FromScreensMenu(file, UIViewType.Preferences);
            ((CheckBox)ViewFieldsTests.Field(preferences, null, "Changeable Transactions")).Checked = changeable;
            Press(preferences, "Record");
        }

        /// <summary>The transaction of that memo (and source journal, if given), found in Find Transactions and opened on its screen.</summary>
        internal static GenericView Found(OpenCompanyFile file, string memo, UIViewType screen, string src = null)
        {
            var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
            ViewFieldsTests.Field(find, null, "Memo Payee").Text = memo;
            Press(find, "Search");
            // The source code narrows the match when the same memo appears on more than one
            // journal.
            Func<UIFindTransactionDebitCreditSummary, bool> row = r => r.Memo == memo && (src == null || r.Src == src);
            // Search results arrive later, so the test polls until a matching row shows up before
            // choosing it.
            WaitFor(() => Rows(find).Cast<UIFindTransactionDebitCreditSummary>().Any(row));
            ChooseRow(find, r => row((UIFindTransactionDebitCreditSummary)r));
            Press(find, "Open");
            return NewRecordKindsTests.Loaded(file, screen);
        }

        /// <summary>
        /// Sorted by id so two snapshots compare account by account.
        /// </summary>
        private static decimal[] Balances(OpenCompanyFile file) => Database(file).Table<Account>().OrderBy(a => a.Id).Select(a => a.CurrentBalance).ToArray();

        /// <summary>The ledger's debit balances less its credit balances.</summary>
        private static decimal Unbalanced(OpenCompanyFile file) => Database(file).Table<Account>().Where(a => !a.IsHeader)
            .Sum(a => new[] { AccountType.Asset, AccountType.CostOfSales, AccountType.Expense, AccountType.OtherExpense }.Contains(a.AccountType) ? a.CurrentBalance : -a.CurrentBalance);

        [Fact]
        public void A_journal_and_a_spend_money_recorded_while_transactions_can_t_be_changed_open_read_only_and_are_reversed_by_new_ones_and_changed_in_place_once_they_can()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // A snapshot taken before anything is recorded, to be compared once both
                // transactions have been reversed.
                var before = Balances(file);
                Changeable(file, false);
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal), null, "Accrual", null, "Rent", 900m);
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney), "Cheque Account", "Rent paid", "Paid Amount", "Rent", 900m);

                file.Reopen();
                // The reversal is expected to take the next number of its kind. The journal has no
                // paid amount, so its amount is null.
                foreach (var (memo, screen, number, amount) in new[] { ("Accrual", UIViewType.JournalTransaction, "GJ000002", null), ("Rent paid", UIViewType.SpendMoney, "CP000002", "-900") })
                {
                    var opened = Found(file, memo, screen);
                    // When transactions can't be changed, a recorded one opens without Record or
                    // Delete.
                    Assert.DoesNotContain(Buttons(opened), b => b.Text == "Record" || b.Text == "Delete");
                    var lines = opened.Controls.OfType<DataGridView>().Single();
                    Assert.True(lines.ReadOnly && !ViewFieldsTests.Field(opened, null, "Memo").Enabled);
                    // This edit on the read-only grid is followed by a close and is not kept; the
                    // stored 900 lines are checked later.
                    lines.Rows[0].Cells["Amount"].Value = 950m;
                    opened.Close();
                    Press(Found(file, memo, screen), "Reverse Transaction");
                    var reversal = View(file, screen);
                    Assert.Equal(number, ViewFieldsTests.Field(reversal, null, "Event Id").Text);
                    Assert.StartsWith("Reversal of ", ViewFieldsTests.Field(reversal, null, "Memo").Text);
                    // When amount is null the field is not read, so the check is skipped for the
                    // journal.
                    Assert.Equal(amount, amount == null ? null : ViewFieldsTests.Field(reversal, null, "Paid Amount").Text);
                    Press(reversal, "Record");
                }

                file.Reopen();
                var journals = Database(file).Table<GeneralJournal>().OrderBy(j => j.Id).ToList();
                Assert.Equal(new[] { "GJ000001", "GJ000002" }, journals.Select(j => j.EventId));
                // The original journal has Cheque debit and Rent credit; the reversal swaps the
                // two sides.
                Assert.Equal(new[] { (900m, false), (900m, true) }, journals[0].Lines.Select(l => (l.Amount, l.IsCredit)));
                Assert.Equal(new[] { (900m, true), (900m, false) }, journals[1].Lines.Select(l => (l.Amount, l.IsCredit)));
                var payments = Database(file).Table<CashPayment>().OrderBy(p => p.Id).ToList();
                // The reversing payment stores both its paid amount and its line as −900.
                Assert.Equal(new[] { ("CP000001", 900m, 900m), ("CP000002", -900m, -900m) }, payments.Select(p => (p.EventId, p.PaidAmount, p.Lines.OfType<VALNEVIK.Huxley.API.Entities.Lines.ICashPaymentEventLine>().Single().Amount)));
                Assert.Equal(new[] { DateTime.Today, DateTime.Today }, new[] { journals[1].DateOccurred.Date, payments[1].DateOccurred.Date });
                Assert.StartsWith("Reversal of GJ000001 dated ", journals[1].Memo);
                // Each pair of original and reversal leaves every account's balance where it
                // started.
                Assert.Equal(before, Balances(file));
                Assert.Equal(0m, Unbalanced(file));

                // Ticked again, a recorded journal is changed in place.
                Changeable(file, true);
                // Once the preference is ticked again, the journal opens without a reverse button.
                var journal = Found(file, "Accrual", UIViewType.JournalTransaction);
                Assert.DoesNotContain(Buttons(journal), b => b.Text == "Reverse Transaction");
                foreach (DataGridViewRow line in journal.Controls.OfType<DataGridView>().Single().Rows)
                {
                    line.Cells["Amount"].Value = 950m;
                }
                View(file, UIViewType.FindTransactions).Close();
                Press(journal, "Record");

                file.Reopen();
                // The journal's lines now hold 950 under the same number GJ000001, while the
                // reversal keeps 900.
                Assert.Equal(new[] { ("GJ000001", 950m), ("GJ000001", 950m), ("GJ000002", 900m), ("GJ000002", 900m) }, Database(file).Table<GeneralJournal>().OrderBy(j => j.Id).SelectMany(j => j.Lines.Select(l => (j.EventId, l.Amount))));
            }
        }

        [Fact]
        public void A_journal_with_a_gst_line_reversed_takes_its_tax_back_off_gst_paid_leaving_gst_collected_as_it_was()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                var before = Balances(file);
                Changeable(file, false);
                var journal = ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal);
                ViewFieldsTests.Field(journal, null, "Memo").Text = "Supplies";
                ((CheckBox)ViewFieldsTests.Field(journal, null, "Is Tax Inclusive")).Checked = true;
                foreach (var (account, code, credit) in new[] { ("Office Supplies", "GST", false), ("Cheque Account", "N-T", true) })
                {
                    Press(journal, "Add Line");
                    var line = journal.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                    PurchasesInventoryTests.Choose(line.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.HeaderText == "Account"), account);
                    var tax = (DataGridViewComboBoxCell)line.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.HeaderText == "Tax Code");
                    tax.Value = tax.Items.Cast<string>().First(t => t.StartsWith(code));
                    // Both lines carry 440: one debit with the GST code, one credit with the N-T
                    // code.
                    line.Cells["Amount"].Value = 440m;
                    line.Cells["IsCredit"].Value = credit;
                }
                Press(journal, "Record");
                file.Reopen();
                // The assertion expects 40 of the 440 on GST Paid, shown as −40.
                Assert.Equal(-40m, Database(file).Table<Account>().Single(a => a.Name == "GST Paid").CurrentBalance);

                Press(Found(file, "Supplies", UIViewType.JournalTransaction), "Reverse Transaction");
                Press(View(file, UIViewType.JournalTransaction), "Record");
                file.Reopen();
                Assert.Equal(2, Database(file).Table<GeneralJournal>().Count());
                // The reversal takes the tax back off GST Paid along with everything else, so
                // every balance matches the snapshot.
                Assert.Equal(before, Balances(file));
            }
        }

        [Fact]
        public void Find_transactions_keeps_room_for_its_rows_under_its_filter_fields_and_opens_the_row_chosen_beyond_the_first()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney), "Cheque Account", "Rent paid", "Paid Amount", "Rent", 80m);
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney), "Cheque Account", "Interest in", "Received Amount", "Interest Income", 30m);

                file.Reopen();
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                Press(find, "Search");
                // The test waits for four rows from the two recorded transactions before checking
                // the layout.
                WaitFor(() => Rows(find).Count == 4);
                var grid = find.Controls.OfType<DataGridView>().Single();
                // The grid has to take more than a third of the screen's client height beneath the
                // filter fields.
                Assert.True(grid.Height > find.ClientSize.Height / 3, "grid " + grid.Height + " of " + find.ClientSize.Height);
                // The fourth row is chosen to show that Open uses the current row, not the first.
                grid.CurrentCell = grid.Rows[3].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(find, "Open");
                Assert.Equal("Interest in", ((IBusinessEventBase)NewRecordKindsTests.Loaded(file, UIViewType.ReceiveMoney).DataRecord.BusinessObject).Memo);
            }
        }

        [Fact]
        public void Each_transaction_of_the_kinds_sharing_numbers_opens_itself_from_the_bank_register_find_transactions_and_the_transaction_journal()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                foreach (var (kind, name) in new[] { ("Customer", "Harbour Cafe"), ("Supplier", "Dockside Supplies") })
                {
                    Pick(Choice(ScreenReachTests.FromScreensMenu(file, UIViewType.Card), "Kind"), kind);
                    ViewFieldsTests.Field(View(file, UIViewType.Card), null, "Name").Text = name;
                    Press(View(file, UIViewType.Card), "Record");
                }
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney), "Cheque Account", "Rent paid", "Paid Amount", "Rent", 80m);
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney), "Cheque Account", "Interest in", "Received Amount", "Interest Income", 30m);
                Record(ScreenReachTests.FromScreensMenu(file, UIViewType.RecordJournal), null, "Accrual", null, "Rent", 20m);
                // Sale invoices and purchase bills are started by the Click helper and take a
                // card, so Record gives each one debit line.
                NewRecordKindsTests.Click(file, "SaleInvoice");
                Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 110m, "Harbour Cafe");
                NewRecordKindsTests.Click(file, "PurchaseBill");
                Record(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), null, "Supplies", null, "Rent", 55m, "Dockside Supplies");

                file.Reopen();
                // Each source code is paired with the screen it opens on and the memo that
                // identifies the transaction.
                var screens = new (string Src, UIViewType Screen, string Memo)[] { ("CD", UIViewType.SpendMoney, "Rent paid"), ("CR", UIViewType.ReceiveMoney, "Interest in"), ("GJ", UIViewType.JournalTransaction, "Accrual"), ("SJ", UIViewType.SaleInvoiceView, "Catering"), ("PJ", UIViewType.PurchaseBillView, "Supplies") };
                // Checks how many of the kinds appear in the list, then opens a row of each
                // present kind and checks it loads the right memo.
                void OpenEach(GenericView list, Func<object, string> src, int kinds)
                {
                    Assert.Equal(kinds, screens.Count(s => Rows(list).Cast<object>().Any(r => src(r) == s.Src)));
                    foreach (var screen in screens.Where(s => Rows(list).Cast<object>().Any(r => src(r) == s.Src)))
                    {
                        ChooseRow(list, r => src(r) == screen.Src);
                        Press(list, "Open");
                        var opened = NewRecordKindsTests.Loaded(file, screen.Screen);
                        Assert.Equal(screen.Memo, ((IBusinessEventBase)opened.DataRecord.BusinessObject).Memo);
                        // Turned off so closing raises no save prompt.
                        opened.ConfirmOnClose = false;
                        opened.Close();
                    }
                }
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                // Only the spend money, receive money and journal touch Cheque Account, so the
                // register lists three rows.
                WaitFor(() => Rows(register).Count == 3);
                // The register numbers spend money with CP, while the source code is CD. The
                // prefix is mapped so that, for example, an id starting CP000001 gives CD.
                OpenEach(register, r => ((UIBankRegisterSummary)r).IdNumber.Substring(0, 2).Replace("CP", "CD"), 3);
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                foreach (var screen in screens)
                {
                    ViewFieldsTests.Field(find, null, "Memo Payee").Text = screen.Memo;
                    Press(find, "Search");
                    // The test waits until every row belongs to the kind searched for, so rows
                    // from the previous search are not opened.
                    WaitFor(() => Rows(find).Count > 0 && Rows(find).Cast<UIFindTransactionDebitCreditSummary>().All(r => r.Src == screen.Src));
                    OpenEach(find, r => ((UIFindTransactionDebitCreditSummary)r).Src, 1);
                }
                var journal = ScreenReachTests.FromScreensMenu(file, UIViewType.TransactionJournal);
                WaitFor(() => Rows(journal).Count > 0);
                Pick(Choice(journal, "Journal Sub Type"), "Transactions");
                // Waits until all five kinds appear.
                WaitFor(() => Rows(journal).Cast<UIFindTransactionDebitCreditSummary>().Select(r => r.Src).Distinct().Count() == 5);
                OpenEach(journal, r => ((UIFindTransactionDebitCreditSummary)r).Src, 5);
            }
        }

        [Fact]
        public void Feed_lines_of_two_accounts_are_each_matched_in_bank_feeds_with_their_account_chosen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var import = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportBankFeedEducationTransaction);
                // Each item's text is cut after the double space that separates the account number
                // from the name.
                Assert.Equal(new[] { "Cheque Account", "Cash on Hand", "Electronic Clearing Account", "Undeposited Funds", "Credit Card" }, Texts(ViewFieldsTests.All(import).OfType<ComboBox>().Single(c => c.Parent is TableLayoutPanel)).Select(t => t.Substring(t.IndexOf("  ") + 2)));
                import.Close();
                // The index gives amounts 40 and 41, so each account's feed line and payment can
                // be told apart.
                var payments = new[] { "1110", "1120" }.Select((number, i) =>
                {
                    var account = Database(file).Table<Account>().Single(a => a.AccountType == AccountType.Asset && a.AccountNumber == number);
                    var csv = Path.Combine(file.Folder, number + ".csv");
                    File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + DateTime.Today.ToString("d/M/yyyy") + "," + (40 + i) + ",false,Rent\n");
                    var progress = file.Open<ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, new UIAccountLookup(account), csv));
                    Press(View(file, UIViewType.ImportBankFeedEducation), "Import");
                    WaitFor(() => progress.ProgressMessage == "Import completed.");
                    // The null-conditional call closes the import screen only if it is still open.
                    View(file, UIViewType.ImportBankFeedEducation)?.Close();
                    // Pays a matching amount from the same account and returns the payment's id
                    // for the matching check.
                    return LedgerBankingJobsTests.PayRent(file, account.Id, 40 + i).Id;
                }).ToList();

                file.Reopen();
                var feeds = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeeds);
                foreach (var account in new[] { "Cheque Account", "Cash on Hand" })
                {
                    Pick(Choice(feeds, "Bank Feed Account"), account);
                    // The test waits until the chosen account's single line is marked Approved
                    // before approving it.
                    WaitFor(() => Rows(feeds).Count == 1 && ((UIBankFeedStatementLine)Rows(feeds)[0]).MatchStatus == VALNEVIK.Huxley.API.BankFeeds.MatchStatus.Approved);
                    ChooseRow(feeds, r => true);
                    Press(feeds, "Approve");
                }

                file.Reopen();
                // Sorting by absolute amount puts 40 before 41, the same order as the payments, so
                // each feed line must be tied to its own account's payment.
                Assert.Equal(payments.Cast<int?>(), Database(file).Table<BankFeedTransaction>().OrderBy(t => Math.Abs(t.Amount)).Select(t => t.BusinessEventId));
            }
        }

        [Fact]
        public void Bank_feeds_opens_again_on_the_account_last_chosen_once_the_file_is_reopened()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                foreach (var (account, amount) in new[] { ("Cheque Account", 40), ("Cash on Hand", 41) })
                {
                    var csv = Path.Combine(file.Folder, amount + ".csv");
                    File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + DateTime.Today.ToString("d/M/yyyy") + "," + amount + ",false,Rent\n");
                    var import = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportBankFeedEducationTransaction);
                    Pick(ViewFieldsTests.All(import).OfType<ComboBox>().Single(c => c.Parent is TableLayoutPanel), account);
                    // The file's path, typed in the screen's values.
                    ((ImportBankFeedEducationTransactionController)import.Controller).FilePath = csv;
                    Press(import, "Import");
                    import.Close();
                }
                var feeds = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeeds);
                // Bank feeds opens on one account, so only that account's single line is listed.
                WaitFor(() => Rows(feeds).Count == 1);
                Pick(Choice(feeds, "Bank Feed Account"), "Cash on Hand");
                WaitFor(() => Rows(feeds).Count == 1 && ((UIBankFeedStatementLine)Rows(feeds)[0]).Amount == 41m);

                file.Reopen();
                feeds = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeeds);
                WaitFor(() => Rows(feeds).Count == 1);
                // After reopening, the screen opens on Cash on Hand again and shows its 41 line.
                Assert.Equal((41m, "1-1120  Cash on Hand"), (((UIBankFeedStatementLine)Rows(feeds)[0]).Amount, Choice(feeds, "Bank Feed Account").Text));
            }
        }
    }
}
