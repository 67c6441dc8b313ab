/*
 * Runs xUnit tests that drive a company file through the sales services and the sales screens'
 * controllers, checking what they show and what they write. Each test opens its own
 * OpenCompanyFile and seeds it with Setup. It then records invoices through ISaleEventService or
 * adds rows straight to tables, and often calls Reopen so later reads come from stored data. Next
 * it opens a controller through OpenScreen or by hand and checks its DataList, the PDF or .eml
 * files left in the file's "Company Printed" and "Company Outbox" folders, and state read back
 * after another reopen. WaitFor pumps the Windows Forms message loop while a controller's list is
 * still filling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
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
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// xUnit runs tests that share a collection name one at a time, never in parallel with each
    /// other.
    /// </summary>
    [Collection("Company file")]
    public class SalesTests
    {
        /// <summary>
        /// Record ids shared by Setup, Invoice and the assertions. Gst and Customer can both be 1
        /// because they are keys in different tables.
        /// </summary>
        private const int Receivables = 1, Income = 2, GstCollected = 3, Gst = 1, Customer = 1;

        /// <summary>A receivables account linked as such, an income account, a 10% tax code and a customer.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            // The cast assumes the presenter's active file is a CompanyFileDatabase, so Setup can
            // add rows to its tables directly.
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            // Links the receivables account, which is the account the third test expects to hold
            // each invoice's tax-inclusive total.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            // A 10% rate is where the expected figures come from: a 100 line gives a total of 110,
            // with 10 going to GstCollected.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, CollectedAccountId = GstCollected });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            // Saved before returning, so services and Reopen calls made afterwards see the seeded
            // rows.
            database.Save();
            return database;
        }

        /// <summary>
        /// Builds a sale from the service's new-item template with one income line under the GST
        /// code, but does not insert it; each caller inserts it or changes it first. The amount
        /// excludes tax, so 100 is expected to appear as 110.
        /// </summary>
        private static SaleEvent Invoice(IUIContext session, decimal amount, DateTime date)
        {
            var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
            sale.CardId = Customer;
            sale.DateOccurred = date;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Income, TaxCodeId = Gst });
            return sale;
        }

        /// <summary>
        /// Polls at most 500 times with a 10 ms sleep, about five seconds, pumping pending messages
        /// so a controller's background load can post its rows. On timeout it returns silently and
        /// the assertions that follow report the failure.
        /// </summary>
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
            // The using block disposes the company file at the end of the test.
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var session = file.Context();
                session.CreateService<ISaleEventService>().InsertItem(Invoice(session, 100m, DateTime.Today), out _);

                // Reopening makes the register read the invoice from the stored file, not from
                // state left in the session that inserted it.
                file.Reopen();

                using (var register = new SalesRegisterController())
                {
                    register.InitializeController(new SalesRegisterContext(file.Context()), EntityInfo.Empty);
                    // The range from yesterday to today covers the invoice dated today.
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today });
                    // The list is captured once and then watched, because the controller fills
                    // this same collection after the filter is set.
                    var rows = register.DataList;
                    WaitFor(() => rows.Count > 0);
                    var row = (UISaleRegister)rows[0];
                    Assert.Equal("Harbour Cafe", row.CustomerName);
                    // 100 plus 10% GST gives 110. With no payment recorded, the balance due equals
                    // the full amount.
                    Assert.Equal(110m, row.Amount);
                    Assert.Equal(110m, row.BalanceDue);
                    Assert.Equal(SaleRegisterStatus.OpenInvoice, row.Status);

                    var invoices = new SaleInvoiceController();
                    invoices.InitializeController(file.Context(), EntityInfo.Empty);
                    // Filters to today across all customers. The single unpaid invoice should be
                    // open and none should be closed.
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

                    // Switching the list type to quotes and refreshing is expected to empty the
                    // same rows collection, because the only sale is an invoice.
                    register.ListType = SalesRegisterTypes.Quotes;
                    register.SetSearchFilter(new SaleRegisterFilter { FromDate = DateTime.Today, ToDate = DateTime.Today });
                    register.InvokeUIRefresh();
                    WaitFor(() => rows.Count == 0);
                    Assert.Empty(rows);

                    // Switching back to open invoices refills the list, so there is a row to
                    // delete.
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
                // Clearing the customer must make InsertItem throw a validation exception.
                noCustomer.CardId = null;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(noCustomer, out _));
                // A zero-amount invoice is the case the service is expected to refuse as having no
                // lines.
                var noLines = Invoice(file.Context(), 0m, DateTime.Today);
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(noLines, out _));

                // Only this valid invoice posts: 200 plus 10% puts 220 in receivables and 20 in
                // GST collected. The balances are read from the database handle that Setup
                // returned.
                service.InsertItem(Invoice(file.Context(), 200m, DateTime.Today), out _);
                Assert.Equal(220m, database.Table<Account>().Single(a => a.Id == Receivables).CurrentBalance);
                Assert.Equal(20m, database.Table<Account>().Single(a => a.Id == GstCollected).CurrentBalance);
            }
        }
    
        /// <summary>
        /// Creates a controller with its parameterless constructor and initialises it with a
        /// context that UIContextFactory builds for that controller type. It passes
        /// EntityInfo.Empty when no entity info is given. Callers dispose the controller.
        /// </summary>
        private static T OpenScreen<T>(OpenCompanyFile file, EntityInfo entityInfo = null) where T : class, IController, new()
        {
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo ?? EntityInfo.Empty);
            return controller;
        }

        [Fact]
        public void Statements_list_the_customers_owing_and_print_the_ticked_ones()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", Name = "Quay Bakery" });
                var session = file.Context();
                // Dated 40 days back and due 10 days ago, so this invoice is overdue. The second
                // customer's invoice, due in 30 days, is not.
                var pastDue = Invoice(session, 100m, DateTime.Today.AddDays(-40));
                pastDue.DueDate = DateTime.Today.AddDays(-10);
                session.CreateService<ISaleEventService>().InsertItem(pastDue, out _);
                var current = Invoice(session, 50m, DateTime.Today);
                current.CardId = 2;
                current.DueDate = DateTime.Today.AddDays(30);
                session.CreateService<ISaleEventService>().InsertItem(current, out _);
                file.Reopen();

                using (var statements = OpenScreen<PrintStatementsPrintingController>(file))
                {
                    // A newly opened statements screen starts on the brief statement type.
                    Assert.Equal(StatementTypeFilter.Brief, statements.PrintStatementsFilter.StatementType);
                    // A form template must be chosen before printing. The name given here is the
                    // one the PDF is produced from.
                    statements.PrintStatementsFilter.SelectedFormforCheque = new UIFormTemplateDefinition(new FormTemplateDefinition { FormTemplateName = "Plain statement" });
                    // Both customers owe money and are listed in this order, so First() below is
                    // Harbour Cafe with its 100 plus 10% balance of 110.
                    Assert.Equal(new[] { "Harbour Cafe", "Quay Bakery" }, statements.DataList.Select(s => s.Payee));
                    Assert.Equal(110m, statements.DataList.First().BalanceDue);

                    // Changing the statement type re-filters DataList, leaving only the customer
                    // whose invoice is past due.
                    statements.PrintStatementsFilter.StatementType = StatementTypeFilter.OverDue;
                    var overdue = Assert.Single(statements.DataList);
                    Assert.Equal(110m, overdue.Overdue);

                    overdue.Checked = true;
                    // Marks the tab as active before SaveChanges, which prints the ticked
                    // statements.
                    statements.isTabActivated = true;
                    statements.SaveChanges(statements.DataList);
                }

                var printed = Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Printed"), "*.pdf");
                // Exactly one PDF is expected, and its text names the ticked customer by record
                // id.
                Assert.Contains("Record " + Customer, File.ReadAllText(Assert.Single(printed)));
            }
        }

        [Fact]
        public void The_statement_layout_chosen_is_kept_and_custom_lists_are_named()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // A customer custom list at index 0 supplies the label for GetCustomText(1), with
                // a colon added. Position 2 has no list, so its text is empty.
                database.Table<CustomList>().Add(new CustomList { Id = 1, Type = CustomListType.Customer, Index = 0, Name = "Region" });
                database.Save();
                var filter = new UIPrintStatementsFilter { StatementType = StatementTypeFilter.CusomerStatement };
                // The filter travels in the EntityInfo object array, and the controller works on
                // that same object, so its changes are visible through filter.
                using (var layout = OpenScreen<PrintStatementsAdvancedFiltersController>(file, new EntityInfo(null, null, EditMode.Edit, new object[] { filter })))
                {
                    Assert.Equal("Region:", layout.GetCustomText(1));
                    Assert.Equal(string.Empty, layout.GetCustomText(2));

                    // Passing null is expected to return the customer statement layout subcategory
                    // and to set the filter's template to that layout's plain form.
                    Assert.Equal(FormSubCategories.CustomerStatementReportLayout, layout.ResetFormTemplateType(null));
                    Assert.Equal("Plain CustomerStatementReportLayout", filter.SelectedFormforCheque.FormTemplateName);
                    // Saving stores the chosen layout as a user property, which is read back after
                    // the reopen below.
                    layout.SaveChanges(new[] { filter });
                }

                file.Reopen();
                var kept = (IUserPropertyString)file.Context().CreateService<IUserPropertyService>().GetPropertyByName("CustomerStatementReportLayout");
                Assert.Equal("Plain CustomerStatementReportLayout", kept.Value);
            }
        }
    
        [Fact]
        public void Statements_e_mailed_go_to_the_outbox_and_their_text_is_offered_again()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Puts an e-mail address in address slot 1 of the only card, the customer from
                // Setup. The e-mail grid row shows this address.
                database.Table<Card>().Single().Addresses[1] = new Address { Email = "accounts@harbourcafe.example" };
                var session = file.Context();
                session.CreateService<ISaleEventService>().InsertItem(Invoice(session, 80m, DateTime.Today), out _);
                file.Reopen();

                using (var statements = OpenScreen<PrintStatementsEmailController>(file))
                {
                    // A newly opened e-mail statements screen starts on the Customers statement
                    // type.
                    Assert.Equal(StatementTypeFilter.Customers, statements.PrintStatementsFilter.StatementType);
                    // The default form is set and the filter applied before the list loads, and
                    // the loaded list is then awaited.
                    statements.SetDefaultFormForType();
                    statements.SetPrintStatementsFilter();
                    WaitFor(() => statements.DataList != null && statements.DataList.Any());
                    var row = Assert.Single(statements.DataList);
                    Assert.Equal("accounts@harbourcafe.example", row.GridEmailAddress);

                    row.Checked = true;
                    row.Subject = "Your statement";
                    row.Message = "Please find your statement attached.";
                    statements.isTabActivated = true;
                    // Sending writes a single .eml into the outbox that holds the recipient and
                    // the subject.
                    Assert.True(statements.SendEmails(new NotificationHelper(statements.Context)));
                }

                var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml")));
                Assert.Contains("accounts@harbourcafe.example", sent);
                Assert.Contains("Your statement", sent);

                // After a reopen, the subject typed earlier is offered again for the same
                // customer.
                file.Reopen();
                using (var statements = OpenScreen<PrintStatementsEmailController>(file))
                {
                    WaitFor(() => statements.DataList != null && statements.DataList.Any());
                    Assert.Equal("Your statement", Assert.Single(statements.DataList).Subject);
                }
            }
        }
    
        [Fact]
        public void Receipts_to_be_printed_are_listed_for_the_period_and_marked_printed()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Of the three receipts, only this one is both dated today and marked for
                // printing. Receipt 2 is three months old and outside the period, and receipt 3
                // has no print action.
                database.Table<CashReceipt>().Add(new CashReceipt { Id = 1, EventId = "CR000001", DateOccurred = DateTime.Today, CardId = Customer, ReceivedAmount = 55m, ReceiptStatus = DocumentAction.Print });
                database.Table<CashReceipt>().Add(new CashReceipt { Id = 2, EventId = "CR000002", DateOccurred = DateTime.Today.AddMonths(-3), CardId = Customer, ReceivedAmount = 20m, ReceiptStatus = DocumentAction.Print });
                database.Table<CashReceipt>().Add(new CashReceipt { Id = 3, EventId = "CR000003", DateOccurred = DateTime.Today, CardId = Customer, ReceivedAmount = 30m, ReceiptStatus = DocumentAction.None });
                database.Save();

                using (var receipts = OpenScreen<PrintReceiptsPrintingController>(file))
                {
                    // Numbering starts at 1, and no existing receipt number is expected to clash
                    // with it.
                    receipts.PrintReceiptsFilter.StartingReceiptNumber = 1;
                    var receipt = Assert.Single(receipts.DataList);
                    Assert.Equal("CR000001", receipt.ReceiptNumber);
                    Assert.Equal("Harbour Cafe", receipt.Payer);
                    Assert.False(receipts.IsDuplicateReceiptNumber());

                    receipt.Checked = true;
                    // Printing the ticked receipt leaves one PDF and marks the receipt as printed,
                    // so the list is empty after the reopen.
                    receipts.SaveChanges(receipts.DataList);
                }
                Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Printed"), "*.pdf"));

                file.Reopen();
                using (var receipts = OpenScreen<PrintReceiptsPrintingController>(file))
                {
                    Assert.Empty(receipts.DataList);
                }
            }
        }
    
        [Fact]
        public void The_back_order_list_shows_the_items_short_and_keeps_the_choice_made_for_each()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // The items that are short are passed in, with the starting action, through
                // EntityInfo's object array.
                var shortItems = new List<IBackOrderListSummary> { new BackOrderListSummary { ItemId = 1, ItemName = "Flat white", Quantity = 4m } };
                using (var backOrders = OpenScreen<BackOrderListController>(file, new EntityInfo(null, null, EditMode.Edit, new object[] { BackOrderListAction.BackOrder, shortItems })))
                {
                    var row = Assert.Single(backOrders.DataList);
                    Assert.Equal("Flat white", row.ItemName);
                    row.Action = BackOrderListAction.Buy;
                    // Multi-location is expected to be off for this file.
                    Assert.False(backOrders.UseMultiLocation);
                }
                Assert.Equal(BackOrderListAction.Buy, shortItems[0].Action);
            }
        }
    
        [Fact]
        public void Invoices_to_be_printed_are_listed_and_printing_marks_them_printed_but_labels_do_not()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var session = file.Context();
                session.CreateService<ISaleEventService>().InsertItem(Invoice(session, 100m, DateTime.Today), out _);
                file.Reopen();

                using (var invoices = OpenScreen<PrintInvoicesPrintingController>(file))
                {
                    // A newly opened invoice printing screen defaults to invoices.
                    Assert.Equal(SalesTypesDetailed.Invoice, invoices.PrintStatementsFilter.SalesTypesDetailed);
                    // After switching to item labels, the template is reset and the filter
                    // re-applied. A plain label template is selected and the form template is
                    // cleared.
                    invoices.PrintStatementsFilter.SalesTypesDetailed = SalesTypesDetailed.ItemLabel;
                    invoices.ResetFormTemplateType();
                    invoices.SetPrintParametersFilter();
                    Assert.Equal("Plain LabelType1", invoices.PrintStatementsFilter.SelectedLabelTemplateDefinition.FormTemplateName);
                    Assert.Null(invoices.PrintStatementsFilter.SelectedTemplateDefinition);
                    Assert.Single(invoices.DataList).Checked = true;
                    // Printing labels produces a PDF but does not mark the invoice as printed, so
                    // it stays in the list.
                    invoices.SaveChanges(invoices.DataList);
                    Assert.Single(invoices.DataList);

                    // Switching back to invoices lists the same sale with its tax-inclusive 110,
                    // and printing it does mark it printed.
                    invoices.PrintStatementsFilter.SalesTypesDetailed = SalesTypesDetailed.Invoice;
                    invoices.ResetFormTemplateType();
                    invoices.SetPrintParametersFilter();
                    var invoice = Assert.Single(invoices.DataList);
                    Assert.Equal("Harbour Cafe", invoice.CustomerName);
                    Assert.Equal(110m, invoice.Amount);
                    invoice.Checked = true;
                    invoices.SaveChanges(invoices.DataList);
                }
                // Two PDFs are expected, one for the labels and one for the invoice.
                Assert.Equal(2, Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Printed"), "*.pdf").Length);

                file.Reopen();
                using (var invoices = OpenScreen<PrintInvoicesPrintingController>(file))
                {
                    // After a reopen the type is back to its invoice default, and no unprinted
                    // invoices remain.
                    Assert.Equal(SalesTypesDetailed.Invoice, invoices.PrintStatementsFilter.SalesTypesDetailed);
                    Assert.Empty(invoices.DataList);
                }
            }
        }
    
        [Fact]
        public void Payment_schedule_feedback_needs_both_ratings_and_is_asked_only_of_online_files()
        {
            using (var file = new OpenCompanyFile())
            {
                // No Setup is run, because feedback needs no accounts or customers.
                using (var feedback = OpenScreen<PaymentScheduleFeedbackController>(file, new EntityInfo(null, null, EditMode.New)))
                {
                    feedback.DataRecord.EaseOfUseScore = 4;
                    // With only the ease-of-use score given, validation fails with the message
                    // checked below. Adding the functionality score makes it pass.
                    Assert.False(feedback.ValidateFeedback(out var message));
                    Assert.Equal("Please answer both rating questions before submitting.", message);
                    feedback.DataRecord.FunctionalityScore = 5;
                    Assert.True(feedback.ValidateFeedback(out _));
                }

                // For the file opened by OpenCompanyFile, recording a part-payment e-mail is
                // expected to return 0 and claiming the feedback prompt to fail.
                var store = new PaymentScheduleFeedbackStateStore(file.Context());
                Assert.Equal(0, store.RecordPartPaymentEmailSent());
                Assert.False(store.TryClaimPaymentScheduleFeedbackPrompt());
            }
        }
    
        [Fact]
        public void Receipts_to_be_e_mailed_go_to_the_outbox_and_are_marked_sent()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Card>().Single().Addresses[1] = new Address { Email = "accounts@harbourcafe.example" };
                database.Table<CashReceipt>().Add(new CashReceipt { Id = 1, EventId = "CR000001", DateOccurred = DateTime.Today, CardId = Customer, ReceivedAmount = 55m, ReceiptStatus = DocumentAction.Email });
                database.Save();

                using (var receipts = new PrintReceiptsEmailController())
                {
                    // Built by hand because the receipt context's IsPrintReceiptContext flag must
                    // be false for this screen to list receipts marked for e-mailing.
                    receipts.InitializeController(new PrintReceiptContext(file.Context()) { IsPrintReceiptContext = false }, EntityInfo.Empty);
                    WaitFor(() => receipts.DataList != null && receipts.DataList.Any());
                    var receipt = Assert.Single(receipts.DataList);
                    Assert.Equal("accounts@harbourcafe.example", receipt.GridEmailAddress);
                    // The subject begins with the receipt's event id.
                    Assert.StartsWith("Receipt CR000001", receipt.Subject);
                    receipt.Checked = true;
                    Assert.True(receipts.SendEmails());
                }
                var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml")));
                Assert.Contains("accounts@harbourcafe.example", sent);

                file.Reopen();
                // Read straight from the database after the reopen: sending resets the receipt's
                // action to None, so it is not offered again.
                Assert.Equal(DocumentAction.None, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CashReceipt>().Single().ReceiptStatus);
            }
        }
    }
}
