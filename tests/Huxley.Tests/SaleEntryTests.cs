/*
 * Enters sales through the sales controllers against a company file and checks what they post,
 * store and list. Setup builds linked accounts, a 10% GST code, a customer and a stocked Widget.
 * NewSale opens an entry screen, waits with Loaded for its record, and sets the customer when none
 * was picked; Reference and CustomerLookup wrap stored records for the controllers' fields. Each
 * test sets lines and payments on the controller, calls SaveChanges and then, mostly after
 * reopening, reads the tables, account balances and presentation summaries.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class SaleEntryTests
    {
        /// <summary>
        /// Ids in separate tables may repeat, so Receivables, Customer, Gst and Widget all use 1.
        /// </summary>
        private const int Receivables = 1, Income = 2, Bank = 3, Undeposited = 4, GstCollected = 5, Freight = 6, Deposits = 7, Customer = 1, Gst = 1, Widget = 1;

        /// <summary>Receivables, income, bank, undeposited funds, GST collected, freight and customer deposits accounts, linked; GST at 10%; a customer.</summary>
        internal static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Account>().Add(new Account { Id = Freight, AccountType = AccountType.Revenue, AccountNumber = "4200", Name = "Freight Collected" });
            database.Table<Account>().Add(new Account { Id = Deposits, AccountType = AccountType.Liability, AccountNumber = "2600", Name = "Customer Deposits" });
            // Rate 10 is a percentage: a 100 line carries 10 of tax, which is posted to GST
            // Collected.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, CollectedAccountId = GstCollected });
            // The default account rows tell postings where to go: receivables for what is owed,
            // the bank or undeposited funds for money taken, and freight and deposits for those
            // amounts.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.Freight, AccountId = Freight });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.CollectedDeposits, AccountId = Deposits });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            // Widget sells at 50 before tax, is taxed with GST, and its income goes to Sales.
            database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget", IsSold = true, IsInventory = true, IncomeAccountId = Income, SoldItem = new SoldItem { BaseSellingPrice = 50m, SellTaxCodeId = Gst } });
            // There is an opening stock of 10 Widgets, so an item sale of more than 10 is short.
            database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = Widget, Date = DateTime.Today, Reference = "OPEN", Quantity = 10, Amount = 200m });
            database.Save();
            return database;
        }

        private static T Loaded<T>(T controller) where T : IControllerBusinessObject
        {
            // Polls up to 500 times, 10 ms apart, pumping messages until the record is loaded; on
            // timeout the controller is returned anyway and later calls on it fail.
            for (var i = 0; i < 500 && controller.GetDataRecord() == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return controller;
        }

        internal static UICardLookup CustomerLookup(IUIContext session)
        {
            ICardLookup card;
            // The result of the Try call is ignored; whatever it leaves in card is wrapped as the
            // customer.
            session.TryGetLookupObject(Customer, out card);
            var lookup = new UICardLookup(card);
            lookup.SetContext(session);
            return lookup;
        }

        internal static T Reference<T, TEntity>(IUIContext session, int id) where T : UIEntity<TEntity> where TEntity : class, IBusinessObject
        {
            TEntity entity;
            session.TryGetReferenceObject(id, out entity);
            // T is built at run time by Activator, using its constructor that takes the entity; a
            // T without such a constructor throws MissingMethodException.
            return (T)Activator.CreateInstance(typeof(T), entity);
        }

        [Fact]
        public void A_quote_entered_with_a_taxed_line_and_freight_is_kept_and_listed_in_the_sales_register()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // EditMode.New starts a blank quote; the customer is set, then
                // SetDefaultValuesForCard fills in the card's defaults before any lines are added.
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
                // Amounts here are before tax: the 200 line plus 20 freight is 220, and 10% GST on
                // both is 22, giving 242.
                Assert.Equal(242m, quote.GetSaleAmount());

                quote.SaveChanges(new[] { quote.GetDataRecord() });
                file.Reopen();

                // The register summary for the customer up to today lists the single quote.
                var row = file.Context().CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(Customer, null, DateTime.Today).Single();
                Assert.Equal("Quote", row.SaleType);
                Assert.Equal(242m, row.Amount);
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleQuote>().Single();
                // No memo was typed; the stored one is filled in with the customer's name.
                Assert.Equal("Sale; Harbour Cafe", stored.Memo);
                // Reopening the stored quote in EditMode.Edit loads its line and freight back, and
                // it totals 242 again.
                var reopened = Loaded(file.Open<EnterSalesQuoteController>(UIViewType.SaleQuoteView, new EntityInfo(null, stored.Id, EditMode.Edit)));
                Assert.Equal("Catering for 20", reopened.DataRecord.Lines.Single().Description);
                Assert.Equal(20m, reopened.DataRecord.Freight);
                Assert.Equal(242m, reopened.GetSaleAmount());
            }
        }

        private static TController NewSale<TController>(OpenCompanyFile file, UIViewType viewType, EntityInfo entityInfo = null) where TController : class, IController, IControllerBusinessObject, ISalesControllerBase
        {
            // Without an EntityInfo the screen opens a new record.
            var sale = Loaded(file.Open<TController>(viewType, entityInfo ?? new EntityInfo(EditMode.New)));
            // The card is only set when the screen has not picked one, so a record opened with its
            // own customer keeps it.
            if (sale.SelectedCard == null)
            {
                ((IUIEnterSales)sale.GetDataRecord()).Card = CustomerLookup(sale.Context);
                sale.SetDefaultValuesForCard();
            }
            return sale;
        }

        private static decimal Balance(OpenCompanyFile file, int accountId)
        {
            // Reads the stored running balance directly, so it shows what was posted rather than
            // what a screen displays.
            return ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId).CurrentBalance;
        }

        [Fact]
        public void An_item_invoice_with_a_discount_and_a_payment_taken_posts_and_is_owed_less_the_payment_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                invoice.IsInitialisingLayout = false;
                // The initialising flag is cleared before switching to the item layout;
                // SetLayoutType returns whether the switch was made.
                Assert.True(invoice.SetLayoutType(LayoutType.Item, false));
                var line = (UISaleEventItemLine)invoice.AddNewLine(EnterSalesLineTypes.Normal);
                line.ItemId = Widget;
                line.UnitCount = 4;
                line.PercentDiscount = 10;
                // 4 Widgets at 50 is 200, and less the 10% discount that is 180.
                Assert.Equal(180m, line.Amount);
                // Adding 10% GST of 18 gives 198.
                Assert.Equal(198m, invoice.GetSaleAmount());
                // IsBankAccount sends the 50 paid today to the bank account rather than to
                // undeposited funds.
                invoice.DataRecord.IsBankAccount = true;
                invoice.DataRecord.PaidToday = 50m;

                invoice.SaveChanges(new[] { invoice.GetDataRecord() });
                file.Reopen();

                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var stored = database.Table<SaleEvent>().Single();
                Assert.Equal(198m, stored.TotalAmount);
                // 198 less the 50 paid leaves 148 owed.
                Assert.Equal(148m, stored.BalanceDue);
                // The postings are receivables 148, income 180, GST 18 and bank 50; the 148 owed
                // and 50 paid together make up the 198 sale.
                Assert.Equal(148m, Balance(file, Receivables));
                Assert.Equal(180m, Balance(file, Income));
                Assert.Equal(18m, Balance(file, GstCollected));
                Assert.Equal(50m, Balance(file, Bank));
                // Stock falls from the opening 10 by the 4 sold.
                Assert.Equal(6, database.Table<ItemMovement>().Where(m => m.ItemId == Widget).Sum(m => m.Quantity));
                // The customer's card register carries the full 198, before the payment.
                Assert.Equal(198m, database.Table<CardRegister>().Where(r => r.CardId == Customer).Sum(r => r.Amount));
                var row = file.Context().CreateService<IPresentationSalesService>().GetSaleInvoiceSummary(Customer).Single();
                Assert.Equal(148m, row.BalanceDue);
                var reopened = Loaded(file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(null, stored.Id, EditMode.Edit)));
                // The invoice reopens in the item layout it was saved in.
                Assert.Equal(LayoutType.Item, reopened.GetCurrentLayoutType());
                Assert.Equal(148m, reopened.GetSaleBalanceDue());
                Assert.Equal(4m, ((UISaleEventItemLine)reopened.DataRecord.Lines.Single()).UnitCount);
            }
        }

        [Fact]
        public void An_order_with_a_deposit_becomes_an_invoice_owed_less_the_deposit_and_the_order_is_gone()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var order = NewSale<EnterSalesOrderController>(file, UIViewType.SaleOrderView);
                var line = (UISaleOrderLine)order.AddNewLine(EnterSalesLineTypes.Normal);
                line.Account = Reference<UIAccount, IAccount>(order.Context, Income);
                line.Amount = 300m;
                // With IsBankAccount false, the 100 deposit goes to undeposited funds instead of
                // the bank.
                order.DataRecord.IsBankAccount = false;
                order.DataRecord.PaidToday = 100m;
                order.SaveChanges(new[] { order.GetDataRecord() });
                file.Reopen();

                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var stored = database.Table<SaleOrder>().Single();
                // 300 ordered less the 100 deposit leaves 200; the line has no tax code, so no GST
                // is added.
                Assert.Equal(200m, stored.BalanceDue);
                Assert.Equal(100m, Balance(file, Undeposited));
                Assert.Equal(200m, file.Context().CreateService<IPresentationSalesService>().GetSaleOrderSummary(Customer).Single().BalanceDue);

                // ConvertOrderToInvoice with the order's id opens a new invoice built from that
                // order.
                var invoice = Loaded(file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView,
                    new EntityInfo(null, null, EditMode.New, EnterSalesFormType.SaleInvoice, stored.Id, null, SaleRegisterLoadAction.ConvertOrderToInvoice, null)));
                Assert.True(invoice.IsConverted);
                Assert.Equal(300m, invoice.GetSaleAmount());
                // The order's 100 deposit is carried over as paid today.
                Assert.Equal(100m, invoice.DataRecord.PaidToday);
                invoice.DataRecord.CustomerPO = "PO 7";
                invoice.SaveChanges(new[] { invoice.GetDataRecord() });
                file.Reopen();

                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Saving the converted invoice removes the order.
                Assert.Empty(database.Table<SaleOrder>());
                var sale = database.Table<SaleEvent>().Single();
                Assert.Equal(300m, sale.TotalAmount);
                Assert.Equal(200m, sale.BalanceDue);
                // Receivables hold the 200 still owed, and income the full 300.
                Assert.Equal(200m, Balance(file, Receivables));
                Assert.Equal(300m, Balance(file, Income));
            }
        }

        [Fact]
        public void Totals_follow_the_tax_basis_and_switching_it_keeps_each_amount_before_tax()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                // With tax inclusive, the 110 typed includes its GST: 110 / 11 = 10.
                invoice.DataRecord.IsTaxInclusive = true;
                var line = (UISaleEventLine)invoice.AddNewLine(EnterSalesLineTypes.Normal);
                line.Account = Reference<UIAccount, IAccount>(invoice.Context, Income);
                line.TaxCode = Reference<UITaxCode, ITaxCode>(invoice.Context, Gst);
                line.Amount = 110m;
                Assert.Equal(10m, invoice.DataRecord.TaxTotal);
                Assert.Equal(110m, invoice.GetSaleAmount());

                invoice.DataRecord.IsTaxInclusive = false;
                // Switching to tax exclusive keeps the pre-tax 100 as the line amount, so the
                // total stays 110.
                Assert.Equal(100m, line.Amount);
                Assert.Equal(110m, invoice.GetSaleAmount());
                line.Amount = 200m;
                // A new 200 before tax gets 20 GST, 220 in all.
                Assert.Equal(220m, invoice.GetSaleAmount());

                invoice.SaveChanges(new[] { invoice.GetDataRecord() });
                // Read without reopening, the saved sale stores the tax exclusive totals.
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single();
                Assert.Equal(220m, stored.TotalAmount);
                Assert.Equal(20m, stored.TaxTotal);
            }
        }

        [Fact]
        public void Items_short_are_back_ordered_on_an_order_pending_for_the_invoice()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                invoice.IsInitialisingLayout = false;
                invoice.SetLayoutType(LayoutType.Item, false);
                var line = (UISaleEventItemLine)invoice.AddNewLine(EnterSalesLineTypes.Normal);
                line.ItemId = Widget;
                // 12 Widgets are ordered against the 10 in stock.
                line.UnitCount = 12;

                // The short list holds the 2 beyond what is in stock.
                Assert.True(invoice.IsNegativeInventory(out var shortList));
                Assert.Equal(2m, shortList.Single().Quantity);
                // Back ordering ships the 10 on hand and moves the other 2 to back order.
                invoice.PerformBackOrderThis(shortList.ToList());
                Assert.Equal(10m, line.UnitCount);
                Assert.Equal(2m, line.UnitBackOrder);
                Assert.True(invoice.HasBackOrderInLine());
                invoice.SaveChanges(new[] { invoice.GetDataRecord() });
                file.Reopen();

                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var sale = database.Table<SaleEvent>().Single();
                // The invoice charges only the 10 shipped: 500 plus 10% GST is 550.
                Assert.Equal(550m, sale.TotalAmount);
                // All 10 opening Widgets went out, so stock is 0.
                Assert.Equal(0, database.Table<ItemMovement>().Where(m => m.ItemId == Widget).Sum(m => m.Quantity));
                // The 2 back ordered sit on a pending order linked to the invoice's number: 2 × 50
                // = 100, plus GST is 110.
                var backOrder = database.Table<SaleOrder>().Single();
                Assert.Equal(SaleOrderStatus.Pending, backOrder.Status);
                Assert.Equal(sale.InvoiceNumber, backOrder.BackOrderedEventId);
                Assert.Equal(2m, backOrder.Lines.Single().Quantity);
                Assert.Equal(110m, backOrder.TotalAmount);
                var reopened = Loaded(file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(null, sale.Id, EditMode.Edit)));
                // The reopened invoice knows it has a back order.
                Assert.True(reopened.HasBackOrderLink);
            }
        }

        [Fact]
        public void A_sale_is_refused_for_a_customer_on_hold_or_an_overpayment_and_a_number_in_use_needs_consent()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Each call opens a fresh invoice for the customer with one untaxed 100 line.
                Func<EnterSalesInvoiceController> invoiceOf100 = () =>
                {
                    var sale = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                    var line = (UISaleEventLine)sale.AddNewLine(EnterSalesLineTypes.Normal);
                    line.Account = Reference<UIAccount, IAccount>(sale.Context, Income);
                    line.Amount = 100m;
                    return sale;
                };

                // The customer is put on hold directly in the table.
                database.Table<Card>().Single().SellingDetails.IsOnHold = true;
                database.Save();
                var held = invoiceOf100();
                // Saving for a held customer throws a validation exception, and no sale is stored.
                Assert.Throws<HuxleyUIValidationException>(() => held.SaveChanges(new[] { held.GetDataRecord() }));
                // Open sale forms are closed before the next attempt.
                file.Presenter.CloseAllFormsExcept();
                database.Table<Card>().Single().SellingDetails.IsOnHold = false;
                database.Save();

                var overpaid = invoiceOf100();
                overpaid.DataRecord.PaidToday = 120m;
                // Paying 120 on a 100 invoice is refused; paying 100 is accepted and leaves
                // nothing owed.
                Assert.Throws<HuxleyUIValidationException>(() => overpaid.SaveChanges(new[] { overpaid.GetDataRecord() }));
                overpaid.DataRecord.PaidToday = 100m;
                overpaid.SaveChanges(new[] { overpaid.GetDataRecord() });
                file.Presenter.CloseAllFormsExcept();
                var first = database.Table<SaleEvent>().Single();
                Assert.Equal(0m, first.BalanceDue);

                var again = invoiceOf100();
                // The new invoice takes the number already used by the first one.
                again.DataRecord.EventId = first.InvoiceNumber;
                // The handler declines the save warning, so the save throws HuxleyUIException and
                // the table still holds only the first sale.
                again.OnSaveWarningsHandler += args => args.Proceed = false;
                Assert.Throws<HuxleyUIException>(() => again.SaveChanges(new[] { again.GetDataRecord() }));
                Assert.Single(database.Table<SaleEvent>());
            }
        }

        [Fact]
        public void Time_billed_and_miscellaneous_invoices_charge_by_rate_and_number_apart()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // An activity charged at 80 per unit, taxed with GST and posting to Sales.
                database.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 80m, IncomeAccountId = Income, SoldTaxCodeId = Gst });
                database.Save();
                var billed = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                billed.IsInitialisingLayout = false;
                billed.SetLayoutType(LayoutType.TimeBilling, false);
                var line = (UISaleEventTimeBillingLine)billed.AddNewLine(EnterSalesLineTypes.Normal);
                line.Activity = Reference<UIActivity, VALNEVIK.Huxley.API.Entities.TimeBilling.IActivity>(billed.Context, 1);
                line.UnitCount = 3;
                // 3 units at the rate of 80 is 240, and the description is taken from the
                // activity's name.
                Assert.Equal(240m, line.Amount);
                Assert.Equal("Consulting", line.Description);
                billed.SaveChanges(new[] { billed.GetDataRecord() });
                file.Presenter.CloseAllFormsExcept();

                var misc = NewSale<EnterSalesInvoiceController>(file, UIViewType.SaleInvoiceView);
                misc.IsInitialisingLayout = false;
                misc.SetLayoutType(LayoutType.Miscellaneous, false);
                // The miscellaneous layout numbers its invoices apart, starting at M0000001.
                Assert.Equal("M0000001", misc.EventIdRead);
                var other = (UISaleEventLine)misc.AddNewLine(EnterSalesLineTypes.Normal);
                other.Account = Reference<UIAccount, IAccount>(misc.Context, Income);
                other.Amount = 15m;
                misc.SaveChanges(new[] { misc.GetDataRecord() });
                file.Reopen();

                var sales = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().OrderBy(s => s.Id).ToList();
                // The time-billed invoice totals 240 plus 10% GST, which is 264, and its line
                // keeps the activity.
                Assert.Equal(264m, sales[0].TotalAmount);
                Assert.Equal(1, sales[0].Lines.Single().ActivityId);
                Assert.Equal("M0000001", sales[1].InvoiceNumber);
                // Sorted by Id, the second sale is the miscellaneous invoice, whose number differs
                // from the first.
                Assert.NotEqual(sales[0].InvoiceNumber, sales[1].InvoiceNumber);
            }
        }

        /// <summary>A screen that would ask or tell something fails the test with its message instead of waiting for an answer.</summary>
        internal class FailingAlert : IMessageBoxAlert
        {
            /// <summary>
            /// Every overload throws InvalidOperationException carrying the message, whichever one
            /// a screen calls, and none of them returns a DialogResult.
            /// </summary>
            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) { throw new InvalidOperationException(message); }
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) { throw new InvalidOperationException(message); }
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) { throw new InvalidOperationException(message); }
            public DialogResult ShowErrorMessage(string message) { throw new InvalidOperationException(message); }
            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) { throw new InvalidOperationException(message); }
            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) { throw new InvalidOperationException(message); }
        }
    }
}
