/*
 * Tests refunds of a customer's credit and the e-mailing of invoices by calling controllers and
 * services directly instead of clicking screens. CreditOf writes accounts, a receivables link and
 * a customer straight into the tables, saves them, and records through the sale service a sale
 * whose single negative line leaves the customer in credit. The refund tests build a
 * PayRefundController on that sale and check the refund it stores, the balances and a later
 * refund's default, often after reopening the file. The e-mail test marks invoices for delivery,
 * runs PrintInvoicesEmailController without a background worker, polls until its list fills, and
 * then checks the outbox and the stored delivery marks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SalesJobsTests
    {
        /// <summary>
        /// Fixed Ids for rows inserted directly, so tests can refer back to them. Customer shares
        /// the value 1 with Receivables, but it is used in the Card table, not the Account table.
        /// </summary>
        private const int Receivables = 1, Income = 2, Bank = 3, Customer = 1;

        private static T Controller<T>(OpenCompanyFile file, EntityInfo entityInfo) where T : BaseController, new()
        {
            // Builds the controller with a context made for its own type, as a screen would.
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo);
            // Only when the controller exposes DataRecord as an IUIObject is
            // InvokeInjectDataRecord called with it, through reflection. If either member is
            // missing, the null-conditional calls skip this step.
            var record = controller.GetType().GetProperty("DataRecord")?.GetValue(controller) as IUIObject;
            if (record != null)
            {
                controller.GetType().GetMethod("InvokeInjectDataRecord", new[] { typeof(IUIObject) })?.Invoke(controller, new object[] { record });
            }
            return controller;
        }

        /// <summary>Receivables, income and a bank account, receivables linked; a customer; a sale return leaving the customer a credit.</summary>
        private static int CreditOf(OpenCompanyFile file, decimal credit)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            // Links receivables to account 1. The sale posts its balance against this account,
            // which is why account 1's balance is later asserted.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            // Saved before any service is created, so the services see the accounts and the card.
            database.Save();
            var session = file.Context();
            var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
            sale.CardId = Customer;
            sale.DateOccurred = DateTime.Today;
            // A negative line makes the sale owe the customer. For example, a credit of 100 gives
            // a line of -100 and a balance due of -100.
            sale.Lines.Add(new SaleLine { Description = "Returned catering", Amount = -credit, AccountId = Income });
            return session.CreateService<ISaleEventService>().InsertItem(sale).Id;
        }

        private static decimal BalanceDue(OpenCompanyFile file, int saleId)
        {
            // Reads the sale through a new context each time, so the balance reflects what is
            // stored.
            return ((SaleEvent)file.Context().CreateService<ISaleEventService>().GetItemById(saleId)).BalanceDue;
        }

        [Fact]
        public void A_refund_of_a_customers_credit_pays_it_out_of_the_bank_and_clears_the_credit_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var sale = CreditOf(file, 100m);
                Assert.Equal(-100m, BalanceDue(file, sale));

                // The sale Id in the EntityInfo starts the refund from that sale, and the refund
                // amount defaults to the whole credit of 100.
                var refund = Controller<PayRefundController>(file, new EntityInfo(null, null, EditMode.Create, sale));
                Assert.Equal(100m, refund.DataRecord.RefundAmount);
                refund.DataRecord.Account = refund.GetAccountByID(Bank);
                // The limit is the credit itself: 100 passes and 100.01 does not.
                Assert.True(refund.IsValidRefundAmount(100m));
                Assert.False(refund.IsValidRefundAmount(100.01m));
                refund.DataRecord.RefundAmount = 60m;
                refund.SaveChanges(new[] { refund.DataRecord });

                file.Reopen();

                // A credit of 100 less a refund of 60 leaves -40 due after reopening.
                Assert.Equal(-40m, BalanceDue(file, sale));
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                // The bank pays out the 60. Receivables, posted -100 by the sale and +60 by the
                // refund, stands at -40.
                Assert.Equal(-60m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(-40m, accounts.Single(a => a.Id == Receivables).CurrentBalance);
                var stored = file.Context().CreateService<IIntPayRefundEventService>().GetAllItems().Single();
                Assert.Equal(Customer, stored.CardId);
                Assert.Equal(60m, stored.Lines.Single().Amount.Value);
                // A new refund on the same sale now defaults to the 40 that remains.
                Assert.Equal(40m, Controller<PayRefundController>(file, new EntityInfo(null, null, EditMode.Create, sale)).DataRecord.RefundAmount);
            }
        }

        [Fact]
        public void A_refund_of_more_than_the_credit_or_of_a_sale_without_credit_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var sale = CreditOf(file, 50m);
                var refund = Controller<PayRefundController>(file, new EntityInfo(null, null, EditMode.Create, sale));
                refund.DataRecord.Account = refund.GetAccountByID(Bank);
                refund.DataRecord.RefundAmount = 70m;
                // 70 is more than the credit of 50, so saving is refused. The next two asserts
                // show that neither the balance nor the refund list changed.
                Assert.Throws<HuxleyUIValidationException>(() => refund.SaveChanges(new[] { refund.DataRecord }));
                Assert.Equal(-50m, BalanceDue(file, sale));
                Assert.Empty(file.Context().CreateService<IIntPayRefundEventService>().GetAllItems());

                var session = file.Context();
                var invoice = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                invoice.CardId = Customer;
                invoice.Lines.Add(new SaleLine { Description = "Catering", Amount = 30m, AccountId = Income });
                var invoiceId = session.CreateService<ISaleEventService>().InsertItem(invoice).Id;
                // A positive 30 invoice gives the customer no credit, so building a refund
                // controller on it throws.
                Assert.ThrowsAny<Exception>(() => Controller<PayRefundController>(file, new EntityInfo(null, null, EditMode.Create, invoiceId)));
            }
        }
    
        [Fact]
        public void Invoices_to_be_e_mailed_go_to_the_outbox_and_are_marked_sent()
        {
            using (var file = new OpenCompanyFile())
            {
                // CreditOf supplies the accounts and the customer, and its credit sale of 10 also
                // exists alongside the invoices added below.
                CreditOf(file, 10m);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The e-mail address is set on the card's address at index 1, and the test later
                // expects it as the row's address.
                database.Table<Card>().Single().Addresses[1] = new Address { Email = "accounts@harbourcafe.example" };
                var session = file.Context();
                // Two invoices of 80 are added, one marked for e-mail and one for printing. The
                // mark is set on the table row after insertion and is saved with the settings
                // below.
                foreach (var delivery in new[] { DocumentAction.Email, DocumentAction.Print })
                {
                    var invoice = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                    invoice.CardId = Customer;
                    invoice.DateOccurred = DateTime.Today;
                    invoice.Lines.Add(new SaleLine { Description = "Catering", Amount = 80m, AccountId = Income });
                    var id = session.CreateService<ISaleEventService>().InsertItem(invoice).Id;
                    database.Table<SaleEvent>().Single(s => s.Id == id).InvoiceDelivery = delivery;
                }
                database.Single<CompanySettings>().DefaultSaleInvoiceEmailSubject = "Your invoice";
                // With the invoice number included, the subject becomes Invoice, the number, a
                // semicolon and the default subject, as asserted later.
                database.Single<CompanySettings>().IncludeInvoiceNumberInEmail = true;
                database.Single<CompanySettings>().DefaultSaleInvoiceEmailBody = "Please find your invoice attached.";
                database.Save();
                var emailed = database.Table<SaleEvent>().First(s => s.InvoiceDelivery == DocumentAction.Email);

                // Loading on the calling thread lets the polling loop below see the list fill.
                using (var invoices = new PrintInvoicesEmailController { LoadDataOnBackgroundWorker = false })
                {
                    invoices.InitializeController(new PrintInvoicesEmailContext(file.Context()), EntityInfo.Empty);
                    invoices.CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ServiceInvoice, "Plain ServiceInvoice");
                    invoices.PrintStatementsFilter.SalesTypesDetailed = SalesTypesDetailed.ServiceInvoice;
                    invoices.SetPrintParametersFilter();
                    UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, invoices.Context.CompanyLicence.DataFileGuid.ToString());
                    // Polls up to 500 times with a 10 ms sleep, about five seconds in all, pumping
                    // messages each time, until the list has rows.
                    for (var i = 0; i < 500 && !(invoices.DataList != null && invoices.DataList.Any()); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    // Only the invoice marked for e-mail is listed; the printed invoice and the
                    // credit sale are not.
                    var row = Assert.Single(invoices.DataList);
                    Assert.Equal(emailed.Id, row.Id);
                    Assert.Equal("accounts@harbourcafe.example", row.GridEmailAddress);
                    Assert.Equal("Invoice " + emailed.InvoiceNumber + "; Your invoice", row.Subject);
                    Assert.Equal("Plain ServiceInvoice", invoices.PrintStatementsFilter.SelectedTemplateDefinition.FormTemplateName);
                    // Only checked rows are expected to be sent, and SendEmailsOld reports
                    // success.
                    row.Checked = true;
                    Assert.True(invoices.SendEmailsOld(new NotificationHelper(invoices.Context)));
                }
                // Exactly one .eml file must appear in the file's Company Outbox folder.
                var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml")));
                Assert.Contains("accounts@harbourcafe.example", sent);
                Assert.Contains("Please find your invoice attached.", sent);

                file.Reopen();
                var sales = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>();
                // After reopening, the e-mailed invoice's mark is cleared to None. The invoice
                // marked for printing was inserted last and keeps its Print mark.
                Assert.Equal(DocumentAction.None, sales.Single(s => s.Id == emailed.Id).InvoiceDelivery);
                Assert.Equal(DocumentAction.Print, sales.Last().InvoiceDelivery);
            }
        }
    }
}
