/*
 * Drives sales and purchases work through the real screens of a freshly made company file, then
 * reopens the file and checks what was stored: balances, document numbers, deletions, conversions
 * and ledger totals. Each test builds its file with NewFile, which adds one customer and one
 * supplier. Some tests add transactions straight through the entity services (Sale, Bill) or the
 * database tables. Others enter them by clicking, through helpers that open a screen from the
 * Command Centre or the Screens menu, make a register row current, or type into grid cells.
 * Reopening between steps makes the assertions read what was saved, not what a screen still holds.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Sales and purchases jobs done by clicks from the Command Centre or the Screens menu on a file made by the new company file assistant, read back after reopening.</summary>
    [Collection("Company file")]
    public class SalesPurchasesReachTests
    {
        /// <summary>
        /// Card Ids given to the two cards NewFile adds. Sale, Bill and the orders and slips below
        /// point at them by these Ids.
        /// </summary>
        private const int Customer = 1, Supplier = 2;

        /// <summary>
        /// Gives direct table access beside the screens. Rows added to a table persist only once
        /// Save is called, as NewFile and several tests do before a screen reads them.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>A new file with a customer and a supplier.</summary>
        private static OpenCompanyFile NewFile()
        {
            var file = LedgerBankingJobsTests.NewFile();
            Database(file).Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            Database(file).Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            // Saved before any screen opens, so lists and card pickers find both cards.
            Database(file).Save();
            return file;
        }

        /// <summary>
        /// Takes the first account of that type that is not a header, so a line is never put on a
        /// header. First throws if the file has no such account.
        /// </summary>
        private static int Account(OpenCompanyFile file, AccountType type) => Database(file).Table<Account>().First(a => a.AccountType == type && !a.IsHeader).Id;

        /// <summary>
        /// Records a sale for the customer without any screen, through ISaleEventService, with one
        /// line of the amount on a revenue account. A negative amount makes a customer credit, as
        /// the credit tests use it. Answers the new sale's Id.
        /// </summary>
        private static int Sale(OpenCompanyFile file, decimal amount)
        {
            var sales = file.Context().CreateService<ISaleEventService>();
            var sale = (SaleEvent)sales.GetNewItem();
            sale.CardId = Customer;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Account(file, AccountType.Revenue) });
            return sales.InsertItem(sale).Id;
        }

        /// <summary>
        /// The purchase counterpart of Sale: one line of the amount on an expense account, for the
        /// supplier, recorded through the purchase service. Answers the bill's Id.
        /// </summary>
        private static int Bill(OpenCompanyFile file, decimal amount)
        {
            var bills = file.Context().CreateService<IIntPurchaseEventService>();
            var bill = (PurchaseEvent)bills.GetNewItem();
            bill.CardId = Supplier;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Account(file, AccountType.Expense) });
            return bills.InsertItem(bill).Id;
        }

        /// <summary>Opens the screen from its button on that tab of the Command Centre.</summary>
        private static GenericView FromCommandCentre(OpenCompanyFile file, CommandCentreTabType tab, UIViewType viewType)
        {
            // The tab travels as the last value of EntityInfo, so the Command Centre opens with it
            // selected.
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, tab));
            // The button is found by the enum name of the view type, on the selected tab only.
            // Single throws if that tab holds no such button or more than one.
            Buttons(ViewFieldsTests.All(View(file, UIViewType.CommandCentre)).OfType<TabControl>().Single().SelectedTab).Single(b => b.Name == viewType.ToString()).PerformClick();
            // Answers the screen the click opened, found by its view type.
            return View(file, viewType);
        }

        /// <summary>The list's row that answers the condition is made the current one, as a click on it does.</summary>
        internal static void Choose<T>(GenericView list, Func<T, bool> row)
        {
            // The list must hold exactly one grid, or Single throws.
            var grid = list.Controls.OfType<DataGridView>().Single();
            // Rows may not be bound yet when the list opens, so it waits until a row of type T
            // that answers the condition appears.
            WaitFor(() => grid.Rows.Cast<DataGridViewRow>().Any(r => r.DataBoundItem is T item && row(item)));
            // Making the row current means giving it a current cell. The first visible cell is
            // used because a DataGridView refuses a hidden cell as the current one. Only the first
            // matching row is chosen.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.DataBoundItem is T item && row(item)).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        /// <summary>The text typed into the cell of the grid's row and column.</summary>
        private static void Type(DataGridView grid, int row, string column, string text)
        {
            // The cell is made current first because BeginEdit acts on the current cell.
            grid.CurrentCell = grid.Rows[row].Cells[column];
            // BeginEdit(true) selects the cell's text, so the typed value replaces it. It answers
            // false on a read-only cell, which fails the test here.
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = text;
            // EndEdit commits the text to the row's bound item, as leaving the cell would.
            grid.EndEdit();
        }

        [Fact]
        public void A_customer_credit_is_applied_to_an_invoice_and_another_refunded_from_the_sales_register()
        {
            using (var file = NewFile())
            {
                // One invoice of 50 and two credits of 30 and 20, all entered without screens.
                var invoice = Sale(file, 50m);
                var applied = Sale(file, -30m);
                var refunded = Sale(file, -20m);

                var register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                Choose<IUISalesRegister>(register, r => r.Id == applied && r.SaleType == "Invoice");
                Press(register, "Apply to Sale");
                // Recorded as the screen opens, with nothing typed. The balances asserted below
                // show that it applies the whole credit of 30: the invoice falls from 50 to 20.
                Press(View(file, UIViewType.ApplySaleReturn), "Record");
                Choose<IUISalesRegister>(register, r => r.Id == refunded && r.SaleType == "Invoice");
                Press(register, "Pay Refund");
                // The refund screen is also recorded as it opens, paying out the whole remaining
                // credit of 20.
                Press(View(file, UIViewType.RefundToCustomer), "Record");
                file.Reopen();

                var sales = Database(file).Table<SaleEvent>();
                // Read back per Id in the order invoice, applied credit, refunded credit. The
                // invoice keeps 20 and both credits are used up.
                Assert.Equal(new[] { 20m, 0m, 0m }, new[] { invoice, applied, refunded }.Select(id => sales.Single(s => s.Id == id).BalanceDue));
                // The asset account numbered 1110 stands at -20, the one refund paid out, and no
                // other payment touches it in this test.
                Assert.Equal(-20m, Database(file).Table<Account>().Single(a => a.AccountNumber == "1110" && a.AccountType == AccountType.Asset).CurrentBalance);
            }
        }

        /// <summary>The customer's credit chosen in the sales register and that button pressed; the screen it opens given that amount (in the field, or the invoice's line), that account and number where given, and recorded; answers the Event Id it showed.</summary>
        private static string FromCredit(OpenCompanyFile file, string button, UIViewType viewType, string amount, string account = null, string number = null)
        {
            // A fresh register is opened on each call, so repeated calls in one test each start
            // from the Command Centre.
            var register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
            // The condition looks for the one sale with a negative total. Single throws if the
            // file holds no credit or more than one, so each test using this helper has exactly
            // one.
            Choose<IUISalesRegister>(register, r => r.Id == Database(file).Table<SaleEvent>().Single(s => s.TotalAmount < 0).Id && r.SaleType == "Invoice");
            Press(register, button);
            // Loaded is used because the screen's fields must be filled before values are typed
            // into them.
            var screen = NewRecordKindsTests.Loaded(file, viewType);
            if (viewType == UIViewType.ApplySaleReturn)
            {
                // On the apply screen the amount goes into the first line of its grid, the one
                // sale the credit is applied to in these tests.
                Type(screen.Controls.OfType<DataGridView>().Single(), 0, "AppliedAmount", amount);
            }
            else
            {
                ViewFieldsTests.Field(screen, null, "Refund Amount").Text = amount;
            }
            // An account is picked before a number is typed because picking an account can
            // renumber the screen, as the refund-number tests rely on.
            if (account != null)
            {
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(screen, null, "Account"), account);
            }
            if (number != null)
            {
                ViewFieldsTests.Field(screen, null, "Event Id").Text = number;
            }
            // Read after the account and number are set and before Record, so the answer is the
            // number the screen showed when it was recorded.
            var shown = ViewFieldsTests.Field(screen, null, "Event Id").Text;
            Press(screen, "Record");
            return shown;
        }

        [Fact]
        public void A_customer_credit_applied_to_a_sale_twice_is_stored_with_the_receipt_numbers_shown()
        {
            using (var file = NewFile())
            {
                // The credit is entered before the sale, so it is the only sale with a negative
                // total that FromCredit looks for.
                Sell(file, null, -40m, "");
                Sell(file, null, 100m, "");
                // Two applications of 20 and 10 from the same credit, each through a fresh screen.
                var shown = new[] { FromCredit(file, "Apply to Sale", UIViewType.ApplySaleReturn, "20"), FromCredit(file, "Apply to Sale", UIViewType.ApplySaleReturn, "10") };
                file.Reopen();
                // Receipt numbers run on from one to the next, CR000001 then CR000002.
                Assert.Equal(new[] { "CR000001", "CR000002" }, shown);
                // The numbers stored in order match those the screens showed.
                Assert.Equal(shown, Database(file).Table<SettleSaleReturn>().Select(s => s.EventId));
            }
        }

        [Fact]
        public void A_customer_credit_refunded_three_times_the_last_from_another_account_is_stored_with_the_cheque_numbers_shown()
        {
            using (var file = NewFile())
            {
                Sell(file, null, -50m, "");
                // The third slot is filled only after the spend money below, so the first two
                // refunds come before cheque 4410 exists.
                var shown = new[] { FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "24"), FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "20"), null };
                // A cheque 4410 on the Cheque Account, where the refund opens showing 4411, numbers it no more once the Electronic Clearing Account is chosen.
                var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                // Cheque 4410 is recorded from the Spend Money screen on the Cheque Account.
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(spend, null, "Account"), "Cheque Account");
                ViewFieldsTests.Field(spend, null, "Event Id").Text = "4410";
                LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 20m);
                // The last refund of 11, moved to the Electronic Clearing Account. The three
                // refunds of 24, 20 and 11 together use 55 of the credit.
                shown[2] = FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "11", "Electronic Clearing Account");
                file.Reopen();
                // All three carry CP numbers in sequence. The 4411 the Cheque Account proposes is
                // never kept, since the third refund leaves that account.
                Assert.Equal(new[] { "CP000001", "CP000002", "CP000003" }, shown);
                Assert.Equal(shown, Database(file).Table<PayRefund>().Select(r => r.EventId));
            }
        }

        [Fact]
        public void A_customer_refund_takes_a_number_that_another_accounts_refund_holds_and_is_refused_one_that_its_own_account_holds()
        {
            using (var file = NewFile())
            {
                Sell(file, null, -50m, "");
                // First refund: the number 880 is typed on the account the screen opens with.
                FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "10", null, "880");
                // Second refund: 881 on the Electronic Clearing Account.
                FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "10", "Electronic Clearing Account", "881");
                // Third refund: nothing typed, so it keeps the number the Cheque Account proposes,
                // which is checked below.
                var proposed = FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "10", "Cheque Account");
                // 880 is accepted on the Electronic Clearing Account, which holds only 881 so far,
                // though the first refund's account holds 880.
                FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "10", "Electronic Clearing Account", "880");
                // 881 is already held by a refund on the Electronic Clearing Account, so Record
                // throws. The message is checked, and the refund is not stored, as the list below
                // shows.
                Assert.Equal("This number is already used.", Assert.Throws<InvalidOperationException>(() => FromCredit(file, "Pay Refund", UIViewType.RefundToCustomer, "10", "Electronic Clearing Account", "881")).Message);
                file.Reopen();
                // After the first refund took 880, the Cheque Account proposes 881, though 881 is
                // held on the other account.
                Assert.Equal("881", proposed);
                // Four refunds stored in order, with two numbers each used twice, once per
                // account. The refused fifth refund is absent.
                Assert.Equal(new[] { "880", "881", "881", "880" }, Database(file).Table<PayRefund>().Select(r => r.EventId));
            }
        }

        /// <summary>A new sale (or of that kind) for the customer, of a line of that amount on Service Income taxed GST, with that much paid today; recorded.</summary>
        private static void Sell(OpenCompanyFile file, string kind, decimal amount, string paidToday)
        {
            // The SaleInvoice button opens the sale screen as SaleInvoiceView. Choosing another
            // kind on it switches it to SaleOrderView, which the next lines wait for.
            FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SaleInvoice);
            if (kind != null)
            {
                NewRecordKindsTests.Choose(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), "Kind", kind);
            }
            // Without a kind the invoice view is used. With a kind the order view is assumed,
            // since the only kind passed in this file is "Order".
            var sale = NewRecordKindsTests.Loaded(file, kind == null ? UIViewType.SaleInvoiceView : UIViewType.SaleOrderView);
            // The card is chosen by the text the picker shows, card ID and name separated by two
            // spaces.
            NewRecordKindsTests.Choose(sale, "Card", "C1  Harbour Cafe");
            SaleFreightAndExportTests.AddLine(sale, amount);
            // An empty string leaves nothing paid today.
            ViewFieldsTests.Field(sale, null, "Paid Today").Text = paidToday;
            Press(sale, "Record");
        }

        /// <summary>The open order made an invoice from the sales register and recorded; the file reopened.</summary>
        private static void ConvertOrder(OpenCompanyFile file)
        {
            var register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
            // The register lists orders only after List Type is switched. The first order row is
            // then chosen, so this expects the file to hold one open order.
            NewRecordKindsTests.Choose(register, "List Type", "Orders");
            Choose<IUISalesRegister>(register, r => r.SaleType == "Order");
            Press(register, "Convert to Invoice");
            // The invoice the order becomes is recorded, then the file is reopened so callers read
            // stored values.
            Press(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), "Record");
            file.Reopen();
        }

        /// <summary>Customer Deposits', Trade Debtors' and the Electronic Clearing Account's balances, once the debit balances are seen to total the credit balances.</summary>
        private static (decimal, decimal, decimal) Balances(OpenCompanyFile file)
        {
            var accounts = Database(file).Table<Account>();
            // Splits accounts into debit-natured types (assets, cost of sales, expenses, other
            // expenses) and all the rest.
            var debit = accounts.ToLookup(a => new[] { AccountType.Asset, AccountType.CostOfSales, AccountType.Expense, AccountType.OtherExpense }.Contains(a.AccountType));
            // Fails the test unless the ledger balances: both sides must total the same.
            Assert.Equal(debit[true].Sum(a => a.CurrentBalance), debit[false].Sum(a => a.CurrentBalance));
            // Single throws if an account number is missing or repeated within its type.
            Func<AccountType, string, decimal> balance = (type, number) => accounts.Single(a => a.AccountType == type && a.AccountNumber == number).CurrentBalance;
            // Order of the tuple: Customer Deposits (1600), Trade Debtors (1200), Electronic
            // Clearing Account (1180).
            return (balance(AccountType.Liability, "1600"), balance(AccountType.Asset, "1200"), balance(AccountType.Asset, "1180"));
        }

        [Fact]
        public void A_sale_orders_deposit_is_held_on_customer_deposits_and_moved_onto_the_invoice_the_order_becomes()
        {
            using (var file = NewFile())
            {
                // An order of 704 with 250 paid today.
                Sell(file, "Order", 704m, "250");
                file.Reopen();
                // The 250 is held on Customer Deposits and received into the Electronic Clearing
                // Account. Trade Debtors has nothing, since an order posts no sale.
                Assert.Equal((250m, 0m, 250m), Balances(file));

                ConvertOrder(file);
                // The asserted figures fit a tenth added as tax: 704 becomes 774.40, less the 250
                // deposit gives 524.40 due.
                Assert.Equal(524.40m, Database(file).Table<SaleEvent>().Single().BalanceDue);
                // The deposit leaves Customer Deposits and the invoice's balance goes onto Trade
                // Debtors. The cash already received stays at 250.
                Assert.Equal((0m, 524.40m, 250m), Balances(file));
            }
        }

        [Fact]
        public void A_customer_credit_applied_to_a_sale_order_is_held_on_customer_deposits_and_not_paid_again_on_its_invoice()
        {
            using (var file = NewFile())
            {
                // A credit of 55 that, with the tenth of tax, stands at 60.50, as the refusal
                // message below shows.
                Sell(file, null, -55m, "");
                Sell(file, "Order", 100m, "");
                var register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                Choose<IUISalesRegister>(register, r => r.SaleType == "Invoice");
                Press(register, "Apply to Sale");
                var apply = View(file, UIViewType.ApplySaleReturn);
                // The grid's order line is found by its line type, so its row index does not
                // depend on how lines are sorted.
                var order = Rows(apply).Cast<IUISettleSaleReturnEventLine>().ToList().FindIndex(l => l.LineType == SaleRegisterType.Order);
                // More than the credit of 60.50 is refused, and nothing is kept.
                Type(apply.Controls.OfType<DataGridView>().Single(), order, "AppliedAmount", "70");
                Assert.Equal("More is applied than the credit of 60.50.", Assert.Throws<InvalidOperationException>(() => Press(apply, "Record")).Message);
                // The refused record leaves no settlement stored.
                Assert.Empty(Database(file).Table<SettleSaleReturn>());
                Type(apply.Controls.OfType<DataGridView>().Single(), order, "AppliedAmount", "55");
                Press(apply, "Record");
                file.Reopen();
                // The 55 applied shows as paid on the order.
                Assert.Equal(55m, Database(file).Table<SaleOrder>().Single().AmountPaid);
                // Customer Deposits holds the 55. Trade Debtors goes to -5.50, the credit's 60.50
                // less the 55 taken from it. No cash moved.
                Assert.Equal((55m, -5.50m, 0m), Balances(file));

                ConvertOrder(file);
                // The order's 100 with tax is 110. Less the 55 already applied, 55 stays due and
                // is not asked for again.
                Assert.Equal(55m, Database(file).Table<SaleEvent>().Single(s => s.TotalAmount > 0).BalanceDue);
                // Trade Debtors ends at 49.50: the 55 due less the 5.50 credit left over.
                Assert.Equal((0m, 49.50m, 0m), Balances(file));
            }
        }

        [Fact]
        public void Delete_item_on_the_sales_and_purchases_registers_refuses_a_transaction_with_a_payment_applied_and_deletes_an_unpaid_one_but_none_while_transactions_cant_be_changed()
        {
            using (var file = NewFile())
            {
                // Only this invoice has a payment, 50 paid today, which finds it again below.
                Sell(file, null, 150m, "50");
                Sell(file, null, 60m, "");
                // Balances after the two invoices that must survive. The 80 invoice and the order
                // added next are deleted later, so the ledger must come back to this.
                var before = Balances(file);
                Sell(file, null, 80m, "");
                Sell(file, "Order", 30m, "");
                var register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                var paid = Database(file).Table<SaleEvent>().Single(s => s.AmountPaid == 50m).Id;
                Choose<IUISalesRegister>(register, r => r.SaleType == "Invoice" && r.Id == paid);
                // Deleting the paid invoice throws with this message from the click.
                Assert.Equal("A sale with payments applied cannot be deleted.", Assert.Throws<InvalidOperationException>(() => Press(register, "Delete Item")).Message);
                // The highest Id is the newest invoice, the 80, which has no payment.
                Choose<IUISalesRegister>(register, r => r.SaleType == "Invoice" && r.Id == Database(file).Table<SaleEvent>().Max(s => s.Id));
                Press(register, "Delete Item");
                register.Close();
                var bills = new[] { Bill(file, 40m), Bill(file, 25m), Bill(file, 15m) };
                // The first bill is marked as partly paid by changing its row in memory, without a
                // screen.
                Database(file).Table<PurchaseEvent>().Single(b => b.Id == bills[0]).AmountPaid = 10m;
                var purchases = ScreenReachTests.FromScreensMenu(file, UIViewType.PurchaseRegister);
                Choose<IUIPurchaseRegister>(purchases, r => r.Id == bills[0]);
                // The bill with a payment is kept; no error is checked here, and the assertion
                // below shows it still listed.
                Press(purchases, "Delete Item");
                Choose<IUIPurchaseRegister>(purchases, r => r.Id == bills[1]);
                Press(purchases, "Delete Item");
                // Deletion leaves the list asynchronously, so the check waits until the deleted
                // bill's row is gone.
                WaitFor(() => Rows(purchases).Cast<IUIPurchaseRegister>().All(r => r.Id != bills[1]));
                Assert.Equal(new[] { bills[0], bills[2] }, Rows(purchases).Cast<IUIPurchaseRegister>().Select(r => r.Id).OrderBy(i => i));
                purchases.Close();
                // Unticked, an invoice offers no Delete Item, as its own screen offers no Delete; an order is no transaction and is deleted.
                LedgerKindsTests.Changeable(file, false);
                register = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                Choose<IUISalesRegister>(register, r => r.SaleType == "Invoice" && r.Id != paid);
                // With transactions unchangeable, this press leaves the 60 invoice stored, as the
                // count below shows.
                Press(register, "Delete Item");
                NewRecordKindsTests.Choose(register, "List Type", "Orders");
                Choose<IUISalesRegister>(register, r => r.SaleType == "Order");
                // The order is deleted even so, since an order is not a transaction.
                Press(register, "Delete Item");
                purchases = ScreenReachTests.FromScreensMenu(file, UIViewType.PurchaseRegister);
                Choose<IUIPurchaseRegister>(purchases, r => r.Id == bills[2]);
                // The bill is kept too, under the same setting.
                Press(purchases, "Delete Item");
                file.Reopen();
                Assert.Equal(new[] { bills[0], bills[2] }, Database(file).Table<PurchaseEvent>().Select(b => b.Id));
                Assert.Equal(2, Database(file).Table<SaleEvent>().Count());
                Assert.Empty(Database(file).Table<SaleOrder>());
                // The ledger is back to its state after the first two invoices: the deleted
                // invoice's postings are undone, and neither the order nor the bills changed it.
                Assert.Equal(before, Balances(file));
            }
        }

        [Fact]
        public void Delete_on_the_sale_invoice_list_is_not_offered_on_an_invoice_while_transactions_cant_be_changed_and_deletes_it_once_they_can()
        {
            using (var file = NewFile())
            {
                // Every account's balance in table order, to compare whole ledgers.
                decimal[] Ledger() => Database(file).Table<Account>().Select(a => a.CurrentBalance).ToArray();
                var empty = Ledger();
                Sell(file, null, 150m, "");
                file.Reopen();
                var sold = Ledger();
                Assert.NotEqual(empty, sold);
                // Confirms the delete question with Yes and answers any other message with OK.
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.OK);
                // Unchangeable first, so the invoice is still there for the second pass to delete.
                foreach (var changeable in new[] { false, true })
                {
                    LedgerKindsTests.Changeable(file, changeable);
                    var list = ScreenReachTests.FromScreensMenu(file, UIViewType.SaleInvoiceList);
                    Choose<IUIObject>(list, r => r.BusinessObject is ISaleEvent);
                    Press(list, "Delete");
                    file.Reopen();
                    // Unchangeable: the invoice stays and the ledger keeps the sale. Changeable:
                    // it is deleted and the ledger returns to its state before the sale.
                    Assert.Equal(changeable ? 0 : 1, Database(file).Table<SaleEvent>().Count());
                    Assert.Equal(changeable ? empty : sold, Ledger());
                }
            }
        }

        [Fact]
        public void Delete_item_on_an_empty_sales_or_purchases_register_does_nothing_and_leaves_it_open()
        {
            using (var file = NewFile())
            {
                // The same press on both registers while neither lists anything.
                foreach (var register in new[] { FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister), ScreenReachTests.FromScreensMenu(file, UIViewType.PurchaseRegister) })
                {
                    Press(register, "Delete Item");
                    // The register must not close on an empty delete.
                    Assert.True(register.Visible);
                    Assert.Empty(Rows(register));
                }
            }
        }

        [Fact]
        public void Two_bills_are_paid_on_pay_bill_by_the_amounts_typed_in_its_lines()
        {
            using (var file = NewFile())
            {
                // Bills of 173 and 255, paid together as 428.
                var bills = new[] { Bill(file, 173m), Bill(file, 255m) };
                var payment = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PayBill);
                // The fields exist only once the screen's record is bound, so this waits for it.
                WaitFor(() => payment.DataRecord != null);
                ((ComboBox)ViewFieldsTests.Field(payment, null, "Card")).SelectedIndex = 0;
                ViewFieldsTests.Field(payment, null, "Amount Paid").Text = "428";
                var grid = payment.Controls.OfType<DataGridView>().Single();
                // Grid rows are found by the amount owed, not by position. IndexOf answers -1 for
                // a missing amount, and indexing with -1 then throws.
                var owed = Rows(payment).Cast<IUIPayBillEventLine>().Select(l => l.TotalOwed).ToList();
                Type(grid, owed.IndexOf(173m), "AppliedAmount", "173");
                Type(grid, owed.IndexOf(255m), "AppliedAmount", "255");
                Press(payment, "Record");
                file.Reopen();

                Assert.All(bills, id => Assert.Equal(0m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == id).BalanceDue));
            }
        }

        [Fact]
        public void Pay_bill_numbers_a_payment_new_or_recorded_anew_for_another_account_refuses_a_spend_moneys_number_of_the_account_and_fills_the_statement_text_of_the_electronic_payments_account()
        {
            using (var file = NewFile())
            {
                // Bills of 80 and 45. Each pass below pays one of them by its amount.
                Bill(file, 80m);
                Bill(file, 45m);
                var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(spend, null, "Account"), "Cheque Account");
                // Cheque 004410 is held on the Cheque Account; the leading zeros are typed as
                // shown.
                ViewFieldsTests.Field(spend, null, "Event Id").Text = "004410";
                LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 20m);
                // The second, on the Cheque Account, is refused the spend money's number there.
                foreach (var (accounts, paid, number, held) in new[] { (new[] { "Cheque Account", "Electronic Clearing Account" }, 45m, "CP000001", null), (new[] { "Electronic Clearing Account", "Cheque Account" }, 80m, "4411", "004410") })
                {
                    var payment = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PayBill);
                    WaitFor(() => payment.DataRecord != null);
                    ((ComboBox)ViewFieldsTests.Field(payment, null, "Card")).SelectedIndex = 0;
                    var account = (ComboBox)ViewFieldsTests.Field(payment, null, "Account");
                    foreach (var name in accounts)
                    {
                        // 900 is typed before each account choice. Choosing the account replaces
                        // it, so the number checked next comes from the last account chosen.
                        ViewFieldsTests.Field(payment, null, "Event Id").Text = "900";
                        // Matched on the end of the picker's text, since an item shows more than
                        // the account's name.
                        account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().EndsWith(name));
                    }
                    // Ending on the Electronic Clearing Account gives CP000001. Ending on the
                    // Cheque Account gives 4411, which follows cheque 004410 there.
                    Assert.Equal(number, ViewFieldsTests.Field(payment, null, "Event Id").Text);
                    ViewFieldsTests.Field(payment, null, "Amount Paid").Text = paid.ToString();
                    // The line whose amount owed equals the payment gets that amount applied.
                    Type(payment.Controls.OfType<DataGridView>().Single(), Rows(payment).Cast<IUIPayBillEventLine>().Select(l => l.TotalOwed).ToList().IndexOf(paid), "AppliedAmount", paid.ToString());
                    if (held != null)
                    {
                        ViewFieldsTests.Field(payment, null, "Event Id").Text = held;
                        // The spend money's 004410 on the same account is refused when recording,
                        // with this message.
                        Assert.Equal("This number is already used.", Assert.Throws<InvalidOperationException>(() => Press(payment, "Record")).Message);
                        // The proposed number is restored, so the recording below succeeds.
                        ViewFieldsTests.Field(payment, null, "Event Id").Text = number;
                    }
                    Press(payment, "Record");
                    payment.Close();
                }
                // The recorded payment 4411, opened from Find Transactions and moved to the electronic payments account, stores the number it shows there.
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                Press(find, "Search");
                // Search results load asynchronously, so this waits until payment 4411 is listed.
                WaitFor(() => Rows(find).Cast<UIFindTransactionDebitCreditSummary>().Any(r => r.IdNumber == "4411"));
                LedgerKindsTests.ChooseRow(find, r => ((UIFindTransactionDebitCreditSummary)r).IdNumber == "4411");
                Press(find, "Open");
                var moved = NewRecordKindsTests.Loaded(file, UIViewType.PayBill);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(moved, null, "Account"), "Electronic Clearing Account");
                // Moving the payment to the Electronic Clearing Account renumbers it to the next
                // CP number.
                Assert.Equal("CP000002", ViewFieldsTests.Field(moved, null, "Event Id").Text);
                // Both payments are now on the electronic payments account.
                Press(moved, "Record");
                file.Reopen();
                // A null statement text is read as empty, so a missing text fails the comparison.
                // Sorting keeps the check independent of row order.
                Assert.Equal(new[] { ("CP000001", "Payment CP000001"), ("CP000002", "Payment CP000002") }, Database(file).Table<PayBillEvent>().Select(p => (p.EventId, p.StatementText ?? "")).OrderBy(p => p).ToArray());
            }
        }

        [Fact]
        public void Receive_payment_takes_its_memo_from_the_customer_chosen()
        {
            using (var file = NewFile())
            {
                var receipt = FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.ReceivePayment);
                WaitFor(() => receipt.DataRecord != null);
                var card = (ComboBox)ViewFieldsTests.Field(receipt, null, "Card");
                // The customer is found by name, not by position in the picker.
                card.SelectedIndex = card.Items.Cast<object>().ToList().FindIndex(c => c.ToString().Contains("Harbour Cafe"));
                Assert.Contains("Harbour Cafe", ViewFieldsTests.Field(receipt, null, "Memo").Text);
            }
        }

        /// <summary>The tab's screen of a screen that holds its screens as tabs (the To Do List, the print screens), that tab chosen.</summary>
        internal static GenericView Tab(GenericView holder, string text)
        {
            // The holder must contain exactly one TabControl anywhere among its controls.
            var tabs = ViewFieldsTests.All(holder).OfType<TabControl>().Single();
            // Single throws unless exactly one tab has that caption.
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Text == text);
            // The tab's first control is taken as its screen.
            return (GenericView)tabs.SelectedTab.Controls[0];
        }

        [Fact]
        public void Two_bills_ticked_on_the_to_do_lists_accounts_payable_are_paid_on_the_date_asked()
        {
            using (var file = NewFile())
            {
                var bills = new[] { Bill(file, 60m), Bill(file, 40m) };
                var payables = Tab(FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.ToDoList), "Accounts Payable");
                // Waits until both bills are listed before ticking them.
                WaitFor(() => Rows(payables).Count == 2);
                foreach (UIOpenPurchaseItem row in Rows(payables))
                {
                    row.Checked = true;
                }
                // Set up before the press, because the date screen opens during it and is answered
                // by the timer.
                AnswerDate(DateTime.Today.AddDays(-1));
                Press(payables, "Pay Checked Bills");
                file.Reopen();

                Assert.All(bills, id => Assert.Equal(0m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == id).BalanceDue));
                // One payment covers both bills, dated on the date given.
                Assert.Equal(DateTime.Today.AddDays(-1), Database(file).Table<PayBillEvent>().Single().DateOccurred);
                // The asset account numbered 1110 falls by 100, the two bills' 60 and 40.
                Assert.Equal(-100m, Database(file).Table<Account>().Single(a => a.AccountNumber == "1110" && a.AccountType == AccountType.Asset).CurrentBalance);
            }
        }

        [Fact]
        public void A_sale_saved_as_recurring_and_due_is_recorded_ticked_from_the_to_do_lists_recurring_sales_on_the_date_asked()
        {
            using (var file = NewFile())
            {
                FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SaleInvoice);
                var sale = NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView);
                NewRecordKindsTests.Choose(sale, "Card", "C1  Harbour Cafe");
                ((DateTimePicker)ViewFieldsTests.Field(sale, null, "Date Occurred")).Value = DateTime.Today.AddDays(-60);
                SaleFreightAndExportTests.AddLine(sale, 80m);
                Press(sale, "Save as Recurring");
                var schedule = View(file, UIViewType.RecurringTransactionScheduleSaleEvent);
                ViewFieldsTests.Field(schedule, null, "Name").Text = "Monthly catering";
                ((DateTimePicker)ViewFieldsTests.Field(schedule, null, "Next Due Date")).Value = DateTime.Today.AddDays(-3);
                Press(schedule, "Record");
                file.Reopen();

                var recurring = Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.ToDoList), "Recurring Sales");
                WaitFor(() => Rows(recurring).Count == 1);
                // Nothing ticked: nothing is recorded, and the sale is still due.
                AnswerDate(DateTime.Today.AddDays(-1));
                // Nothing is ticked, so nothing is recorded, though the date is still answered.
                Press(recurring, "Record");
                file.Reopen();
                Assert.Empty(Database(file).Table<SaleEvent>());

                recurring = Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.ToDoList), "Recurring Sales");
                WaitFor(() => Rows(recurring).Count == 1);
                ((UIRecurringScheduleItem)Rows(recurring)[0]).Checked = true;
                AnswerDate(DateTime.Today.AddDays(-1));
                Press(recurring, "Record");
                file.Reopen();

                // Entered 60 days before, it falls due by its terms (30 days) from the date it is recorded on.
                var recorded = Database(file).Table<SaleEvent>().Single();
                // Recorded yesterday, due 30 days later, which is today plus 29. The line of 80
                // totals 88 with the tenth of tax.
                Assert.Equal((DateTime.Today.AddDays(-1), DateTime.Today.AddDays(29), 88m), (recorded.DateOccurred, recorded.DueDate, recorded.TotalAmount));
            }
        }

        /// <summary>The transaction date screen, once it opens, is answered with that date.</summary>
        internal static void AnswerDate(DateTime date)
        {
            // A Windows Forms timer ticks on the UI thread's message loop. It can therefore see
            // the dialog while a click that opened it is still running, every 50 ms.
            var answer = new Timer { Interval = 50 };
            // Looks through open forms for the transaction date screen on each tick.
            answer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.TransactionDate);
                if (dialog != null)
                {
                    // Stopped first, so the date is answered only once even if the dialog stays
                    // open.
                    answer.Stop();
                    ((UITransactionDate)dialog.DataRecord).TransactionDate = date;
                    Press(dialog, "Record");
                }
            };
            answer.Start();
        }

        [Fact]
        public void Print_purchases_lists_only_the_orders_marked_to_print_and_an_order_to_e_mail_keeps_its_mark()
        {
            using (var file = NewFile())
            {
                var orders = file.Context().CreateService<IIntPurchaseOrderService>();
                // One order marked to print and one marked to e-mail, for the supplier.
                foreach (var action in new[] { DocumentAction.Print, DocumentAction.Email })
                {
                    var order = (PurchaseOrder)orders.GetNewItem();
                    order.CardId = Supplier;
                    order.DocumentAction = action;
                    order.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = 25m, AccountId = Account(file, AccountType.Expense) });
                    // The out value is not needed.
                    orders.InsertItem(order, out _);
                }

                var printing = Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.PrintPurchases), "Print Purchases Printing");
                // Waits for the list to load. Single on the next line then proves that only the
                // order marked to print is listed.
                WaitFor(() => Rows(printing).Count > 0);
                var row = Rows(printing).Cast<UIPrintPurchasesSummary>().Single();
                row.Checked = true;
                Press(printing, "Print");
                file.Reopen();

                // In Id order: the printed order's mark is cleared to None, while the e-mail order
                // keeps its mark.
                Assert.Equal(new[] { DocumentAction.None, DocumentAction.Email }, Database(file).Table<PurchaseOrder>().OrderBy(o => o.Id).Select(o => o.DocumentAction).ToArray());
            }
        }

        [Fact]
        public void Send_e_mail_on_the_purchases_e_mail_tab_with_nothing_listed_sends_nothing_and_keeps_the_screen_open()
        {
            using (var file = NewFile())
            {
                var print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintPurchases);
                var email = Tab(print, "Print Purchases Email");
                // Pressed with nothing on the tab.
                Press(email, "Send E-mail");
                // The print screen holding the tab is still open.
                Assert.False(print.IsDisposed);
            }
        }
        [Fact]
        public void The_purchases_register_shows_an_order_received_in_full_as_such_and_one_partly_received_as_open()
        {
            using (var file = NewFile())
            {
                // Two orders of 10 widgets, one with all 10 received and one with 4.
                foreach (var (id, received) in new[] { (1, 10m), (2, 4m) })
                {
                    // Added straight to the table with Ids 1 and 2 and item layout.
                    Database(file).Table<PurchaseOrder>().Add(new PurchaseOrder { Id = id, CardId = Supplier, PurchaseNumber = "0000000" + id, DateOccurred = DateTime.Today, LayoutType = LayoutType.Item, Lines = { new PurchaseLine { Id = 1, ItemId = 1, Description = "Widget", Quantity = 10, Received = received, UnitPrice = 2m, Amount = 20m } } });
                }
                Database(file).Save();
                // Saved and reopened so the register reads the stored orders.
                file.Reopen();

                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                WaitFor(() => Rows(register).Count == 2);
                // Sorted by Id: order 1, fully received, shows ReceivedInFull and order 2 shows
                // Open.
                Assert.Equal(new[] { "ReceivedInFull", "Open" }, Rows(register).Cast<UIPurchaseRegister>().OrderBy(r => r.Id).Select(r => r.Status.ToString()));
            }
        }

        [Fact]
        public void Two_purchase_quotes_are_made_into_an_order_and_a_bill_and_the_order_into_its_bill_from_the_purchases_register()
        {
            using (var file = NewFile())
            {
                var quotes = file.Context().CreateService<IIntPurchaseQuoteService>();
                // Two quotes of 30 and 45 through the quote service. ToList runs the query once,
                // so each quote is made exactly once.
                var ids = new[] { 30m, 45m }.Select(amount =>
                {
                    var quote = (PurchaseQuote)quotes.GetNewItem();
                    quote.CardId = Supplier;
                    quote.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Account(file, AccountType.Expense) });
                    return quotes.InsertItem(quote, out _).Id;
                }).ToList();

                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                Choose<IUIPurchaseRegister>(register, r => r.Id == ids[0] && r.PurchaseType == "Quote");
                Press(register, "Convert to Order");
                // Quote 1 becomes an order.
                Press(View(file, UIViewType.PurchaseOrder), "Record");
                Choose<IUIPurchaseRegister>(register, r => r.Id == ids[1] && r.PurchaseType == "Quote");
                Press(register, "Convert to Bill");
                // Quote 2 becomes a bill.
                Press(View(file, UIViewType.PurchaseBillView), "Record");
                // The order made from quote 1, the only order, also becomes a bill.
                Choose<IUIPurchaseRegister>(register, r => r.PurchaseType == "Order");
                Press(register, "Convert to Bill");
                Press(View(file, UIViewType.PurchaseBillView), "Record");
                file.Reopen();

                // No order remains, and the two bills keep the quotes' amounts.
                Assert.Empty(Database(file).Table<PurchaseOrder>());
                Assert.Equal(new[] { 30m, 45m }, Database(file).Table<PurchaseEvent>().Select(b => b.BalanceDue).OrderBy(b => b));
            }
        }

        [Fact]
        public void Items_are_received_on_an_order_chosen_in_the_purchases_register()
        {
            using (var file = NewFile())
            {
                // The file's account named Inventory; Single throws if there is none or more than
                // one.
                var inventory = Database(file).Table<Account>().Single(a => a.Name == "Inventory").Id;
                // A bought, inventoried widget stocked on that account, saved so the screens can
                // find it.
                Database(file).Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget", IsBought = true, IsInventory = true, InventoriedAcctId = inventory });
                Database(file).Save();
                var orders = file.Context().CreateService<IIntPurchaseOrderService>();
                var order = (PurchaseOrder)orders.GetNewItem();
                order.CardId = Supplier;
                order.LayoutType = LayoutType.Item;
                // One line for 10 widgets at 5.
                order.Lines.Add(new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction, ItemId = 1, Description = "Widget", Quantity = 10, UnitPrice = 5m, AccountId = inventory });
                var id = orders.InsertItem(order).Id;

                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                Choose<IUIPurchaseRegister>(register, r => r.Id == id && r.PurchaseType == "Order");
                Press(register, "Receive Items");
                var receive = View(file, UIViewType.PurchaseReceiveItemsView);
                // Four of the ten are received on the screen's first grid row.
                Type(receive.Controls.OfType<DataGridView>().Single(), 0, "ReceiveUnitCount", "4");
                Press(receive, "Record");
                file.Reopen();

                // The order records 4 received.
                Assert.Equal(4m, Database(file).Table<PurchaseOrder>().Single().Lines.Single().Received);
                // One item movement of 4 is stored; its quantity is a double.
                Assert.Equal(4d, Database(file).Table<ItemMovement>().Single().Quantity);
            }
        }
        [Fact]
        public void Two_slips_billed_on_the_customers_slips_become_a_time_billing_invoice_that_bills_them_once_recorded()
        {
            using (var file = NewFile())
            {
                // Card 3 is an employee who provides the slips below.
                Database(file).Table<Card>().Add(new Card { Id = 3, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                // An hourly activity at 100, on a revenue account and the first tax code.
                Database(file).Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 100, UnitType = ActivityUnit.Hour, IncomeAccountId = Account(file, AccountType.Revenue), SoldTaxCodeId = Database(file).Table<TaxCode>().First().Id });
                foreach (var id in new[] { 1, 2 })
                {
                    // Slip 1 is for 2 units and slip 2 for 3 units, both for the customer at 100.
                    Database(file).Table<ActivitySlip>().Add(new ActivitySlip { Id = id, SlipID = "0000000" + id, ProviderCardId = 3, CardId = Customer, ActivityId = 1, UnitCount = id + 1, Rate = 100, Date = DateTime.Today });
                }
                Database(file).Save();

                var customers = ScreenReachTests.FromScreensMenu(file, UIViewType.TimeBillingCustomersList);
                WaitFor(() => Rows(customers).Count > 0);
                // Opens the slips of the first customer listed.
                Press(customers, "Open");
                var slips = View(file, UIViewType.InvoiceSummaryList);
                WaitFor(() => Rows(slips).Count == 2);
                var grid = slips.Controls.OfType<DataGridView>().Single();
                foreach (var row in new[] { 0, 1 })
                {
                    // Row 0 bills 200 for 2 units, row 1 bills 300 for 3 units, matching each
                    // slip's full value.
                    Type(grid, row, "BillInDollar", (200 + 100 * row).ToString());
                    Type(grid, row, "BillInUnits", (2 + row).ToString());
                }
                Press(slips, "Prepare Invoice");
                // The prepared invoice is recorded from the sale screen.
                Press(View(file, UIViewType.SaleInvoiceView), "Record");
                file.Reopen();

                var sale = Database(file).Table<SaleEvent>().Single();
                Assert.Equal(2, sale.Lines.Count);
                // The slip transaction tied to the sale holds the billed lines.
                var billed = Database(file).Table<ActivitySlipTransaction>().Single(t => t.SaleEventId == sale.Id).TransactionLines;
                Assert.Equal(new[] { 1, 2 }, billed.Select(l => l.ActivitySlipId).ToArray());
                // Slips 1 and 2 are billed 200 and 300, in that order.
                Assert.Equal(new[] { 200m, 300m }, billed.Select(l => l.Amount).ToArray());
            }
        }
    }
}
