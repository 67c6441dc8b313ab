/*
 * Exercises the purchases side of a company file end to end, through entity services and screen
 * controllers rather than through forms. Each test opens a fresh file, seeds it through Setup, and
 * creates bills and orders with the purchase services. Many tests then call Reopen and fetch the
 * database again, so the assertions read what was persisted rather than objects still in memory.
 * Register and list screens fill their DataList asynchronously, so the tests pump the message loop
 * through WaitFor before they read rows. Screens come from OpenScreen, with any arguments passed
 * through the EntityInfo object array.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Common.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Reimburse;
using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Context.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Purchases;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// The collection attribute puts every test in this class in one xUnit collection, so none of
    /// them runs in parallel with another test of that collection.
    /// </summary>
    [Collection("Company file")]
    public class PurchasesTests
    {
        /// <summary>
        /// These are record ids shared by Setup and the tests. Gst, Supplier and Widget all equal 1
        /// because they are ids in different tables, not one record.
        /// </summary>
        private const int Payables = 1, Expense = 2, GstPaid = 3, Inventory = 4, Gst = 1, Supplier = 1, Widget = 1;

        /// <summary>A payables account linked as such, expense and inventory accounts, a 10% tax code, a supplier and an item.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            // The presenter's active company file is cast to the concrete database so that tables
            // can be seeded directly.
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = GstPaid, AccountType = AccountType.Liability, AccountNumber = "2330", Name = "GST Paid" });
            database.Table<Account>().Add(new Account { Id = Inventory, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
            // Links the payables account as the AccountsPayable default. The refusal test clears
            // this link to show that a bill cannot be recorded without it.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            // The rate of 10 gives the tax sums the tests assert: a 100 line carries 10 tax, so
            // the bill totals 110.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, PaidAccountId = GstPaid });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget" });
            // Saving persists the seed rows so that a later Reopen still finds them.
            database.Save();
            return database;
        }

        /// <summary>
        /// Builds an unsaved bill for the seeded supplier with one expense line taxed at the 10%
        /// code. GetNewItem is used so that the service fills the bill's defaults. Callers may
        /// change the bill before passing it to InsertItem.
        /// </summary>
        private static PurchaseEvent Bill(IUIContext session, decimal amount)
        {
            var bill = (PurchaseEvent)session.CreateService<IIntPurchaseEventService>().GetNewItem();
            bill.CardId = Supplier;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Expense, TaxCodeId = Gst });
            return bill;
        }

        /// <summary>
        /// Creates a controller and initialises it. If no context is given, one is built for the
        /// controller type from a new file context. If no entity info is given, EntityInfo.Empty is
        /// used.
        /// </summary>
        private static T OpenScreen<T>(OpenCompanyFile file, IUIContext context = null, EntityInfo entityInfo = null) where T : class, IController, new()
        {
            var controller = new T();
            controller.InitializeController(context ?? UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo ?? EntityInfo.Empty);
            return controller;
        }

        /// <summary>
        /// Polls the condition about every 10 ms, up to 500 times, which is roughly five seconds.
        /// DoEvents lets queued UI work, such as a background list load, finish on this thread. On
        /// timeout it returns quietly, so the assertion that follows is the one that fails.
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
        public void A_recorded_bill_posts_to_payables_and_shows_in_the_purchases_register_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                var bill = Bill(session, 100m);
                // Adds a stocked line of 4 × 5 = 20 posted to inventory, so the bill nets 120
                // before tax.
                bill.Lines.Add(new PurchaseLine { ItemId = Widget, Quantity = 4, UnitPrice = 5m, AccountId = Inventory, TaxCodeId = Gst });
                // InsertItem both stores the bill and posts it. The balances below come from this
                // call alone.
                session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);

                file.Reopen();
                // The database reference taken before Reopen is replaced, so the assertions read
                // the reopened file.
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Payables holds 100 + 20 + 12 tax = 132.
                Assert.Equal(132m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
                Assert.Equal(100m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);
                Assert.Equal(20m, database.Table<Account>().Single(a => a.Id == Inventory).CurrentBalance);
                // The tax is 10 on the freight line plus 2 on the 20 inventory line. It is posted
                // to the liability account as -12.
                Assert.Equal(-12m, database.Table<Account>().Single(a => a.Id == GstPaid).CurrentBalance);
                Assert.Equal(132m, database.Table<CardRegister>().Single(r => r.CardId == Supplier).Amount);
                // Only the item line creates a stock movement. Its quantity and value are 4 and
                // 20.
                var movement = database.Table<ItemMovement>().Single();
                Assert.Equal(4d, movement.Quantity);
                Assert.Equal(20m, movement.Amount);

                using (var register = OpenScreen<PurchaseBillController>(file, new PurchaseRegisterContext(file.Context())))
                {
                    // The list type must be set before SetSearchFilter, which starts the load that
                    // fills DataList.
                    register.ListType = PurchaseRegisterTypes.Bills;
                    register.SetSearchFilter(new PurchaseRegisterFilter());
                    var rows = register.DataList;
                    // The rows collection is captured once and filled later, so its count is
                    // polled.
                    WaitFor(() => rows.Count > 0);
                    var row = (UIPurchaseRegister)rows[0];
                    Assert.Equal("Dockside Supplies", row.SupplierName);
                    Assert.Equal(132m, row.Amount);
                    Assert.Equal(132m, row.BalanceDue);
                    Assert.Equal("Bill", row.PurchaseType);
                    // The first bill's number is padded to eight digits.
                    Assert.Equal("00000001", row.PurchaseNumber);
                }
            }
        }

        [Fact]
        public void The_register_lists_only_the_chosen_kind_and_a_bill_with_payments_is_not_deleted()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                session.CreateService<IIntPurchaseEventService>().InsertItem(Bill(session, 50m), out _);
                var order = (PurchaseOrder)session.CreateService<IIntPurchaseOrderService>().GetNewItem();
                order.CardId = Supplier;
                order.Lines.Add(new PurchaseLine { Amount = 80m, AccountId = Expense });
                session.CreateService<IIntPurchaseOrderService>().InsertItem(order, out _);
                // Only the bill posts: 50 plus 5 tax is 55. The order for 80 leaves payables
                // unchanged.
                Assert.Equal(55m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);

                using (var register = OpenScreen<PurchaseBillController>(file, new PurchaseRegisterContext(file.Context())))
                {
                    register.ListType = PurchaseRegisterTypes.Orders;
                    register.SetSearchFilter(new PurchaseRegisterFilter());
                    var rows = register.DataList;
                    WaitFor(() => rows.Count > 0);
                    // The order line has no tax code, so its amount stays 80.
                    Assert.Equal(80m, ((UIPurchaseRegister)Assert.Single(rows)).Amount);

                    register.ListType = PurchaseRegisterTypes.BillsPaid;
                    register.SetSearchFilter(new PurchaseRegisterFilter());
                    // After the type changes, InvokeUIRefresh reloads the same rows collection.
                    // The earlier reference therefore sees the new contents.
                    register.InvokeUIRefresh();
                    WaitFor(() => rows.Count == 0);
                    Assert.Empty(rows);

                    register.ListType = PurchaseRegisterTypes.Bills;
                    register.SetSearchFilter(new PurchaseRegisterFilter());
                    register.InvokeUIRefresh();
                    WaitFor(() => rows.Count > 0);
                    var row = (UIPurchaseRegister)Assert.Single(rows);
                    // AmountPaid is changed on the stored row without Save, so the delete reads
                    // the changed value.
                    database.Table<PurchaseEvent>().Single().AmountPaid = 10m;
                    Assert.Equal(ValidationCodes.FormattingFail, register.DeleteItem(row));
                    Assert.Single(database.Table<PurchaseEvent>());

                    // With the paid amount back at zero, the delete goes ahead and reverses the
                    // posting, taking payables back to 0.
                    database.Table<PurchaseEvent>().Single().AmountPaid = 0m;
                    Assert.Equal(ValidationCodes.FormattingFail, register.DeleteItem(row));
                    Assert.Empty(database.Table<PurchaseEvent>());
                    Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);

                    // A negative bill is a supplier debit. It is dated a year back, yet the
                    // Refunds list with a default filter still shows it.
                    var debit = Bill(session, -30m);
                    debit.DateOccurred = DateTime.Today.AddYears(-1);
                    session.CreateService<IIntPurchaseEventService>().InsertItem(debit, out _);
                    register.ListType = PurchaseRegisterTypes.Refunds;
                    register.SetSearchFilter(new PurchaseRegisterFilter());
                    register.InvokeUIRefresh();
                    // The wait also checks for a negative amount, so it ends only once the refunds
                    // load has replaced the earlier contents.
                    WaitFor(() => rows.Count > 0 && ((UIPurchaseRegister)rows[0]).Amount < 0);
                    // The balance due is -30 plus -3 tax, which is -33.
                    Assert.Equal(-33m, ((UIPurchaseRegister)Assert.Single(rows)).BalanceDue);
                }
            }
        }

        [Fact]
        public void A_bill_is_refused_without_a_supplier_lines_or_a_linked_payables_account()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var service = file.Context().CreateService<IIntPurchaseEventService>();

                var noSupplier = Bill(file.Context(), 100m);
                // Each of the three refusals throws before anything is stored, as the two
                // assertions at the end confirm.
                noSupplier.CardId = null;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(noSupplier, out _));
                // A bill whose only line is zero counts as having no lines.
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(Bill(file.Context(), 0m), out _));

                // Removing every default account unlinks payables, and a bill with a supplier and
                // a line is then refused.
                database.Table<DefaultAccount>().Clear();
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(Bill(file.Context(), 100m), out _));
                Assert.Empty(database.Table<PurchaseEvent>());
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);
            }
        }

        [Fact]
        public void A_payment_method_entered_is_listed_after_reopening_and_a_duplicate_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                // In New mode the first argument in the array seeds the description.
                // InvokeInjectDataRecord applies it to DataRecord.
                using (var method = OpenScreen<PaymentMethodController>(file, entityInfo: new EntityInfo(null, null, EditMode.New, new object[] { "Bank cheque" })))
                {
                    method.InvokeInjectDataRecord(method.DataRecord);
                    Assert.Equal("Bank cheque", method.DataRecord.Description);
                    method.DataRecord.MethodType = PaymentType.Cheque;
                    // The payment type is set before saving so that the list after reopening can
                    // show it.
                    method.SaveChanges(new[] { method.DataRecord });
                }
                using (var shipping = OpenScreen<ShippingMethodController>(file, entityInfo: new EntityInfo(null, null, EditMode.New)))
                {
                    shipping.DataRecord.Description = "Courier";
                    shipping.SaveChanges(new[] { shipping.DataRecord });
                }

                file.Reopen();

                using (var list = OpenScreen<PaymentMethodListController>(file))
                {
                    var rows = list.DataList;
                    WaitFor(() => rows.Count > 0);
                    var row = (UIPaymentMethodSummary)Assert.Single(rows);
                    Assert.Equal("Bank cheque", row.Description);
                    Assert.Equal(PaymentType.Cheque, row.MethodType);
                }
                using (var list = OpenScreen<ShippingMethodListController>(file))
                {
                    var rows = list.DataList;
                    WaitFor(() => rows.Count > 0);
                    Assert.Equal("Courier", ((UIShippingMethodSummary)Assert.Single(rows)).Description);
                }
                using (var duplicate = OpenScreen<PaymentMethodController>(file, entityInfo: new EntityInfo(null, null, EditMode.New)))
                {
                    // This differs from the saved description only in case, and the save still
                    // throws. The check after the block confirms only one method was stored.
                    duplicate.DataRecord.Description = "bank cheque";
                    Assert.ThrowsAny<Exception>(() => duplicate.SaveChanges(new[] { duplicate.DataRecord }));
                }
                Assert.Single(file.Context().CreateService<IPaymentMethodService>().GetAllItems());
            }
        }

        [Fact]
        public void Payments_to_suppliers_of_the_year_are_reviewed_and_the_changed_ticks_are_kept()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                var inYear = Bill(session, 100m);
                // Of the two bills and the cash payment, the year 2020 passed to the review screen
                // takes in the payment dated the day after the earlier bill, but not that bill.
                // The review therefore lists two rows.
                inYear.DateOccurred = new DateTime(2020, 3, 1);
                session.CreateService<IIntPurchaseEventService>().InsertItem(inYear, out _);
                var lastYear = Bill(session, 40m);
                lastYear.DateOccurred = new DateTime(2019, 6, 30);
                session.CreateService<IIntPurchaseEventService>().InsertItem(lastYear, out _);
                // The payment is added straight to the table already ticked for reporting. The new
                // bills are not ticked.
                database.Table<CashPayment>().Add(new CashPayment { Id = 1, EventId = "CHQ1", CardId = Supplier, DateOccurred = new DateTime(2019, 7, 1), PaidAmount = 30m, TaxablePaymentsReporting = true });
                database.Save();

                using (var review = OpenScreen<ReviewReportableTransactionsController>(file, entityInfo: new EntityInfo(null, null, EditMode.Edit, new object[] { 2020 })))
                {
                    Assert.Equal(2, review.DataList.Count);
                    // The earlier-dated payment comes first, ticked. The in-year bill comes
                    // second, unticked.
                    Assert.Equal(new[] { true, false }, review.DataList.Select(r => r.Checked));
                    // Swapping the ticks and saving should store false on the payment and true on
                    // the in-year bill. The bill outside the year keeps false.
                    review.DataList[1].Checked = true;
                    review.DataList[0].Checked = false;
                    review.SaveChanges(review.DataList);
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.False(database.Table<CashPayment>().Single().TaxablePaymentsReporting);
                // Ordering by id puts the in-year bill first, because it was inserted first.
                Assert.Equal(new[] { true, false }, database.Table<PurchaseEvent>().OrderBy(p => p.Id).Select(p => p.TaxablePaymentsReporting));

                using (var review = OpenScreen<ReviewReportableTransactionsController>(file, entityInfo: new EntityInfo(null, null, EditMode.Edit, new object[] { 2020 })))
                {
                    // Setting the option to Reportable narrows DataList to the ticked rows, which
                    // leaves only the in-year bill.
                    review.ReportableTransactionsFilter.Option = ReportableTransactionOptions.Reportable;
                    var reported = Assert.Single(review.DataList);
                    Assert.Equal(ReportableTransactionType.Bill, reported.TransactionType);
                    // The reported amount includes tax: 100 plus 10.
                    Assert.Equal(110m, reported.Amount);
                }
            }
        }

        [Fact]
        public void A_new_markup_takes_the_settings_passed_to_it()
        {
            using (var file = new OpenCompanyFile())
            {
                var previous = new UIMarkup { CalculationMethod = CalculationMethod.Percent, Percent = 15m, PriceEndIn = 0.95m, RoundingDirection = RoundingDirection.Up };
                // The first argument sets SelectedItemsParam, and the second is a markup whose
                // percent, ending and rounding are copied into the new record.
                using (var markup = OpenScreen<MarkupController>(file, entityInfo: new EntityInfo(null, null, EditMode.New, new object[] { true, previous })))
                {
                    markup.InvokeInjectDataRecord(markup.DataRecord);
                    Assert.True(markup.SelectedItemsParam);
                    Assert.Equal(15m, markup.DataRecord.Percent);
                    Assert.Equal(0.95m, markup.DataRecord.PriceEndIn);
                    Assert.Equal(RoundingDirection.Up, markup.DataRecord.RoundingDirection);
                    // The rounding direction list offers three choices.
                    Assert.Equal(3, markup.GetRoundingDirectionList().Count);
                }
            }
        }

        [Fact]
        public void A_historical_purchase_is_owed_to_the_supplier_without_posting_and_must_predate_the_conversion()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // ConvertDate is read from the seeded settings and sets the limit that historical
                // entries must stay before.
                var convertDate = database.Single<CompanySettings>().ConvertDate;
                // The supplier's credit terms are changed in memory, and the new historical
                // purchase picks them up when it is injected.
                database.Table<Card>().Single().BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue = 14;
                using (var historical = OpenScreen<HistoricalPurchaseController>(file, entityInfo: new EntityInfo(null, null, EditMode.New, new object[] { Supplier })))
                {
                    historical.InvokeInjectDataRecord(historical.DataRecord);
                    // The default date is the day before conversion.
                    Assert.Equal(convertDate.AddDays(-1), historical.DataRecord.DateOccurred);
                    Assert.Equal(14, historical.DataRecord.CreditTerms.NumberOfDaysForBalanceDue);
                    historical.DataRecord.TotalAmount = 250m;
                    historical.DataRecord.SupplierInvoiceNumber = "INV-9";
                    historical.SaveChanges(new[] { historical.DataRecord });
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var bill = database.Table<PurchaseEvent>().Single();
                Assert.True(bill.IsHistorical);
                Assert.Equal(250m, bill.BalanceDue);
                // Recording a historical purchase only creates an amount owed. Every account
                // balance stays zero.
                Assert.All(database.Table<Account>(), a => Assert.Equal(0m, a.CurrentBalance));
                using (var register = OpenScreen<PurchaseBillController>(file, new PurchaseRegisterContext(file.Context())))
                {
                    register.ListType = PurchaseRegisterTypes.Bills;
                    // The date range runs from a month before conversion up to the conversion
                    // date, so it covers the default date of the day before.
                    register.SetSearchFilter(new PurchaseRegisterFilter { FromDate = convertDate.AddMonths(-1), ToDate = convertDate });
                    var rows = register.DataList;
                    WaitFor(() => rows.Count > 0);
                    Assert.Equal(250m, ((UIPurchaseRegister)Assert.Single(rows)).BalanceDue);
                }

                var late = (PurchaseEvent)file.Context().CreateService<IIntPurchaseEventService>().GetNewItem();
                late.IsHistorical = true;
                late.CardId = Supplier;
                late.TotalAmount = 10m;
                // A date equal to the conversion date is refused, so a historical purchase must be
                // dated strictly earlier.
                late.DateOccurred = convertDate;
                Assert.Throws<HuxleyValidationException>(() => file.Context().CreateService<IIntPurchaseEventService>().InsertItem(late, out _));
            }
        }

        [Fact]
        public void A_historical_sale_is_owed_by_the_customer_without_posting()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // The customer card gets id 2 and is passed as the screen argument below.
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                using (var historical = OpenScreen<HistoricalSaleController>(file, entityInfo: new EntityInfo(null, null, EditMode.New, new object[] { 2 })))
                {
                    historical.InvokeInjectDataRecord(historical.DataRecord);
                    // A new historical sale comes with a default memo.
                    Assert.Equal("Pre-conversion sale", historical.DataRecord.Memo);
                    historical.DataRecord.TotalAmount = 80m;
                    historical.SaveChanges(new[] { historical.DataRecord });
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var invoice = database.Table<SaleEvent>().Single();
                Assert.True(invoice.IsHistorical);
                Assert.Equal(80m, invoice.BalanceDue);
                Assert.Equal(2, invoice.CardId);
                // No card register entry is made for the historical sale, in the same way that no
                // accounts are posted.
                Assert.Empty(database.Table<CardRegister>());
                // Opening the stored invoice by id in Edit mode reloads its card details.
                using (var reopened = OpenScreen<HistoricalSaleController>(file, entityInfo: new EntityInfo(null, invoice.Id, EditMode.Edit)))
                {
                    reopened.InvokeInjectDataRecord(reopened.DataRecord);
                    Assert.Equal("Harbour Cafe", reopened.DataRecord.Card.CardName);
                }
            }
        }

        [Fact]
        public void The_taxable_payments_report_totals_the_reported_payments_of_each_supplier_for_the_year()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Single<CompanySettings>().CompanyName = "Quayside Builders";
                database.Table<Card>().Single().Abn = "12 345 678 901";
                var session = file.Context();
                foreach (var amount in new[] { 100m, 50m })
                {
                    var bill = Bill(session, amount);
                    bill.DateOccurred = new DateTime(2020, 3, 1);
                    // Only these two bills are marked for taxable payments reporting. The 70 bill
                    // below is not, and stays out of the report.
                    bill.TaxablePaymentsReporting = true;
                    session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);
                }
                var unreported = Bill(session, 70m);
                unreported.DateOccurred = new DateTime(2020, 3, 1);
                session.CreateService<IIntPurchaseEventService>().InsertItem(unreported, out _);

                using (var report = OpenScreen<PrintTaxablePaymentController>(file, entityInfo: new EntityInfo(null, null, EditMode.New)))
                {
                    // The company information must be set before generating, because the first
                    // line carries the company name.
                    report.SetDefaultCompanyInformation();
                    report.SetFinancialYear(2020);
                    var lines = report.GenerateATOFileContent().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Contains("\"Quayside Builders\"", lines[0]);
                    // The supplier's payee line sums the two reported bills: 150 plus 10% is
                    // 165.00 gross, with 15.00 tax. The field between the name and the gross
                    // amount is empty.
                    Assert.Equal("\"PAYEE\",\"12 345 678 901\",\"Dockside Supplies\",\"\",\"165.00\",\"15.00\"", lines[1]);
                    // The TOTAL line gives the number of payee lines, not an amount.
                    Assert.Equal("\"TOTAL\",\"1\"", lines[2]);

                    report.SetFinancialYear(2021);
                    // For a year with no reported payments, the TOTAL line follows the header
                    // directly and shows 0.
                    Assert.Equal("\"TOTAL\",\"0\"", report.GenerateATOFileContent().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[1]);
                }
            }
        }

        [Fact]
        public void The_open_items_search_lists_the_bills_with_a_balance_due()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                session.CreateService<IIntPurchaseEventService>().InsertItem(Bill(session, 100m), out _);
                session.CreateService<IIntPurchaseEventService>().InsertItem(Bill(session, 20m), out _);
                // The second bill is 20 plus 2 tax, so paying 22 clears it, and only the first
                // bill stays open.
                database.Table<PurchaseEvent>().Last().AmountPaid = 22m;
                database.Save();

                using (var search = OpenScreen<AdvanceSearchListController>(file, entityInfo: new EntityInfo(null, null, EditMode.Readonly, new object[] { CardSearchType.Supplier })))
                {
                    var bill = (UIBillLookup)Assert.Single(search.GetItemList());
                    Assert.Equal("00000001", bill.BillNumber);
                    // The first bill's balance due includes tax: 100 plus 10.
                    Assert.Equal(110m, bill.BalanceDue);
                }
            }
        }

        [Fact]
        public void A_new_bill_offers_the_suppliers_open_quotes_and_orders_to_start_from()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "S2", Name = "Harbour Timber" });
                var session = file.Context();
                // The supplier's bill is not offered. Only quotes and orders are.
                session.CreateService<IIntPurchaseEventService>().InsertItem(Bill(session, 10m), out _);
                var quote = (PurchaseQuote)session.CreateService<IIntPurchaseQuoteService>().GetNewItem();
                quote.CardId = Supplier;
                quote.Lines.Add(new PurchaseLine { Amount = 30m, AccountId = Expense });
                session.CreateService<IIntPurchaseQuoteService>().InsertItem(quote, out _);
                // The order belongs to the other supplier, so it is left out for supplier 1.
                var otherOrder = (PurchaseOrder)session.CreateService<IIntPurchaseOrderService>().GetNewItem();
                otherOrder.CardId = 2;
                otherOrder.Lines.Add(new PurchaseLine { Amount = 40m, AccountId = Expense });
                session.CreateService<IIntPurchaseOrderService>().InsertItem(otherOrder, out _);

                using (var existing = OpenScreen<EnterPurchasesExistingQuoteOrderController>(file, entityInfo: new EntityInfo(null, null, EditMode.Readonly, new object[] { Supplier })))
                {
                    var offered = Assert.Single(existing.GetQuotesAndOrdersForSupplierById());
                    Assert.Equal("Quote", offered.PurchaseType);
                    Assert.Equal(30m, ((UIPurchaseRegister)offered).Amount);
                }
            }
        }

        [Fact]
        public void Purchase_orders_behind_their_due_date_are_listed_and_the_ticked_ones_printed()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var session = file.Context();
                // One order is due three days ago and the other a week ahead. Both are marked to
                // be printed.
                foreach (var due in new[] { DateTime.Today.AddDays(-3), DateTime.Today.AddDays(7) })
                {
                    var order = (PurchaseOrder)session.CreateService<IIntPurchaseOrderService>().GetNewItem();
                    order.CardId = Supplier;
                    order.DueDate = due;
                    order.DocumentAction = DocumentAction.Print;
                    order.Lines.Add(new PurchaseLine { Amount = 25m, AccountId = Expense });
                    session.CreateService<IIntPurchaseOrderService>().InsertItem(order, out _);
                }

                // Both printing screens share one context, and the second screen starts with the
                // filter type chosen on the first.
                var screens = file.Context();
                using (var printing = OpenScreen<PrintPurchasesPrintingController>(file, UIContextFactory.ForController(screens, typeof(PrintPurchasesPrintingController))))
                {
                    Assert.Equal(PurchaseType.OrderToBeBilled, printing.PrintPurchasesFilter.PurchaseType);
                    // The default type lists every order still to be billed, so both orders
                    // appear.
                    Assert.Equal(2, printing.DataList.Count);
                    printing.PrintPurchasesFilter.PurchaseType = PurchaseType.OrderBehind;
                    // Changing the filter type reloads DataList at once, and only the past-due
                    // order remains.
                    var behind = Assert.Single(printing.DataList);
                    Assert.Equal("00000001", behind.PurchaseNumber);

                    // A form template must be chosen before saving, because saving prints the
                    // ticked rows.
                    printing.ResetFormTemplateType();
                    printing.SetFormTemplate();
                    behind.Checked = true;
                    printing.SaveChanges(printing.DataList);
                }

                // Printing the single ticked order writes exactly one PDF to the company's printed
                // folder.
                Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Printed"), "*.pdf"));
                using (var printing = OpenScreen<PrintPurchasesPrintingController>(file, UIContextFactory.ForController(screens, typeof(PrintPurchasesPrintingController))))
                {
                    Assert.Equal(PurchaseType.OrderBehind, printing.PrintPurchasesFilter.PurchaseType);
                }
            }
        }

        [Fact]
        public void The_form_chosen_for_printing_bills_is_kept_as_the_users()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var filter = new UIPrintPurchasesFilter { PurchaseType = PurchaseType.Bill };
                using (var filters = OpenScreen<PrintPurchasesAdvancedFiltersController>(file, entityInfo: new EntityInfo(null, null, EditMode.Edit, new object[] { filter })))
                {
                    // The controller works on the filter object passed in, not on a copy, so a
                    // form chosen here is visible on that same filter.
                    Assert.Same(filter, filters.PurchasesFilter);
                    // For bills, resetting the template type returns the Bill subcategory and
                    // fills the selected form.
                    Assert.Equal(FormSubCategories.Bill, filters.ResetFormTemplateType(null));
                    Assert.NotNull(filter.SelectedFormforCheque);
                    filters.SaveChanges(new[] { filter });
                }

                file.Reopen();
                // Saving stores the chosen form's name as a user property named after the
                // subcategory, and the property survives reopening.
                var kept = (IUserPropertyString)file.Context().CreateService<VALNEVIK.Huxley.API.Services.Core.IUserPropertyService>().GetPropertyByName("Bill");
                Assert.Equal(filter.SelectedFormforCheque.FormTemplateName, kept.Value);
            }
        }

        [Fact]
        public void A_customers_jobs_are_reimbursed_with_what_was_spent_on_them()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Job>().Add(new Job { Id = 1, Identifier = "J1", Name = "Fit-out", CustomerCardId = 2 });
                database.Table<Job>().Add(new Job { Id = 2, Identifier = "J2", Name = "Signage", CustomerCardId = 2 });
                database.Save();
                var session = file.Context();
                var bill = Bill(session, 100m);
                // The bill line is charged to the first job, so only that job has spending to
                // reimburse.
                bill.Lines[0].JobId = 1;
                session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);

                // The id in the entity info is the customer card id, and the screen lists that
                // customer's jobs.
                using (var jobs = OpenScreen<JobReimburseController>(file, entityInfo: new EntityInfo(null, 2, EditMode.Edit)))
                {
                    // The reimbursable amount is the line amount without tax, so 100 rather than
                    // 110. The second job has no spending.
                    Assert.Equal(new[] { 100m, 0m }, jobs.DataList.Select(j => j.ReimbursableAmount));
                    Assert.Equal("Harbour Cafe", jobs.Card.Name);
                    jobs.DataList[0].Checked = true;
                    // PerformSave must be set for SaveChanges to record the reimbursement. The
                    // ticked job then leaves the list and only the second job remains.
                    jobs.PerformSave = true;
                    jobs.SaveChanges(jobs.DataList);
                    Assert.Equal("J2", Assert.Single(jobs.DataList).JobNumber);
                }

                file.Reopen();
                using (var jobs = OpenScreen<JobReimburseController>(file, entityInfo: new EntityInfo(null, 2, EditMode.Edit)))
                {
                    // Setting IsReimbursed switches the list to reimbursed jobs, and that list
                    // holds only the job ticked before reopening.
                    jobs.IsReimbursed = true;
                    Assert.Equal("J1", Assert.Single(jobs.DataList).JobNumber);
                }
            }
        }
    }
}
