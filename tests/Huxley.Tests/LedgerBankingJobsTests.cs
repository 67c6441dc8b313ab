/*
 * Ledger and banking tests start either from NewFile, a file built by the new company file
 * assistant, or from NewRecordKindsTests.Start. They then drive real screens through Press, View
 * and Rows, record, reopen the file and check the tables. PayRent and AccountId are used by other
 * test classes too. PayRent records a payment through the service, not a screen. PayAndBank
 * records a customer payment into Undeposited Funds and banks everything waiting there. Several
 * tests turn off changes to recorded transactions with LedgerKindsTests.Changeable to check
 * read-only opening and reversals, comparing every account balance before and after.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Ledger and banking jobs on a company file made by the new company file assistant.</summary>
    [Collection("Company file")]
    public class LedgerBankingJobsTests
    {
        /// <summary>The open file made anew by the assistant, with a service business's starting accounts.</summary>
        internal static OpenCompanyFile NewFile()
        {
            var file = new OpenCompanyFile();
            // The presenter has no active file while the assistant builds one; the new file is
            // made active only once it has been copied into place.
            file.Presenter.SetActiveCompanyFile(null);
            var assistant = file.Presenter.GetNewContext(UIViewType.NewCompanyFile).CreateService<INewCompanyFileServiceHelper>();
            var settings = assistant.GetNewCompanyFileSettings();
            settings.CompanyName = "Harbour Cafe";
            settings.DatabaseName = "Harbour Cafe";
            settings.Folder = file.Folder;
            // The financial year is next year from July onward: a run in month 8 of year Y sets Y
            // + 1, and a run in month 3 sets Y.
            settings.CurrentFinancialYear = (short)(DateTime.Today.Month > 6 ? DateTime.Today.Year + 1 : DateTime.Today.Year);
            settings.AccountsListType = 1;
            // CreateCompanyFile returns the path of the file it made. That file is copied over the
            // test's own path, overwriting it, so Reopen and disposal work on the new file.
            File.Copy(assistant.CreateCompanyFile(settings), file.Path, true);
            file.Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open(file.Path));
            // Message boxes go to SaleEntryTests.FailingAlert instead of a dialog.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>
        /// Single throws unless exactly one account has that type and number.
        /// </summary>
        internal static int AccountId(OpenCompanyFile file, AccountType type, string number) => Database(file).Table<Account>().Single(a => a.AccountType == type && a.AccountNumber == number).Id;

        /// <summary>Rent paid today from the account.</summary>
        internal static ICashPaymentEvent PayRent(OpenCompanyFile file, int accountId, decimal amount)
        {
            // The file needs exactly one account named Rent. The payment's single line goes to
            // Rent for the same amount, so the payment balances, and the inserted event is
            // returned for later checks.
            var rent = Database(file).Table<Account>().Single(a => a.Name == "Rent").Id;
            return file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = accountId, PaidAmount = amount, DateOccurred = DateTime.Today, Memo = "Rent", Lines = { new CashPaymentLine { AccountId = rent, Amount = amount } } });
        }

        private static void Choose(GenericView view, int row)
        {
            // Uses the first grid on the view and makes the first visible cell of the row current.
            // A row index of -1, from a FindIndex that found nothing, throws.
            var grid = view.Controls.OfType<DataGridView>().First();
            grid.CurrentCell = grid.Rows[row].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        [Fact]
        public void A_new_file_s_payroll_liabilities_account_has_its_own_number_and_is_edited_while_a_used_number_is_refused()
        {
            using (var file = NewFile())
            {
                var payroll = Database(file).Table<Account>().Single(a => a.Name == "Payroll Liabilities");
                // The payroll liabilities account's number is used by no other liability account.
                Assert.Single(Database(file).Table<Account>(), a => a.AccountType == AccountType.Liability && a.AccountNumber == payroll.AccountNumber);
                var account = file.Open<AccountController>(UIViewType.Account, new EntityInfo(null, payroll.Id, EditMode.Edit));
                account.DataRecord.AccountNumber = "1400";
                // 1400 is expected to belong to another account, so Record throws with "already
                // used" and nothing is saved. The number is then restored and only the name
                // changed.
                Assert.Contains("already used", Assert.Throws<InvalidOperationException>(() => Press(View(file, UIViewType.Account), "Record")).Message);
                account.DataRecord.AccountNumber = payroll.AccountNumber;
                account.DataRecord.AccountName = "Payroll Payable";
                Press(View(file, UIViewType.Account), "Record");

                file.Reopen();
                Assert.Equal("Payroll Payable", Database(file).Table<Account>().Single(a => a.Id == payroll.Id).Name);
                // The default account of type UnclearedInterdepDepositAccount is expected to be
                // Items Received Not Billed.
                var linked = Database(file).Table<DefaultAccount>().Single(d => d.SettingType == VALNEVIK.Huxley.API.Core.DefaultAccountSettingType.UnclearedInterdepDepositAccount).AccountId;
                Assert.Equal("Items Received Not Billed", Database(file).Table<Account>().Single(a => a.Id == linked).Name);
            }
        }

        [Fact]
        public void A_new_file_lists_its_goods_and_services_and_no_tax_codes_and_a_new_customer_takes_the_default_code()
        {
            using (var file = NewFile())
            {
                file.Presenter.ShowUIView(UIViewType.TaxCodeList, EntityInfo.Empty);
                var list = View(file, UIViewType.TaxCodeList);
                // Waits for more than one row, since the new file is expected to list exactly GST
                // and N-T.
                WaitFor(() => Rows(list).Count > 1);
                Assert.Equal(new[] { "GST", "N-T" }, Rows(list).Cast<IUIObject>().Select(r => ((ITaxCode)r.BusinessObject).Code).OrderBy(c => c));
                var gst = Database(file).Table<TaxCode>().Single(t => t.Code == "GST");
                // GST collects tax to liability account 1300 and records tax paid to 1330.
                Assert.Equal(new int?[] { AccountId(file, AccountType.Liability, "1300"), AccountId(file, AccountType.Liability, "1330") }, new[] { gst.CollectedAccountId, gst.PaidAccountId });
                var customer = file.Open<CardDetailController>(UIViewType.Card, new EntityInfo(null, null, EditMode.New, CardType.Customer));
                customer.DataRecord.CardID = "CUS001";
                customer.DataRecord.CompanyName = "Harbour Traders";
                Press(View(file, UIViewType.Card), "Record");

                file.Reopen();
                var selling = Database(file).Table<Card>().Single().SellingDetails;
                // The new customer's selling details take GST for both the sale and the freight
                // tax code.
                Assert.Equal(new int?[] { gst.Id, gst.Id }, new[] { selling.TaxCodeId, selling.FreightTaxCodeId });
            }
        }

        [Fact]
        public void The_account_screen_s_history_shows_the_account_s_registers_with_this_month_s_payments()
        {
            using (var file = NewFile())
            {
                var bank = AccountId(file, AccountType.Asset, "1110");
                // Two rent payments of 55 and 20 come out of the cheque account, 1110, this month.
                PayRent(file, bank, 55m);
                PayRent(file, bank, 20m);

                file.Reopen();
                var accounts = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountList);
                WaitFor(() => Rows(accounts).Count > 0);
                // Chooses the row of Cheque Account by its index in the bound summaries.
                Choose(accounts, Rows(accounts).Cast<UIAccountSummary>().ToList().FindIndex(a => a.AccountName == "Cheque Account"));
                Press(accounts, "Open");
                Press(View(file, UIViewType.Account), "History");
                var history = View(file, UIViewType.AccountRegisters);
                var grid = history.Controls.OfType<DataGridView>().Single();
                Assert.Equal(new[] { "Period", "LastYearActivity", "LastYearBalance", "ThisYearActivity", "ThisYearBalance" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.DataPropertyName));
                Assert.EndsWith("Cheque Account", ViewFieldsTests.Field(history, null, "Account").Text);
                var months = Rows(history).Cast<UIAccountRegisterFlat>().ToList();
                // The register has 13 rows, one for each month plus a period 13 row. This month's
                // row is found while skipping period 13, and its activity is -(55 + 20) = -75.
                Assert.Equal(13, months.Count);
                Assert.Equal(-75m, grid.Rows[months.FindIndex(m => !m.ThisYear.IsPeriod13 && m.ThisYear.Month == DateTime.Today.Month)].Cells["ThisYearActivity"].Value);
            }
        }

        [Fact]
        public void Print_cheques_lists_the_unprinted_cheques_of_the_first_bank_account_and_keeps_them_after_its_advanced_filters()
        {
            using (var file = NewFile())
            {
                var bank = AccountId(file, AccountType.Asset, "1110");
                PayRent(file, bank, 55m);
                // The payment of 9 from account 1120 is not listed, because only the first bank
                // account's unprinted cheques are shown, which leaves the 55.
                PayRent(file, AccountId(file, AccountType.Asset, "1120"), 9m);

                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.PrintingCheques, EntityInfo.Empty);
                var cheques = View(file, UIViewType.PrintingCheques);
                WaitFor(() => Rows(cheques).Count > 0);
                Assert.Equal(new[] { 55m }, Rows(cheques).Cast<UIPrintingChequesSummary>().Select(c => c.Amount));
                Press(cheques, "Advanced Filters");
                // Recording the advanced filters unchanged keeps the same list.
                Press(View(file, UIViewType.PrintingChequesAdvancedFilters), "Record");
                WaitFor(() => Rows(cheques).Count > 0);
                Assert.Equal(new[] { 55m }, Rows(cheques).Cast<UIPrintingChequesSummary>().Select(c => c.Amount));
            }
        }

        [Fact]
        public void A_payment_ticked_on_the_bank_deposit_goes_into_the_bank_and_the_one_left_unticked_waits()
        {
            using (var file = NewFile())
            {
                var bank = AccountId(file, AccountType.Asset, "1110");
                var undeposited = AccountId(file, AccountType.Asset, "1210");
                var income = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Id;
                var receipts = file.Context().CreateService<IIntCashReceiptEventService>();
                // Receipts of 100 and 50 go into Undeposited Funds, 1210, where they wait to be
                // banked.
                receipts.InsertItem(new CashReceipt { AccountId = undeposited, ReceivedAmount = 100m, DateOccurred = DateTime.Today, Lines = { new CashReceiptLine { AccountId = income, Amount = 100m } } });
                receipts.InsertItem(new CashReceipt { AccountId = undeposited, ReceivedAmount = 50m, DateOccurred = DateTime.Today, Lines = { new CashReceiptLine { AccountId = income, Amount = 50m } } });

                var deposit = file.Open<PrepareBankDepositController>(UIViewType.BankDeposit, new EntityInfo(EditMode.New));
                var view = View(file, UIViewType.BankDeposit);
                var grid = view.Controls.OfType<DataGridView>().First();
                Assert.Equal(new[] { 100m, 50m }, Rows(view).Cast<UIPrepareBankDepositSummary>().Select(r => r.Amount));
                // Ticking the first row's cell in the grid updates the deposit being made: its
                // amount becomes 100, with one line.
                grid.Rows[0].Cells[nameof(UIPrepareBankDepositSummary.DepositCheckState)].Value = true;
                Assert.Equal(100m, deposit.DataRecord.ReceivedAmount);
                Assert.Single(deposit.DataRecord.Lines);
                Press(view, "Record");

                file.Reopen();
                // After recording, the bank holds the 100, and the 50 left unticked stays in
                // Undeposited Funds.
                Assert.Equal(100m, Database(file).Table<Account>().Single(a => a.Id == bank).CurrentBalance);
                Assert.Equal(50m, Database(file).Table<Account>().Single(a => a.Id == undeposited).CurrentBalance);
            }
        }

        [Fact]
        public void Imported_feed_lines_are_listed_and_approved_one_matched_to_a_payment_and_one_made_a_receipt_by_a_recorded_rule()
        {
            using (var file = NewFile())
            {
                var bank = AccountId(file, AccountType.Asset, "1110");
                var income = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Id;
                var payment = PayRent(file, bank, 45.50m);
                // The rule detail screen is opened for a receive money rule through the rule list
                // controller.
                file.Open<BankFeedsTransactionRuleListController>(UIViewType.BankFeedsTransactionRuleList, EntityInfo.Empty).LaunchBankFeedsRuleDetail(null, BankFeedRuleType.ReceiveMoney, null);
                var rule = (BankFeedsTransactionRuleDetailController)View(file, UIViewType.BankFeedRule).Controller;
                rule.DataRecord.Name = "Takings";
                var grids = View(file, UIViewType.BankFeedRule).Controls.OfType<DataGridView>().ToList();
                // The first grid holds the rule's criteria: the StringContains row gets "Harbour".
                // The second grid holds its allocation: the first row's account is set to the
                // combo entry ending with the income account's name.
                grids[0].Rows.Cast<DataGridViewRow>().Single(r => (int)r.Cells["CriteriaMatch"].Value == (int)BankFeedRuleCriteriaMatch.StringContains).Cells["CriteriaValue"].Value = "Harbour";
                var accountCell = grids[1].Rows[0].Cells["AccountId"];
                accountCell.Value = ((DataGridViewComboBoxCell)accountCell).Items.Cast<string>().Single(c => c.EndsWith(Database(file).Table<Account>().Single(a => a.Id == income).Name));
                Press(View(file, UIViewType.BankFeedRule), "Record");
                var csv = Path.Combine(file.Folder, "feed.csv");
                var today = DateTime.Today.ToString("d/M/yyyy");
                // The feed has two lines dated today in d/M/yyyy: a 45.50 debit from Coffee Beans
                // Co and a 200 credit from Harbour Markets, which the rule's "Harbour" matches.
                File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + today + ",45.50,false,Coffee Beans Co\n" + today + ",200,true,Harbour Markets\n");
                // The import screen is given the bank account and the CSV path to read.
                var import = file.Open<ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, new UIAccountLookup(Database(file).Table<Account>().Single(a => a.Id == bank)), csv));
                Press(View(file, UIViewType.ImportBankFeedEducation), "Import");
                WaitFor(() => import.ProgressMessage == "Import completed.");

                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.BankFeedsTransactionRuleList, EntityInfo.Empty);
                var rules = View(file, UIViewType.BankFeedsTransactionRuleList);
                WaitFor(() => Rows(rules).Count > 0);
                Assert.Equal("Takings", Rows(rules).Cast<UIBankFeedRule>().Single().Name);
                file.Presenter.ShowUIView(UIViewType.BankFeeds, EntityInfo.Empty);
                var feeds = View(file, UIViewType.BankFeeds);
                WaitFor(() => Rows(feeds).Count > 1);
                // Deposits are shown as they are and withdrawals negated, giving -45.50 for the
                // debit and 200 for the credit.
                Assert.Equal(new decimal?[] { -45.50m, 200m }, Rows(feeds).Cast<UIBankFeedStatementLine>().Select(l => l.Deposit ?? -l.Withdrawal));
                Choose(feeds, 0);
                // Approving row 0 matches the 45.50 withdrawal to the rent payment. Approving row
                // 1 lets the recorded rule make a receipt of 200.
                Press(feeds, "Approve");
                Choose(feeds, 1);
                Press(feeds, "Approve");

                file.Reopen();
                // Ordered by amount, the 45.50 line comes before the 200 line.
                var lines = Database(file).Table<BankFeedTransaction>().OrderBy(t => t.Amount).ToList();
                Assert.Equal(payment.Id, lines[0].BusinessEventId);
                var receipt = Database(file).Table<CashReceipt>().Single();
                // The receipt made from the feed receives 200 and puts all of it on the income
                // account named in the rule.
                Assert.Equal(new[] { 200m, 200m }, new[] { receipt.ReceivedAmount, receipt.Lines.Single(l => l.AccountId == income).Amount });
                Assert.Equal(receipt.Id, lines[1].BusinessEventId);
            }
        }

        [Fact]
        public void An_electronic_payment_recorded_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_puts_the_money_back()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // Recorded transactions can no longer be changed, only reversed.
                LedgerKindsTests.Changeable(file, false);
                // Every alert is answered Yes.
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => DialogResult.Yes);
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney), "Electronic Clearing Account", "Rent", "Paid Amount", "Rent", 60m);
                // Balances are taken after the rent payment of 60 but before the electronic
                // payment, so after the reversal they must be back to these values.
                var before = Database(file).Table<Account>().Select(a => a.CurrentBalance).ToList();
                var payments = ScreenReachTests.FromScreensMenu(file, UIViewType.TabPrepareElectronicPayments);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(payments, null, "Account"), "Cheque Account");
                // Ticks the first row, the rent payment of 60 waiting in Electronic Clearing
                // Account.
                payments.Controls.OfType<DataGridView>().Single().Rows[0].Cells["RemittanceCheckState"].Value = true;
                ViewFieldsTests.Field(payments, null, "Memo").Text = "Sent";
                Press(payments, "Record");
                file.Reopen();

                var opened = LedgerKindsTests.Found(file, "Sent", UIViewType.TabPrepareElectronicPayments);
                // Read-only: Record and Delete are gone, and Memo is disabled.
                Assert.DoesNotContain(Buttons(opened), b => b.Text == "Record" || b.Text == "Delete");
                Assert.False(ViewFieldsTests.Field(opened, null, "Memo").Enabled);
                Press(opened, "Reverse Transaction");
                var reversal = View(file, UIViewType.TabPrepareElectronicPayments);
                // The reversal is numbered EP000002. Its memo starts with the 27 characters
                // "Reversal of EP000001 dated ", before the date, and its amount is -60.
                Assert.Equal(("EP000002", "Reversal of EP000001 dated ", "-60"), (ViewFieldsTests.Field(reversal, null, "Event Id").Text, ViewFieldsTests.Field(reversal, null, "Memo").Text.Substring(0, 27), ViewFieldsTests.Field(reversal, null, "Paid Amount").Text));
                Press(reversal, "Record");

                file.Reopen();
                Assert.Equal(new[] { ("EP000001", 60m), ("EP000002", -60m) }, Database(file).Table<CashPayment>().Where(p => p.EventId.StartsWith("EP")).Select(p => (p.EventId, p.PaidAmount)));
                Assert.Equal(before, Database(file).Table<Account>().Select(a => a.CurrentBalance).ToList());
            }
        }

        [Fact]
        public void A_bank_deposit_of_a_receipt_and_a_customer_payment_with_no_payment_method_opens_from_find_transactions_and_the_bank_register_listing_both()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                NewRecordKindsTests.Click(file, "SaleInvoice");
                // A sale of 120 is invoiced to Harbour Cafe. A receipt of 33, whose payment
                // details carry the note Till 2, then waits in Undeposited Funds, and PayAndBank
                // pays the 120 and banks both.
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 120m, "Harbour Cafe");
                var money = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                Press(money, "Payment Details");
                var details = View(file, UIViewType.PaymentDetails);
                ViewFieldsTests.Field(details, null, "Notes").Text = "Till 2";
                details.Close();
                LedgerKindsTests.Record(money, "Undeposited Funds", "Takings", "Received Amount", "Interest Income", 33m);
                PayAndBank(file, "120", null);

                // The lines are read as they paint, the payment method of each among them.
                string[] Listed(GenericView opened) => opened.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => r.Cells["PaymentMethodText"].Value + " " + r.Cells["Amount"].Value).ToArray();
                Assert.Equal("Till 2", Database(file).Table<CashReceipt>().Single(r => r.Memo == "Takings").PaymentBankingDetails.Notes);
                Assert.Equal(new[] { " 33", " 120" }, Listed(LedgerKindsTests.Found(file, "Banked", UIViewType.BankDeposit)));
                View(file, UIViewType.BankDeposit).Close();
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                // Waits until the deposit, CR000003, shows in the register, since the register
                // loads after opening.
                WaitFor(() => Rows(register).Cast<VALNEVIK.Huxley.UI.Model.Facades.CashTransactions.UIBankRegisterSummary>().Any(r => r.IdNumber == "CR000003"));
                LedgerKindsTests.ChooseRow(register, r => ((VALNEVIK.Huxley.UI.Model.Facades.CashTransactions.UIBankRegisterSummary)r).IdNumber == "CR000003");
                Press(register, "Open");
                Assert.Equal(new[] { " 33", " 120" }, Listed(NewRecordKindsTests.Loaded(file, UIViewType.BankDeposit)));
            }
        }

        [Fact]
        public void A_bank_deposit_recorded_while_transactions_can_t_be_changed_opens_read_only_on_its_screen_and_its_reversal_relists_the_receipt()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                LedgerKindsTests.Changeable(file, false);
                // A receipt of 30 waits in Undeposited Funds for the deposit.
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney), "Undeposited Funds", "Takings", "Received Amount", "Interest Income", 30m);
                var before = Database(file).Table<Account>().Select(a => a.CurrentBalance).ToList();
                var deposit = ScreenReachTests.FromScreensMenu(file, UIViewType.BankDeposit);
                // Ticks the only waiting receipt.
                deposit.Controls.OfType<DataGridView>().First().Rows[0].Cells[nameof(UIPrepareBankDepositSummary.DepositCheckState)].Value = true;
                ViewFieldsTests.Field(deposit, null, "Memo").Text = "Banked";
                Press(deposit, "Record");
                file.Reopen();

                var opened = LedgerKindsTests.Found(file, "Banked", UIViewType.BankDeposit);
                Assert.DoesNotContain(Buttons(opened), b => b.Text == "Record" || b.Text == "Delete");
                Assert.Equal(new[] { ("Takings", 30m) }, opened.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => ((string)r.Cells["Memo"].Value, (decimal)r.Cells["Amount"].Value)));
                Press(opened, "Reverse Transaction");
                var reversal = View(file, UIViewType.BankDeposit);
                // The reversal of the deposit CR000002 is numbered CR000003, and its amount is
                // -30.
                Assert.Equal(("CR000003", "Reversal of CR000002 dated ", "-30"), (ViewFieldsTests.Field(reversal, null, "Event Id").Text, ViewFieldsTests.Field(reversal, null, "Memo").Text.Substring(0, 27), ViewFieldsTests.Field(reversal, null, "Received Amount").Text));
                Press(reversal, "Record");

                file.Reopen();
                // Keeps only receipts with a bank deposit line, which are the deposit and its
                // reversal.
                Assert.Equal(new[] { ("CR000002", 30m), ("CR000003", -30m) }, Database(file).Table<CashReceipt>().Where(r => r.Lines.Any(l => l is VALNEVIK.Huxley.API.Entities.Lines.ICashReceiptEventBankDepositLine)).Select(r => (r.EventId, r.ReceivedAmount)));
                Assert.Equal(before, Database(file).Table<Account>().Select(a => a.CurrentBalance).ToList());
                var relisted = ScreenReachTests.FromScreensMenu(file, UIViewType.BankDeposit);
                // Once the deposit is reversed, the 30 waits to be banked again.
                Assert.Equal(new[] { 30m }, Rows(relisted).Cast<UIPrepareBankDepositSummary>().Select(r => r.Amount));
                relisted.Close();

                // Ticked again, a recorded deposit is shown as recorded, and is not reversed.
                LedgerKindsTests.Changeable(file, true);
                // With changes allowed again, the deposit opens changeable, without a Reverse
                // Transaction button, and its memo is edited in place.
                var changeable = LedgerKindsTests.Found(file, "Banked", UIViewType.BankDeposit);
                Assert.DoesNotContain(Buttons(changeable), b => b.Text == "Reverse Transaction");
                ViewFieldsTests.Field(changeable, null, "Memo").Text = "Banked Friday";
                Press(changeable, "Record");
                file.Reopen();
                // Memos of 13 characters or fewer stay whole, so "Banked Friday" is kept. Longer
                // memos are cut to 11 characters, or 13 if the amount is positive, so the
                // reversal's memo becomes "Reversal of". The balances are unchanged by the edit.
                Assert.Equal(new[] { ("Banked Friday", 30m), ("Reversal of", -30m) }, Database(file).Table<CashReceipt>().Where(r => r.Lines.Any(l => l is VALNEVIK.Huxley.API.Entities.Lines.ICashReceiptEventBankDepositLine)).Select(r => (r.Memo.Length > 13 ? r.Memo.Substring(0, 11 + (r.ReceivedAmount > 0 ? 2 : 0)) : r.Memo, r.ReceivedAmount)));
                Assert.Equal(before, Database(file).Table<Account>().Select(a => a.CurrentBalance).ToList());
            }
        }

        /// <summary>Harbour Cafe's payment of the amount into Undeposited Funds, banked with all that waits there by a deposit of memo Banked; the file reopened.</summary>
        private static void PayAndBank(OpenCompanyFile file, string amount, string memo)
        {
            var payment = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceivePayment);
            FindAndAgedOpenTests.Pick(payment, "Account", "Undeposited Funds");
            FindAndAgedOpenTests.Pick(payment, "Card", "Harbour Cafe");
            ViewFieldsTests.Field(payment, null, "Amount Received").Text = amount;
            // A null memo leaves the payment's Memo field as it opened.
            if (memo != null)
            {
                ViewFieldsTests.Field(payment, null, "Memo").Text = memo;
            }
            Press(payment, "Record");
            var deposit = ScreenReachTests.FromScreensMenu(file, UIViewType.BankDeposit);
            // Ticks every waiting row, so everything in Undeposited Funds is banked together.
            foreach (DataGridViewRow row in deposit.Controls.OfType<DataGridView>().First().Rows)
            {
                row.Cells[nameof(UIPrepareBankDepositSummary.DepositCheckState)].Value = true;
            }
            ViewFieldsTests.Field(deposit, null, "Memo").Text = "Banked";
            Press(deposit, "Record");
            file.Reopen();
        }

        [Fact]
        public void A_receipt_and_a_customer_payment_in_a_recorded_bank_deposit_open_locked_unreversed_and_change_again_once_the_deposit_is_deleted()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                NewRecordKindsTests.Click(file, "SaleInvoice");
                // An invoice of 16 and a receipt of 27. The 16 is then paid and banked, together
                // with the 27, in the deposit with memo Banked.
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 16m, "Harbour Cafe");
                LedgerKindsTests.Record(ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney), "Undeposited Funds", "Takings", "Received Amount", "Interest Income", 27m);
                PayAndBank(file, "16", "Catering paid");

                // Answers Yes to the delete confirmation and OK to anything else. It also keeps
                // the messages for the count checked below.
                var alert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                foreach (var (memo, screen) in new[] { ("Takings", UIViewType.ReceiveMoney), ("Catering paid", UIViewType.ReceivePayment) })
                {
                    var locked = LedgerKindsTests.Found(file, memo, screen);
                    Assert.DoesNotContain(Buttons(locked), b => b.Text == "Record" || b.Text == "Delete");
                    Assert.False(ViewFieldsTests.Field(locked, null, "Memo").Enabled);
                    // Nor reversed, which would take out of Undeposited Funds what the deposit took from them.
                    Press(locked, "Reverse Transaction");
                    locked.Close();
                }
                // The message appears once for each of the two screens.
                Assert.Equal(2, alert.Messages.Count(m => m == "This transaction is in a recorded bank deposit: delete or reverse the deposit first."));
                // Undeposited Funds is at 0, since the deposit took both the 27 and the 16.
                Assert.Equal(0m, Database(file).Table<Account>().Single(a => a.Name == "Undeposited Funds").CurrentBalance);
                // Deleting the deposit frees both transactions for change.
                Press(LedgerKindsTests.Found(file, "Banked", UIViewType.BankDeposit), "Delete");
                file.Reopen();

                // Its deposit deleted, the receipt is deleted and the payment changed.
                Press(LedgerKindsTests.Found(file, "Takings", UIViewType.ReceiveMoney), "Delete");
                var changed = LedgerKindsTests.Found(file, "Catering paid", UIViewType.ReceivePayment);
                ViewFieldsTests.Field(changed, null, "Memo").Text = "Catering paid in full";
                Press(changed, "Record");
                file.Reopen();
                Assert.Empty(Database(file).Table<CashReceipt>());
                Assert.Equal("Catering paid in full", Database(file).Table<ReceivePaymentEvent>().Single().Memo);
                // Once the receipt of 27 is deleted, only the payment of 16 is left waiting in
                // Undeposited Funds.
                Assert.Equal(16m, Database(file).Table<Account>().Single(a => a.Name == "Undeposited Funds").CurrentBalance);
            }
        }

        [Fact]
        public void A_transfer_shows_before_record_and_on_its_reversal_the_number_then_stored()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                LedgerKindsTests.Changeable(file, false);
                var transfer = ScreenReachTests.FromScreensMenu(file, UIViewType.TransferMoney);
                // The reference TM000001 is shown before anything is recorded.
                Assert.Equal("TM000001", ViewFieldsTests.Field(transfer, null, "Reference").Text);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(transfer, null, "Account From"), "Cheque Account");
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(transfer, null, "Account To"), "Cash on Hand");
                ViewFieldsTests.Field(transfer, null, "Amount").Text = "40";
                ViewFieldsTests.Field(transfer, null, "Memo").Text = "Float";
                Press(transfer, "Record");
                file.Reopen();

                Press(LedgerKindsTests.Found(file, "Float", UIViewType.TransferMoney), "Reverse Transaction");
                var reversal = View(file, UIViewType.TransferMoney);
                // The reversal takes the next number, TM000002.
                Assert.Equal("TM000002", ViewFieldsTests.Field(reversal, null, "Reference").Text);
                Press(reversal, "Record");

                file.Reopen();
                var transfers = Database(file).Table<TransferMoney>().OrderBy(t => t.Id).ToList();
                Assert.Equal(new[] { "TM000001", "TM000002" }, transfers.Select(t => t.EventId));
                // The stored reversal's memo names the transfer it reverses.
                Assert.StartsWith("Reversal of TM000001", transfers[1].Memo);
            }
        }

        [Fact]
        public void Transfer_money_opens_anew_once_the_account_last_transferred_to_is_deleted()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // Changes are allowed, so the transfer can be deleted before its Account To is.
                LedgerKindsTests.Changeable(file, true);
                // With no answer given, the alert only records the messages it receives.
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                var transfer = ScreenReachTests.FromScreensMenu(file, UIViewType.TransferMoney);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(transfer, null, "Account From"), "Cheque Account");
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(transfer, null, "Account To"), "Cash on Hand");
                ViewFieldsTests.Field(transfer, null, "Amount").Text = "40";
                ViewFieldsTests.Field(transfer, null, "Memo").Text = "Float";
                Press(transfer, "Record");
                Press(LedgerKindsTests.Found(file, "Float", UIViewType.TransferMoney), "Delete");
                var accounts = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountList);
                WaitFor(() => Rows(accounts).Count > 0);
                Choose(accounts, Rows(accounts).Cast<UIAccountSummary>().ToList().FindIndex(a => a.AccountName == "Cash on Hand"));
                Press(accounts, "Open");
                // Deletes Cash on Hand, the account last transferred to. The transfer made to it
                // was deleted first.
                Press(View(file, UIViewType.Account), "Delete");

                var again = ScreenReachTests.FromScreensMenu(file, UIViewType.TransferMoney);
                // Transfer money opens again with Cheque Account still as Account From.
                Assert.EndsWith("Cheque Account", ViewFieldsTests.Field(again, null, "Account From").Text);
                // The only messages are the two delete confirmations, one for the transfer and one
                // for the account.
                Assert.Equal(new[] { "Delete this record?", "Delete this record?" }, alert.Messages);
            }
        }
    }
}
