using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Resources;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class EmailRecurringAndMatchTests
    {
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            return database;
        }

        private static SendEmailController OpenEmail(OpenCompanyFile file, FormInvoiceStatus status, object sale, string number, CustomEmailContent content = null)
        {
            var info = new SendEmailSalesEntInfo
            {
                FormCategory = FormCategories.SalesAndIncome,
                FormSubCategory = FormSubCategories.Service,
                FormPrintingParams = new[] { new FormInvoiceParams(1) { InvoiceStatus = status, InvoiceType = FormInvoiceType.Service } },
                CardId = 1,
                EventId = number,
                LastSalesSaved = sale,
                CustomEmailContent = content
            };
            return file.Open<SendEmailController>(UIViewType.Email, new EntityInfo(null, null, info));
        }

        [Fact]
        public void An_order_e_mailed_goes_to_the_outbox_with_its_numbered_subject_once_its_addresses_are_valid()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<SaleOrder>().Add(new SaleOrder { Id = 1, CardId = 1, InvoiceNumber = "00000007", IsTaxInclusive = true, Lines = { new SaleLine { Description = "Catering", Amount = 110m, TaxAmount = 10m } } });
                database.Single<CompanySettings>().DefaultSaleOrderEmailSubject = "Your order";
                database.Single<CompanySettings>().DefaultSaleOrderEmailBody = "Your order is attached.";
                database.Single<CompanySettings>().IncludeInvoiceOrderNumberInEmail = true;
                database.Save();
                file.Reopen();
                var order = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleOrder>().Single();

                var email = OpenEmail(file, FormInvoiceStatus.Order, order, order.InvoiceNumber);
                Assert.Equal("Harbour Cafe", email.EmailCard.Name);
                Assert.Equal(SalesStatus.Order, email.SalesStatus);
                Assert.Equal(EmailResourceType.SalesOrder, email.GetEmailResourceType());
                Assert.Equal(110m.ToString("C2"), email.FormattedAmount);
                Assert.Equal("Order 00000007; Your order", email.DefaultSubject);
                Assert.Equal("Plain Service", email.SelectedForm.FormTemplateName);

                string shown = null;
                email.SetupForAddressValidation(m => shown = m, () => shown = null, _ => { });
                Assert.False(email.SendEmail("", email.DefaultSubject, email.DefaultMessage));
                Assert.Equal(Languages.CardEmail_EmailAddressEmpty, shown);
                Assert.False(email.SendEmail("accounts@harbourcafe.example;nobody", email.DefaultSubject, email.DefaultMessage));
                Assert.Contains("'nobody' is not a valid email address", shown);
                var outbox = Path.Combine(file.Folder, "Company Outbox");
                Assert.False(Directory.Exists(outbox) && Directory.GetFiles(outbox).Any());

                Assert.True(email.SendEmail("accounts@harbourcafe.example", email.DefaultSubject, email.DefaultMessage));
                Assert.Null(shown);
                var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(outbox, "*.eml")));
                Assert.Contains("accounts@harbourcafe.example", sent);
                Assert.Contains("Order 00000007; Your order", sent);
                Assert.Contains("Your order is attached.", sent);
            }
        }

        [Fact]
        public void A_foreign_quote_offers_its_own_e_mail_text_and_its_foreign_total_without_a_currency_sign()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var quote = new SaleQuote { Id = 1, CardId = 1, InvoiceNumber = "Q7", ForeignCurrencyId = 2, CurrencyExchangeRate = 0.5m, Lines = { new SaleLine { Amount = 100m, TaxAmount = 10m } } };
                var content = new CustomEmailContent { Subject = "Quote for the wedding", Message = "Prices as discussed." };

                var email = OpenEmail(file, FormInvoiceStatus.Quote, quote, "Q7", content);
                Assert.Equal(SalesStatus.Quote, email.SalesStatus);
                Assert.True(email.IsForeignCurrencyTransaction);
                Assert.Equal(220m.ToString("N2"), email.FormattedAmount);
                Assert.Equal("Quote for the wedding", email.DefaultSubject);
                Assert.Equal("Prices as discussed.", email.DefaultMessage);
                Assert.Equal(EmailResourceType.SalesQuote, email.GetEmailResourceType());
            }
        }
    }
}
