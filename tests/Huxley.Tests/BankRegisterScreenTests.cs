using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class BankRegisterScreenTests
    {
        private const int Receivables = 1, Income = 2, Bank = 3, Undeposited = 4, Customer = 1;

        /// <summary>Receivables, income, bank and undeposited funds accounts, linked; a customer with two open invoices.</summary>
        private static void Setup(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            foreach (var (amount, days) in new[] { (50m, -10), (100m, 0) })
            {
                var sale = (SaleEvent)file.Context().CreateService<ISaleEventService>().GetNewItem();
                sale.CardId = Customer;
                sale.DateOccurred = DateTime.Today.AddDays(days);
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Income });
                file.Context().CreateService<ISaleEventService>().InsertItem(sale);
            }
        }

        private static BankRegisterReceivePaymentController Open(OpenCompanyFile file, EntityInfo entityInfo)
        {
            var payment = file.Open<BankRegisterReceivePaymentController>(UIViewType.BankRegisterReceivePayment, entityInfo);
            for (var i = 0; i < 500 && !payment.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return payment;
        }

        [Fact]
        public void A_customer_payment_from_the_register_is_spread_over_the_oldest_invoices_and_kept()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var entry = Open(file, new EntityInfo(null, null, EditMode.New));
                Assert.False(entry.CalledFromBankRegister);
                entry.DataRecord.Card = entry.DataRecord.BuildLookup<UICardLookup, ICardLookup>(Customer);
                entry.DataRecord.AmountReceived = 80m;
                entry.DataRecord.Memo = "Register payment";
                var split = entry.CreateBankRegisterSplitInfo(Bank);
                file.Presenter.CloseAllFormsExcept();

                var payment = Open(file, new EntityInfo(null, null, EditMode.New, split));
                Assert.True(payment.CalledFromBankRegister);
                Assert.Equal(150m, payment.SelectedCustomerARBalance);
                Assert.Equal(new[] { 50m, 30m }, payment.DataRecord.Lines.OrderBy(l => l.AppliedAmount == 30m).Select(l => l.AppliedAmount).ToArray());
                payment.SetPaymentMethod();
                Assert.Null(payment.DataRecord.PaymentMethod);
                payment.SaveChanges(new[] { payment.DataRecord });

                file.Reopen();

                var stored = file.Context().CreateService<IIntReceivePaymentEventService>().GetAllItems().Single();
                Assert.Equal(Bank, stored.AccountId);
                Assert.Equal("Register payment", stored.Memo);
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                Assert.Equal(80m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(70m, accounts.Single(a => a.Id == Receivables).CurrentBalance);
                var reopened = Open(file, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(70m, reopened.SelectedCustomerARBalance);
            }
        }
    }
}
