/*
 * Checks e-mailing sales documents and turning due recurring sales into records. Setup puts the
 * failing alert in place and adds customer card 1, leaving the caller to add more rows and save.
 * OpenEmail builds the sales e-mail screen from an info object that carries the form, the card,
 * the document number, the saved sale and any custom text. The tests then read the subject, amount
 * and resource type the screen derives, and send to a folder outbox. RecurringSale writes a
 * schedule, a template and the action joining them under one Id, and RecurringSales opens the
 * recurring list through the To Do List so it works in that list's context.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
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
            // Message boxes go to the FailingAlert from SaleEntryTests instead of a real window.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            // Not saved here: callers that need the rows stored save them themselves.
            database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            return database;
        }

        private static SendEmailController OpenEmail(OpenCompanyFile file, FormInvoiceStatus status, object sale, string number, CustomEmailContent content = null)
        {
            // One print parameter for a service invoice of the given status, with card 1, the
            // document number and the record itself passed on.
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
                // The subject, body and number flag are set on the company settings, so the
                // default subject becomes the order number followed by the subject.
                database.Single<CompanySettings>().DefaultSaleOrderEmailSubject = "Your order";
                database.Single<CompanySettings>().DefaultSaleOrderEmailBody = "Your order is attached.";
                database.Single<CompanySettings>().IncludeInvoiceOrderNumberInEmail = true;
                database.Save();
                // Reopened so the order is read back as stored before the e-mail screen sees it.
                file.Reopen();
                var order = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleOrder>().Single();

                var email = OpenEmail(file, FormInvoiceStatus.Order, order, order.InvoiceNumber);
                Assert.Equal("Harbour Cafe", email.EmailCard.Name);
                Assert.Equal(SalesStatus.Order, email.SalesStatus);
                Assert.Equal(EmailResourceType.SalesOrder, email.GetEmailResourceType());
                // Formatted as currency with two places in the current culture.
                Assert.Equal(110m.ToString("C2"), email.FormattedAmount);
                Assert.Equal("Order 00000007; Your order", email.DefaultSubject);
                Assert.Equal("Plain Service", email.SelectedForm.FormTemplateName);

                string shown = null;
                // The first callback keeps the validation message and the second clears it, so the
                // test can see what would have been shown.
                email.SetupForAddressValidation(m => shown = m, () => shown = null, _ => { });
                // An empty address is refused with the empty-address message.
                Assert.False(email.SendEmail("", email.DefaultSubject, email.DefaultMessage));
                Assert.Equal(Languages.CardEmail_EmailAddressEmpty, shown);
                // In a list of addresses, one bad entry refuses the whole send, and the message
                // names that entry.
                Assert.False(email.SendEmail("accounts@harbourcafe.example;nobody", email.DefaultSubject, email.DefaultMessage));
                Assert.Contains("'nobody' is not a valid email address", shown);
                var outbox = Path.Combine(file.Folder, "Company Outbox");
                // Refused sends write nothing to the outbox folder.
                Assert.False(Directory.Exists(outbox) && Directory.GetFiles(outbox).Any());

                Assert.True(email.SendEmail("accounts@harbourcafe.example", email.DefaultSubject, email.DefaultMessage));
                Assert.Null(shown);
                // Assert.Single also proves that exactly one .eml file was written.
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
                // A quote in a foreign currency at a rate of 0.5, with a line of 100 and 10 of
                // tax.
                var quote = new SaleQuote { Id = 1, CardId = 1, InvoiceNumber = "Q7", ForeignCurrencyId = 2, CurrencyExchangeRate = 0.5m, Lines = { new SaleLine { Amount = 100m, TaxAmount = 10m } } };
                var content = new CustomEmailContent { Subject = "Quote for the wedding", Message = "Prices as discussed." };

                var email = OpenEmail(file, FormInvoiceStatus.Quote, quote, "Q7", content);
                Assert.Equal(SalesStatus.Quote, email.SalesStatus);
                Assert.True(email.IsForeignCurrencyTransaction);
                // 220 is 110 over the 0.5 rate, shown as a plain number with no currency sign.
                Assert.Equal(220m.ToString("N2"), email.FormattedAmount);
                // The custom content replaces the default subject and message.
                Assert.Equal("Quote for the wedding", email.DefaultSubject);
                Assert.Equal("Prices as discussed.", email.DefaultMessage);
                Assert.Equal(EmailResourceType.SalesQuote, email.GetEmailResourceType());
            }
        }
    
        private static void RecurringSale(CompanyFileDatabase database, int id, string name, object sale, TemplateType type, DateTime due)
        {
            // Each recurring sale uses one Id for its schedule, its template and its action, and
            // the action's fields tie the three together.
            database.Table<PeriodicSchedule>().Add(new PeriodicSchedule { Id = id, Name = name, NextDueDate = due, Frequency = ScheduleFrequency.Monthly });
            // Order templates go in the order template table; any other type goes in the sale
            // event template table.
            if (type == TemplateType.SaleOrderSubTransaction)
            {
                database.Table<SaleOrderTemplate>().Add(new SaleOrderTemplate { Id = id, Event = sale });
            }
            else
            {
                database.Table<SaleEventTemplate>().Add(new SaleEventTemplate { Id = id, Event = sale });
            }
            database.Table<CreateFromTemplateAction>().Add(new CreateFromTemplateAction { Id = id, ScheduleId = id, TemplateId = id, TemplateType = type });
        }

        private static RecurringSalesListController RecurringSales(OpenCompanyFile file)
        {
            var toDo = file.Open<ToDoListController>(UIViewType.ToDoList);
            // Switching the To Do List to recurring transactions sets the context the list is then
            // initialised with.
            toDo.SetCurrentContextToDoContainerType(ToDoContainerType.RecurringTransactions);
            // Background loading is off, so DataList is already filled when initialisation
            // returns.
            var list = new RecurringSalesListController { LoadDataOnBackgroundWorker = false };
            list.InitializeController(toDo.Context, EntityInfo.Empty);
            return list;
        }

        [Fact]
        public void A_due_recurring_invoice_ticked_on_the_to_do_list_is_recorded_on_the_date_chosen_with_its_layout_and_own_e_mail_text()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = 1 });
                // Due two days ago, so it is listed; the order added next is due in five days, so
                // it isn't.
                RecurringSale(database, 1, "Monthly catering", new SaleEvent { CardId = 1, LayoutType = LayoutType.Professional, Lines = { new SaleLine { Description = "Catering", Amount = 80m, AccountId = 2 } } }, TemplateType.SaleInvoiceSubTransaction, DateTime.Today.AddDays(-2));
                RecurringSale(database, 2, "Next order", new SaleOrder { CardId = 1, Lines = { new SaleLine { Description = "Catering", Amount = 50m, AccountId = 2 } } }, TemplateType.SaleOrderSubTransaction, DateTime.Today.AddDays(5));
                // The custom text is tied to sale 1 as an invoice e-mail.
                database.Table<CustomEmailContent>().Add(new CustomEmailContent { Id = 1, EmailType = EmailType.Invoice, SaleId = 1, Subject = "Catering this month", Message = "Thanks again." });
                database.Save();
                file.Reopen();

                using (var list = RecurringSales(file))
                {
                    // Single proves the order that is not yet due is left out.
                    var row = list.DataList.Single();
                    Assert.Equal("Monthly catering", row.Name);
                    row.Checked = true;
                    // Recorded on today's date, not on the schedule's due date two days back.
                    list.SelectedTransactionDate = DateTime.Today;
                    list.SaveChanges(new[] { row });

                    // The created event is set as the last one before the saved values below are
                    // read.
                    list.LastEventCreated = list.CreatedEvents.Single();
                    Assert.Equal(new[] { 1 }, list.ProcessRecurringScheduleIds);
                    Assert.Equal(1, list.SavedCardId);
                    Assert.Equal(LayoutType.Professional, list.SavedLayoutType);
                    Assert.Equal(FormInvoiceStatus.Invoice, list.FormInvoiceStatus);
                    // The custom subject is found by the saved event's Id.
                    Assert.Equal("Catering this month", list.CustomEmailContents[list.SavedEventId].Subject);
                    Assert.Equal("Harbour Cafe", list.GetCustomer(list.SavedCardId).Name);
                    // Choosing e-mail here is what the reopened record later shows as its
                    // delivery.
                    list.SetDocumentAction(DocumentAction.Email, list.SavedId);
                }

                file.Reopen();
                var recorded = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single();
                Assert.Equal(DateTime.Today, recorded.DateOccurred);
                // 80, the amount of the template's one line.
                Assert.Equal(80m, recorded.TotalAmount);
                Assert.Equal(DocumentAction.Email, recorded.InvoiceDelivery);
                // The next due date is a month after today, the date the sale was recorded; a
                // month after the old due date two days back would fail this check.
                Assert.Equal(DateTime.Today.AddMonths(1), ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PeriodicSchedule>().Single(s => s.Id == 1).NextDueDate);
                using (var list = RecurringSales(file))
                {
                    // Once recorded and moved on, the schedule is no longer due, so the list is
                    // empty.
                    Assert.Empty(list.DataList);
                    Assert.False(list.ShouldShowSecureInvoicingMessageBox());
                }
            }
        }
}
}
