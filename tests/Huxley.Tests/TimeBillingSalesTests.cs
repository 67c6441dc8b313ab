using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Time billing and sales jobs done by clicks on a file made by the new company file assistant, read back after reopening.</summary>
    [Collection("Company file")]
    public class TimeBillingSalesTests
    {
        private const int Customer = 1, Supplier = 2;

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>A new file with a customer and a supplier.</summary>
        private static OpenCompanyFile NewFile()
        {
            var file = LedgerBankingJobsTests.NewFile();
            Database(file).Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe", IsIndividual = false });
            Database(file).Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            Database(file).Save();
            return file;
        }

        private static int Sale(OpenCompanyFile file, decimal amount)
        {
            var sales = file.Context().CreateService<ISaleEventService>();
            var sale = (SaleEvent)sales.GetNewItem();
            sale.CardId = Customer;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Id });
            return sales.InsertItem(sale).Id;
        }

        /// <summary>The drop-down beside the label of that text.</summary>
        private static ComboBox Choice(Control view, string label) => (ComboBox)ViewFieldsTests.Field(view, null, label);

        [Fact]
        public void The_sales_registers_list_type_lists_its_own_kind_as_soon_as_chosen_and_returns_only_the_open_credits()
        {
            using (var file = NewFile())
            {
                var invoice = Sale(file, 50m);
                var credit = Sale(file, -30m);
                Database(file).Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = Customer, DateOccurred = DateTime.Today });
                Database(file).Save();

                file.Presenter.ShowUIView(UIViewType.SalesRegister, EntityInfo.Empty);
                var register = View(file, UIViewType.SalesRegister);
                WaitFor(() => Rows(register).Count == 3);
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.Returns;
                WaitFor(() => Rows(register).Count == 1);
                Assert.Equal(new[] { credit }, Rows(register).Cast<IUISalesRegister>().Select(r => r.Id));
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.Quotes;
                WaitFor(() => Rows(register).Cast<IUISalesRegister>().All(r => r.SaleType == "Quote"));
                Assert.Equal("Quote", Rows(register).Cast<IUISalesRegister>().Single().SaleType);
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.OpenInvoices;
                WaitFor(() => Rows(register).Count == 2);
                Assert.Equal(new[] { invoice, credit }, Rows(register).Cast<IUISalesRegister>().Select(r => r.Id).OrderBy(i => i));
            }
        }
    }
}
