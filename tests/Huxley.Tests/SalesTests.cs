using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SalesTests
    {
        private const int Receivables = 1, Income = 2, GstCollected = 3, Gst = 1, Customer = 1;

        /// <summary>A receivables account linked as such, an income account, a 10% tax code and a customer.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, CollectedAccountId = GstCollected });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            return database;
        }

        private static SaleEvent Invoice(IUIContext session, decimal amount, DateTime date)
        {
            var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
            sale.CardId = Customer;
            sale.DateOccurred = date;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Income, TaxCodeId = Gst });
            return sale;
        }

        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void A_recorded_invoice_shows_in_the_sales_register_and_the_invoice_list_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var session = file.Context();
                session.CreateService<ISaleEventService>().InsertItem(Invoice(session, 100m, DateTime.Today), out _);

                file.Reopen();

                using (var register = new SalesRegisterController())
                {
                    register.InitializeController(new SalesRegisterContext(file.Context()), EntityInfo.Empty);
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today });
                    var rows = register.DataList;
                    WaitFor(() => rows.Count > 0);
                    var row = (UISaleRegister)rows[0];
                    Assert.Equal("Harbour Cafe", row.CustomerName);
                    Assert.Equal(110m, row.Amount);
                    Assert.Equal(110m, row.BalanceDue);
                    Assert.Equal(SaleRegisterStatus.OpenInvoice, row.Status);

                    var invoices = file.Open<SaleInvoiceController>(UIViewType.SaleInvoice);
                    invoices.SaleInvoiceFilter = new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today, SearchBy = CustomerSearchBy.AllCustomers };
                    Assert.Single(invoices.GetOpenInvoices());
                    Assert.Empty(invoices.GetClosedInvoices());
                }
            }
        }

        [Fact]
        public void The_register_lists_only_the_chosen_kind_and_reloads_after_a_delete()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var session = file.Context();
                session.CreateService<ISaleEventService>().InsertItem(Invoice(session, 50m, DateTime.Today), out _);

                using (var register = new SalesRegisterController())
                {
                    register.InitializeController(new SalesRegisterContext(file.Context()), EntityInfo.Empty);
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today });
                    var rows = register.DataList;
                    WaitFor(() => rows.Count > 0);
                    Assert.Single(rows);

                    register.ListType = SalesRegisterTypes.Quotes;
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today });
                    register.InvokeUIRefresh();
                    WaitFor(() => rows.Count == 0);
                    Assert.Empty(rows);

                    register.ListType = SalesRegisterTypes.OpenInvoices;
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today });
                    register.InvokeUIRefresh();
                    WaitFor(() => rows.Count > 0);
                    var invoice = (UISaleRegister)rows[0];
                    register.DeleteItem(invoice);
                    WaitFor(() => rows.Count == 0);
                    Assert.Empty(rows);
                    Assert.Empty(file.Context().CreateService<ISaleEventService>().GetAllItems());
                }
            }
        }

        [Fact]
        public void An_invoice_is_refused_without_a_customer_or_lines_and_posts_its_total_to_receivables()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var service = file.Context().CreateService<ISaleEventService>();

                var noCustomer = Invoice(file.Context(), 100m, DateTime.Today);
                noCustomer.CardId = null;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(noCustomer, out _));
                var noLines = Invoice(file.Context(), 0m, DateTime.Today);
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(noLines, out _));

                service.InsertItem(Invoice(file.Context(), 200m, DateTime.Today), out _);
                Assert.Equal(220m, database.Table<Account>().Single(a => a.Id == Receivables).CurrentBalance);
                Assert.Equal(20m, database.Table<Account>().Single(a => a.Id == GstCollected).CurrentBalance);
            }
        }
    }
}
