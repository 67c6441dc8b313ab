using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SaleEntryTests
    {
        private const int Receivables = 1, Income = 2, Bank = 3, Undeposited = 4, GstCollected = 5, Freight = 6, Customer = 1, Gst = 1;

        /// <summary>Receivables, income, bank, undeposited funds, GST collected and freight accounts, linked; GST at 10%; a customer.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Account>().Add(new Account { Id = Freight, AccountType = AccountType.Revenue, AccountNumber = "4200", Name = "Freight Collected" });
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, CollectedAccountId = GstCollected });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.Freight, AccountId = Freight });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            return database;
        }

        private static T Loaded<T>(T controller) where T : IControllerBusinessObject
        {
            for (var i = 0; i < 500 && controller.GetDataRecord() == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return controller;
        }

        private static UICardLookup CustomerLookup(IUIContext session)
        {
            ICardLookup card;
            session.TryGetLookupObject(Customer, out card);
            var lookup = new UICardLookup(card);
            lookup.SetContext(session);
            return lookup;
        }

        private static T Reference<T, TEntity>(IUIContext session, int id) where T : UIEntity<TEntity> where TEntity : class, IBusinessObject
        {
            TEntity entity;
            session.TryGetReferenceObject(id, out entity);
            return (T)Activator.CreateInstance(typeof(T), entity);
        }

        [Fact]
        public void A_quote_entered_with_a_taxed_line_and_freight_is_kept_and_listed_in_the_sales_register()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var quote = Loaded(file.Open<EnterSalesQuoteController>(UIViewType.SaleQuoteView, new EntityInfo(null, null, EditMode.New)));
                var session = quote.Context;
                quote.DataRecord.Card = CustomerLookup(session);
                quote.SetDefaultValuesForCard();
                var line = (UISaleQuoteLine)quote.AddNewLine(EnterSalesLineTypes.Normal);
                line.Description = "Catering for 20";
                line.Account = Reference<UIAccount, IAccount>(session, Income);
                line.TaxCode = Reference<UITaxCode, ITaxCode>(session, Gst);
                line.Amount = 200m;
                quote.DataRecord.FreightTaxCode = Reference<UITaxCode, ITaxCode>(session, Gst);
                quote.DataRecord.Freight = 20m;
                Assert.Equal(242m, quote.GetSaleAmount());

                quote.SaveChanges(new[] { quote.GetDataRecord() });
                file.Reopen();

                var row = file.Context().CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(Customer, null, DateTime.Today).Single();
                Assert.Equal("Quote", row.SaleType);
                Assert.Equal(242m, row.Amount);
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleQuote>().Single();
                Assert.Equal("Sale; Harbour Cafe", stored.Memo);
                var reopened = Loaded(file.Open<EnterSalesQuoteController>(UIViewType.SaleQuoteView, new EntityInfo(null, stored.Id, EditMode.Edit)));
                Assert.Equal("Catering for 20", reopened.DataRecord.Lines.Single().Description);
                Assert.Equal(20m, reopened.DataRecord.Freight);
                Assert.Equal(242m, reopened.GetSaleAmount());
            }
        }
    }
}
