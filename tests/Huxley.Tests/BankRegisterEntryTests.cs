/*
 * Drives the bank register screen the way a user would, in a new company file. Fields are found by
 * group caption and label, combo values are picked, amounts are typed and buttons pressed through
 * helpers of other test classes. Each test owns one file for its whole run, and an answering alert
 * collects every message the presenter would show, so refusals can be asserted by their text.
 * After a reopen the register is fetched again from the screens menu, and the stored tables, not
 * the on-screen fields, are checked.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The bank register's own entry, typed and recorded in the register by clicks on a new file, read back after reopening.</summary>
    [Collection("Company file")]
    public class BankRegisterEntryTests
    {
        /// <summary>
        /// Looks up a field by group caption and label and casts it to a combo box, so a label that
        /// names another kind of control throws an invalid cast here. A null group is how the tests
        /// reach the Register Type choice, which sits outside the per-type groups.
        /// </summary>
        private static ComboBox Choice(GenericView view, string group, string label) => (ComboBox)ViewFieldsTests.Field(view, group, label);

        /// <summary>
        /// Four entries are typed into one register; only the receive entry is refused once, for
        /// having no line account, and is accepted after the account is picked.
        /// </summary>
        [Fact]
        public void A_purchase_a_sale_dated_a_week_back_a_spend_money_and_a_receive_money_typed_in_the_register_are_recorded_into_its_account_each_on_its_own_number_and_a_line_without_an_account_refused()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Set up before any entry, so the out-of-balance message lands in Messages and can
                // be counted below.
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                // The purchase and the sale go through the same steps, and each type's fields sit
                // in a group captioned with that type's own name.
                foreach (var (type, card, account) in new[] { ("Purchase", "Dockside Supplies", "Telephone and Internet"), ("Sale", "Harbour Cafe", "Interest Income") })
                {
                    LedgerKindsTests.Pick(Choice(register, null, "Register Type"), type);
                    LedgerKindsTests.Pick(Choice(register, type, "Card"), card);
                    LedgerKindsTests.Pick(Choice(register, type, "Line Account"), account);
                    ViewFieldsTests.Field(register, type, "Event Amount").Text = "66";
                    var date = (DateTimePicker)ViewFieldsTests.Field(register, type, "Date Occurred");
                    // Moves the picker back from its default; the reopened rows expect today minus
                    // seven days for these two entries and today for the others.
                    date.Value = date.Value.AddDays(-7);
                    Press(register, "Record");
                }
                // The type choice takes the value name SpendMoney, while that type's fields sit in
                // the group captioned Spend Money.
                LedgerKindsTests.Pick(Choice(register, null, "Register Type"), "SpendMoney");
                LedgerKindsTests.Pick(Choice(register, "Spend Money", "Card"), "Dockside Supplies");
                ViewFieldsTests.Field(register, "Spend Money", "Event Amount").Text = "44";
                LedgerKindsTests.Pick(Choice(register, "Spend Money", "Line Account"), "Telephone and Internet");
                Press(register, "Record");

                // No line account is picked for this entry, so the first Record is refused, and
                // Single fails the test unless exactly one message was raised.
                LedgerKindsTests.Pick(Choice(register, null, "Register Type"), "ReceiveMoney");
                ViewFieldsTests.Field(register, "Receive Money", "Event Amount").Text = "30";
                Press(register, "Record");
                Assert.StartsWith("The transaction is out of balance", alert.Messages.Single());
                LedgerKindsTests.Pick(Choice(register, "Receive Money", "Line Account"), "Interest Income");
                // Recap opens a journal preview; each row holds its amount in only one of Debit
                // and Credit, so their sum is 30 for both the bank line and the income line.
                Press(register, "Recap");
                var recap = View(file, UIViewType.ReceiveMoneyHelperRecap);
                Assert.Equal(new[] { 30m, 30m }, Rows(recap).Cast<UIJournalTransactionFlat>().Select(r => r.Debit + r.Credit).ToArray());
                recap.Close();
                Press(register, "Record");
                // Purchase, sale, spend and the receive accepted on its second try; the refused
                // attempt added no row.
                Assert.Equal(4, Rows(register).Count);

                file.Reopen();
                register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                // Sorted by number so the assertion below does not depend on the order in which
                // the register lists its rows.
                var rows = Rows(register).Cast<UIBankRegisterSummary>().Select(r => r.BusinessObject).OrderBy(r => r.IdNumber).ToArray();
                var (today, weekBack) = (System.DateTime.Today, System.DateTime.Today.AddDays(-7));
                // Purchases and spend money share the CP sequence and sales and receive money
                // share CR, which is why the spend is CP000002 and the receive CR000002. The memo
                // joins type and card for purchases and sales, is the card alone for the spend,
                // and is null for the receive, which had no card.
                Assert.Equal(new[] { ("CP000001", weekBack, "Purchase; Dockside Supplies", 66m, 0m), ("CP000002", today, "Dockside Supplies", 44m, 0m), ("CR000001", weekBack, "Sale; Harbour Cafe", 0m, 66m), ("CR000002", today, null, 0m, 30m) },
                    rows.Select(r => (r.IdNumber, r.Date, r.Memo, r.Withdrawal, r.Deposit)).ToArray());
                // Worked balance: -66 for the purchase, +66 for the sale, -44 for the spend and
                // +30 for the receive give -14.
                Assert.Equal(-14m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Name == "Cheque Account").CurrentBalance);
            }
        }

        /// <summary>
        /// A typed 2001 followed by a blank number shows that the register continues a hand-typed
        /// cheque sequence in that account, while an account with no spends starts at the first CP
        /// number.
        /// </summary>
        [Fact]
        public void Spend_money_on_an_account_of_cheques_numbered_by_hand_shows_and_stores_its_next_cheque_number_and_on_an_account_without_any_the_next_CP_number()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                LedgerKindsTests.Pick(Choice(register, null, "Register Type"), "SpendMoney");
                // The blank second entry leaves the number to the register, which carries on from
                // 2001 and stores 2002.
                foreach (var number in new[] { "2001", "" })
                {
                    ViewFieldsTests.Field(register, "Spend Money", "Event Id").Text = number;
                    ViewFieldsTests.Field(register, "Spend Money", "Event Amount").Text = "10";
                    LedgerKindsTests.Pick(Choice(register, "Spend Money", "Line Account"), "Rent");
                    Press(register, "Record");
                }
                foreach (var account in new[] { "Cheque Account", "Electronic Clearing Account" })
                {
                    var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                    // Picking the other account first means the second pick always changes the
                    // selection, whatever account the screen opened on.
                    LedgerKindsTests.Pick(Choice(spend, null, "Account"), account == "Cheque Account" ? "Electronic Clearing Account" : "Cheque Account");
                    LedgerKindsTests.Pick(Choice(spend, null, "Account"), account);
                    // The account that already holds 2001 and 2002 offers 2003; the account with
                    // no spends falls back to CP000001.
                    Assert.Equal(account == "Cheque Account" ? "2003" : "CP000001", ViewFieldsTests.Field(spend, null, "Event Id").Text);
                    LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 20m);
                    spend.Close();
                }

                file.Reopen();
                // Ordering the strings puts the digit-led numbers before CP000001.
                Assert.Equal(new[] { "2001", "2002", "2003", "CP000001" }, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CashPayment>().Select(p => p.EventId).OrderBy(n => n).ToArray());
            }
        }

        /// <summary>
        /// Numbers are unique per account across spend money and supplier payments, and a purchase
        /// or sale whose payment number is taken stores nothing at all.
        /// </summary>
        [Fact]
        public void A_spend_money_number_is_checked_in_its_own_account_one_another_account_holds_stored_and_one_a_spend_money_or_a_supplier_payment_of_the_account_holds_refused_and_a_purchase_or_sale_refused_for_its_number_stores_no_bill_or_invoice()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var alert = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = alert;
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                LedgerKindsTests.Pick(Choice(register, null, "Register Type"), "Purchase");
                LedgerKindsTests.Pick(Choice(register, "Purchase", "Card"), "Dockside Supplies");
                LedgerKindsTests.Pick(Choice(register, "Purchase", "Line Account"), "Telephone and Internet");
                ViewFieldsTests.Field(register, "Purchase", "Event Amount").Text = "66";
                // The supplier payment of this purchase takes CP000001, the number the second
                // spend below collides with.
                Press(register, "Record");
                LedgerKindsTests.Pick(Choice(register, null, "Register Type"), "SpendMoney");
                // 3050 is stored; CP000001 is refused because this account's supplier payment
                // holds it; the repeated 3050 is refused because the first spend holds it.
                foreach (var number in new[] { "3050", "CP000001", "3050" })
                {
                    ViewFieldsTests.Field(register, "Spend Money", "Event Id").Text = number;
                    ViewFieldsTests.Field(register, "Spend Money", "Event Amount").Text = "10";
                    LedgerKindsTests.Pick(Choice(register, "Spend Money", "Line Account"), "Rent");
                    Press(register, "Record");
                }
                // A purchase or sale whose payment's number is used is refused whole: its bill or invoice is not stored either.
                foreach (var (type, card, account, number) in new[] { ("Purchase", "Dockside Supplies", "Rent", "3050"), ("Purchase", "Dockside Supplies", "Rent", "3051"), ("Sale", "Harbour Cafe", "Interest Income", "77"), ("Sale", "Harbour Cafe", "Interest Income", "77"), ("Sale", "Harbour Cafe", "Interest Income", "78") })
                {
                    // Of these five entries, the purchase numbered 3050 and the second sale
                    // numbered 77 are refused, while 3051, the first 77 and 78 are stored.
                    LedgerKindsTests.Pick(Choice(register, null, "Register Type"), type);
                    LedgerKindsTests.Pick(Choice(register, type, "Card"), card);
                    LedgerKindsTests.Pick(Choice(register, type, "Line Account"), account);
                    ViewFieldsTests.Field(register, type, "Event Id").Text = number;
                    ViewFieldsTests.Field(register, type, "Event Amount").Text = "12";
                    Press(register, "Record");
                }
                // Exactly four refusals, all with this text: CP000001 and 3050 for spends, 3050
                // for the purchase and 77 for the second sale.
                Assert.Equal(Enumerable.Repeat("This number is already used.", 4), alert.Messages);
                // First a typed number, then none, on an account whose numbers are counted apart
                // from the register's account.
                foreach (var typed in new[] { "3049", null })
                {
                    var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                    LedgerKindsTests.Pick(Choice(spend, null, "Account"), "Cash on Hand");
                    if (typed != null) ViewFieldsTests.Field(spend, null, "Event Id").Text = typed;
                    // With nothing typed the screen offers 3050, the next number after the 3049
                    // just stored in this account, even though the register's account already used
                    // 3050.
                    Assert.Equal(typed ?? "3050", ViewFieldsTests.Field(spend, null, "Event Id").Text);
                    LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 20m);
                    spend.Close();
                }

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // 3050 appears once per account, which shows the uniqueness check stays within one
                // account.
                Assert.Equal(new[] { "Cash on Hand 3049", "Cash on Hand 3050", "Cheque Account 3050" }, database.Table<CashPayment>().Select(p => database.Table<Account>().Single(a => a.Id == p.AccountId).Name + " " + p.EventId).OrderBy(p => p).ToArray());
                // Only the accepted purchases have supplier payments: CP000001 for the first and
                // 3051.
                Assert.Equal(new[] { "3051", "CP000001" }, database.Table<PayBillEvent>().Select(p => p.EventId).OrderBy(n => n).ToArray());
                Assert.Equal(new[] { "77", "78" }, database.Table<ReceivePaymentEvent>().Select(p => p.EventId).OrderBy(n => n).ToArray());
                // Two bills, not three, because the purchase refused for its number left no bill
                // behind, and both stored bills are fully paid.
                Assert.Equal(new[] { (12m, 0m), (66m, 0m) }, database.Table<PurchaseEvent>().Select(b => (b.TotalAmount, b.BalanceDue)).OrderBy(b => b).ToArray());
                Assert.Equal(new[] { (12m, 0m), (12m, 0m) }, database.Table<SaleEvent>().Select(b => (b.TotalAmount, b.BalanceDue)).ToArray());
                // Each bill and invoice is paid in full in the same entry, so both the payables
                // and the receivables accounts end at zero.
                Assert.Equal(new[] { 0m, 0m }, database.Table<Account>().Where(a => a.Name == "Trade Creditors" || a.Name == "Trade Debtors").Select(a => a.CurrentBalance).ToArray());
            }
        }
    }
}
