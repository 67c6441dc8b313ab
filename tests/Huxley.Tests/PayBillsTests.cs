using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class PayBillsTests
    {
        private const int Payables = 1, Expense = 2, Supplier = 1;

        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Save();
            return database;
        }

        private static PurchaseEvent Bill(IIntPurchaseEventService service, decimal amount)
        {
            var bill = (PurchaseEvent)service.GetNewItem();
            bill.CardId = Supplier;
            bill.AccountId = Payables;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Expense });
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
                var settle = helper.GetSettledDiscount(debit);
                Assert.Equal(30m, settle.Lines.Single().Amount.Value);
                Assert.StartsWith("Dockside Supplies: Debit from", settle.Memo);

                var settlements = session.CreateService<ISettlePurchaseReturnEventService>();
                settle.Lines.Single().Amount.Value = 31m;
                Assert.Throws<HuxleyValidationException>(() => settlements.InsertItem(settle, out _));
                settle.Lines.Single().Amount.Value = 30m;
                settlements.InsertItem(settle, out _);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(70m, database.Table<PurchaseEvent>().Single(p => p.Id == bill.Id).BalanceDue);
                Assert.Equal(0m, database.Table<PurchaseEvent>().Single(p => p.Id == debit.Id).BalanceDue);
                Assert.Equal(70m, database.Table<CardRegister>().Single(r => r.CardId == Supplier).Amount);
                Assert.Equal(30m, database.Table<SettlePurchaseReturn>().Single().Lines.Single().Amount.Value);

                var stored = file.Context().CreateService<ISettlePurchaseReturnEventService>();
                ((VALNEVIK.Huxley.API.Services.Core.IDeletingService)stored).DeleteItem(database.Table<SettlePurchaseReturn>().Single().Id);
                Assert.Equal(100m, database.Table<PurchaseEvent>().Single(p => p.Id == bill.Id).BalanceDue);
            }
        }
    }
}
