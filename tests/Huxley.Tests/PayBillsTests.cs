/*
 * Checks applying a supplier debit to bills: the debit is a purchase with a negative amount, and
 * settling it lowers the balances due of the debit and the bills it is applied to. Setup writes
 * accounts, default accounts and one supplier straight into the tables and saves them, and Bill
 * inserts purchases through the service so their balances are computed. The first test applies a
 * debit through the discount helper and the settlement service, including an amount over the debit
 * that must be refused and a deletion that must undo it. The second applies a debit on the
 * apply-to-purchase screen across two bills. Both reopen the file before checking stored balances.
 */
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class PayBillsTests
    {
        /// <summary>
        /// Fixed ids serve both as table keys and as the references that the purchases and default
        /// accounts use.
        /// </summary>
        private const int Payables = 1, Expense = 2, Discounts = 3, Supplier = 1;

        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Discounts, AccountType = AccountType.Revenue, AccountNumber = "4900", Name = "Discounts Received" });
            // Payables and discounts received defaults; a discount taken while settling lands in
            // the Discounts account, as the second test asserts.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.DiscountsReceived, AccountId = Discounts });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            // Saved so that services opened afterwards see these rows.
            database.Save();
            return database;
        }

        private static PurchaseEvent Bill(IIntPurchaseEventService service, decimal amount, int days = 0)
        {
            var bill = (PurchaseEvent)service.GetNewItem();
            // The day offset sets the purchase date relative to today; a negative value makes an
            // older bill, which the apply screen pays first.
            bill.DateOccurred = System.DateTime.Today.AddDays(days);
            bill.CardId = Supplier;
            bill.AccountId = Payables;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Expense });
            // InsertItem returns the stored purchase, whose Id the tests use to find it again.
            return (PurchaseEvent)service.InsertItem(bill, out _);
        }

        [Fact]
        public void A_debit_applied_to_a_bill_lowers_both_balances_due_but_not_the_supplier_balance_and_more_than_the_debit_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                var bills = session.CreateService<IIntPurchaseEventService>();
                var bill = Bill(bills, 100m);
                var debit = Bill(bills, -30m);

                var helper = new UIApplyPurchaseDiscountHelper(debit, bill.Id, false);
                helper.SetContext(session);
                helper.InitHelper("Dockside Supplies");
                // The settlement proposed for the -30 debit applies its whole amount, 30, to the
                // 100 bill.
                var settle = helper.GetSettledDiscount(debit);
                Assert.Equal(30m, settle.Lines.Single().Amount.Value);
                Assert.StartsWith("Dockside Supplies: Debit from", settle.Memo);

                var settlements = session.CreateService<ISettlePurchaseReturnEventService>();
                settle.Lines.Single().Amount.Value = 31m;
                // 31 is more than the 30 debit, so validation refuses it; the settlement is then
                // saved at 30.
                Assert.Throws<HuxleyValidationException>(() => settlements.InsertItem(settle, out _));
                settle.Lines.Single().Amount.Value = 30m;
                settlements.InsertItem(settle, out _);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The bill falls from 100 to 70 and the debit to 0, while the supplier total stays
                // at 100 - 30 = 70, already net of the debit before settling.
                Assert.Equal(70m, database.Table<PurchaseEvent>().Single(p => p.Id == bill.Id).BalanceDue);
                Assert.Equal(0m, database.Table<PurchaseEvent>().Single(p => p.Id == debit.Id).BalanceDue);
                Assert.Equal(70m, database.Table<CardRegister>().Single(r => r.CardId == Supplier).Amount);
                Assert.Equal(30m, database.Table<SettlePurchaseReturn>().Single().Lines.Single().Amount.Value);

                // Deleting the stored settlement puts the bill's balance due back to 100.
                var stored = file.Context().CreateService<ISettlePurchaseReturnEventService>();
                ((VALNEVIK.Huxley.API.Services.Core.IDeletingService)stored).DeleteItem(database.Table<SettlePurchaseReturn>().Single().Id);
                Assert.Equal(100m, database.Table<PurchaseEvent>().Single(p => p.Id == bill.Id).BalanceDue);
            }
        }

        [Fact]
        public void A_debit_applied_on_the_apply_to_purchase_screen_pays_the_oldest_bills_first_and_a_discount_taken_is_settled_too()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var bills = file.Context().CreateService<IIntPurchaseEventService>();
                var older = Bill(bills, 60m, -10);
                var newer = Bill(bills, 50m);
                var debit = Bill(bills, -80m);

                using (var apply = new ApplyToPurchaseController())
                {
                    // Opens the screen as a new entry with the debit's id as its argument, then
                    // injects the data record so the lines are filled.
                    apply.InitializeController(UIContextFactory.ForController(file.Context(), typeof(ApplyToPurchaseController)), new EntityInfo(null, null, EditMode.New, new object[] { debit.Id }));
                    apply.InvokeInjectDataRecord(apply.DataRecord);
                    Assert.Equal(80m, apply.DataRecord.DebitAmount);
                    var lines = apply.DataRecord.Lines.Cast<UISettlePurchaseReturnEventLineInput>().ToList();
                    // Oldest first: the 80 debit pays the 60 bill in full and the remaining 20
                    // goes to the 50 bill.
                    Assert.Equal(new[] { 60m, 20m }, lines.OrderBy(l => l.Date).Select(l => l.AppliedAmount));
                    // A discount of 5 on the newer bill leaves it 50 - 20 - 5 = 25 once saved.
                    lines.Single(l => l.PurchaseId == newer.Id).DiscountTaken = 5m;
                    apply.SaveChanges(new[] { apply.DataRecord });
                }

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(0m, database.Table<PurchaseEvent>().Single(p => p.Id == older.Id).BalanceDue);
                Assert.Equal(25m, database.Table<PurchaseEvent>().Single(p => p.Id == newer.Id).BalanceDue);
                Assert.Equal(0m, database.Table<PurchaseEvent>().Single(p => p.Id == debit.Id).BalanceDue);
                // The supplier's register sums to 60 + 50 - 80 - 5 = 25, the discount being the
                // only change beyond the purchases themselves.
                Assert.Equal(25m, database.Table<CardRegister>().Where(r => r.CardId == Supplier).Sum(r => r.Amount));
                Assert.Equal(5m, database.Table<Account>().Single(a => a.Id == Discounts).CurrentBalance);
            }
        }
    }
}
