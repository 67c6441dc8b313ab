/*
 * Checks receiving customer payments and settling credits through the controllers behind their
 * screens. Setup seeds linked receivables, income, bank, undeposited funds, discount and finance
 * charge accounts with one customer. Invoice records sales straight through the sale service, and
 * NewPayment opens a Receive Payment record for that customer into the bank account. Tests then
 * apply amounts, save through the controller and read balances back through the services and the
 * ledger, often after Reopen. The last test checks which sales screen and controller open for a
 * requested kind of sale.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ReceivePaymentTests
    {
        /// <summary>
        /// Ids the tests assign; the value 1 is reused across accounts, cards and tax codes because
        /// each is its own table.
        /// </summary>
        private const int Receivables = 1, Income = 2, Bank = 3, Discounts = 4, Charges = 5, Undeposited = 6, Customer = 1, Free = 1;

        /// <summary>Receivables, income, bank, undeposited funds, discounts given and finance charge accounts, linked; a customer.</summary>
        internal static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Discounts, AccountType = AccountType.Revenue, AccountNumber = "4900", Name = "Discounts Given" });
            // The zero-rate FRE code is added before the finance charge account, which names it by
            // TaxCodeId.
            database.Table<TaxCode>().Add(new TaxCode { Id = Free, Code = "FRE", Rate = 0 });
            database.Table<Account>().Add(new Account { Id = Charges, AccountType = AccountType.OtherIncome, AccountNumber = "8100", Name = "Late Fees", TaxCodeId = Free });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            // The defaults link each role to its account: undeposited funds, receivables,
            // discounts given and finance charges.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.DiscountGiven, AccountId = Discounts });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.FinanceCharges, AccountId = Charges });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Builds a sale to the customer on the income account and inserts it through the service,
        /// answering its Id; a negative amount gives a credit, as the credit test uses.
        /// </summary>
        internal static int Invoice(IUIContext session, decimal amount, DateTime date)
        {
            var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
            sale.CardId = Customer;
            sale.DateOccurred = date;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Income });
            return session.CreateService<ISaleEventService>().InsertItem(sale).Id;
        }

        /// <summary>
        /// Opens a new Receive Payment, pumping messages 10 ms apart up to 500 times until its
        /// record has loaded. It then sets the customer, the bank account and the amount received.
        /// The record's Lines then hold the customer's open invoices, which the tests read and
        /// apply to.
        /// </summary>
        private static ReceivePaymentController NewPayment(OpenCompanyFile file, decimal amount)
        {
            var payment = file.Open<ReceivePaymentController>(UIViewType.ReceivePayment, new EntityInfo(null, null, EditMode.New));
            for (var i = 0; i < 500 && !payment.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            payment.DataRecord.Card = payment.DataRecord.BuildLookup<UICardLookup, ICardLookup>(Customer);
            payment.SetAccount(Bank);
            payment.DataRecord.AmountReceived = amount;
            return payment;
        }

        /// <summary>
        /// Reads the sale back through the service, so the balance is the stored one, not a
        /// screen's.
        /// </summary>
        private static decimal BalanceDue(IUIContext session, int saleId)
        {
            return ((SaleEvent)session.CreateService<ISaleEventService>().GetItemById(saleId)).BalanceDue;
        }

        [Fact]
        public void A_payment_applied_oldest_first_lowers_the_invoices_and_the_customer_balance_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var older = Invoice(file.Context(), 50m, DateTime.Today.AddDays(-10));
                var newer = Invoice(file.Context(), 100m, DateTime.Today);

                var payment = NewPayment(file, 80m);
                // Applying 80 oldest first gives 50 to the ten-day-old invoice and 30 to today's,
                // leaving 0 unapplied, which is what the call answers.
                Assert.Equal(0m, payment.AutoApplyPaymentsOnInvoice(80m));
                payment.SaveChanges(new[] { payment.DataRecord });

                file.Reopen();

                var session = file.Context();
                Assert.Equal(0m, BalanceDue(session, older));
                // The newer invoice keeps 100 − 30 = 70, matching the receivables balance and the
                // customer's summary below.
                Assert.Equal(70m, BalanceDue(session, newer));
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                Assert.Equal(80m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(70m, accounts.Single(a => a.Id == Receivables).CurrentBalance);
                Assert.Equal(70m, session.CreateService<IPresentationSalesService>().GetSaleInvoiceSummary(Customer).Sum(s => s.BalanceDue));

                var stored = session.CreateService<IIntReceivePaymentEventService>().GetAllItems().Single();
                // The first stored payment takes the id CR000001.
                Assert.Equal("CR000001", stored.EventId);
                var reopened = file.Open<ReceivePaymentController>(UIViewType.ReceivePayment, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(80m, reopened.DataRecord.AmountReceived);
                // Reopened for edit, the payment shows the same split, 50 then 30.
                Assert.Equal(new[] { 50m, 30m }, reopened.DataRecord.Lines.Select(l => l.AppliedAmount).ToArray());
                // A fresh payment for the customer sees only the 70 still due.
                Assert.Equal(70m, NewPayment(file, 0m).GetTotalAmountDue());
            }
        }

        [Fact]
        public void A_payment_that_is_out_of_balance_or_pays_more_than_is_owed_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = Invoice(file.Context(), 100m, DateTime.Today);

                var payment = NewPayment(file, 100m);
                payment.DataRecord.Lines.Single().AppliedAmount = 60m;
                // 100 received against 60 applied leaves 40 out of balance, and an out-of-balance
                // payment is refused on save.
                Assert.Equal(40m, payment.DataRecord.OutOfBalanceProxy);
                Assert.Throws<HuxleyUIValidationException>(() => payment.SaveChanges(new[] { payment.DataRecord }));

                // Here 120 is received and applied, so it balances, but it is more than the 100
                // invoice owes, and it is refused too.
                payment.DataRecord.Lines.Single().AppliedAmount = 120m;
                payment.DataRecord.AmountReceived = 120m;
                Assert.Throws<HuxleyUIValidationException>(() => payment.SaveChanges(new[] { payment.DataRecord }));

                // Neither refusal stored a payment or touched the invoice.
                Assert.Equal(100m, BalanceDue(file.Context(), invoice));
                Assert.Empty(file.Context().CreateService<IIntReceivePaymentEventService>().GetAllItems());
            }
        }

        [Fact]
        public void A_discount_and_a_finance_charge_are_saved_as_sales_the_payment_settles()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = Invoice(file.Context(), 100m, DateTime.Today);

                // 105 received covers 95 applied to the invoice plus the 10 finance charge; the 5
                // discount closes the rest of the 100 invoice.
                var payment = NewPayment(file, 105m);
                var line = (UIReceivePaymentEventLineInput)payment.DataRecord.Lines.Single();
                line.AppliedAmount = 95m;
                line.DiscountAmount = 5m;
                payment.DataRecord.FinanceCharge = 10m;
                payment.SaveChanges(new[] { payment.DataRecord });

                var session = file.Context();
                Assert.Equal(0m, BalanceDue(session, invoice));
                var sales = session.CreateService<ISaleEventService>().GetAllItems().Cast<SaleEvent>().ToList();
                // The finance charge is saved as a separate sale of 10 and the discount as a sale
                // of −5 made by the sale discount screen, both settled by the payment.
                var charge = sales.Single(s => s.TotalAmount == 10m);
                Assert.Equal(0m, charge.BalanceDue);
                var discount = sales.Single(s => s.TotalAmount == -5m);
                Assert.Equal(0m, discount.BalanceDue);
                Assert.Equal((int)CreatedByScreen.SaleDiscount, discount.CreatedByScreen);
                Assert.Equal(5m, session.CreateService<IPresentationSalesService>().GetSaleEventDiscountAmount(new[] { invoice }));
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                Assert.Equal(10m, accounts.Single(a => a.Id == Charges).CurrentBalance);
                // Receivables nets 100 + 10 − 5 − 105 = 0.
                Assert.Equal(0m, accounts.Single(a => a.Id == Receivables).CurrentBalance);
            }
        }

        [Fact]
        public void A_customers_credit_is_applied_to_their_oldest_invoices_with_a_discount_given()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var older = Invoice(file.Context(), 30m, DateTime.Today.AddDays(-5));
                var newer = Invoice(file.Context(), 100m, DateTime.Today);
                var credit = Invoice(file.Context(), -50m, DateTime.Today);

                // The controller is opened with the credit's id and takes its 50 as the amount to
                // apply.
                var apply = file.Open<ApplyToSaleController>(UIViewType.ApplySaleReturn, new EntityInfo(new object[] { credit }));
                Assert.Equal(50m, apply.DataRecord.CreditAmount);
                ((UISettleSaleReturnEventLineInput)apply.DataRecord.Lines.Single(l => l.TotalDue == 100m)).DiscountAmount = 10m;
                // The 50 credit goes oldest first: 30 clears the older invoice and 20 goes to the
                // newer, whose 10 discount leaves 100 − 20 − 10 = 70.
                apply.SaveChanges(apply.DataRecord);

                file.Reopen();

                var session = file.Context();
                Assert.Equal(0m, BalanceDue(session, older));
                Assert.Equal(70m, BalanceDue(session, newer));
                Assert.Equal(0m, BalanceDue(session, credit));
                Assert.Equal(10m, session.CreateService<IPresentationSalesService>().GetSaleEventDiscountAmount(new[] { newer }));
                // The credit is fully used, so the customer has no returns left to apply.
                Assert.Empty(session.CreateService<IPresentationSalesService>().GetSaleReturnsSummary(Customer));
            }
        }
    
        [Fact]
        public void The_enter_sales_screen_opens_the_kind_of_sale_asked_for()
        {
            using (var file = new OpenCompanyFile())
            {
                // A bank account default is added beside Setup's defaults before the invoice is
                // made and the file reopened.
                Setup(file).Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
                var invoice = Invoice(file.Context(), 100m, DateTime.Today);
                file.Reopen();
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();

                // Asking for the SaleInvoice view with the SaleOrder form type opens the
                // SaleOrderView with an order controller and leaves no SaleInvoice form open.
                file.Presenter.ShowUIView(UIViewType.SaleInvoice, new EntityInfo(null, null, EditMode.Create, EnterSalesFormType.SaleOrder));
                Assert.IsType<EnterSalesOrderController>((file.Presenter.GetOpenFormOfType(UIViewType.SaleOrderView) as GenericView)?.Controller);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.SaleInvoice));
                // All forms are closed so that the next check finds only the form it opens.
                file.Presenter.CloseAllFormsExcept();

                // Editing a stored sale through the same request opens the invoice view with the
                // invoice controller.
                file.Presenter.ShowUIView(UIViewType.SaleInvoice, new EntityInfo(typeof(ISaleEvent), invoice, EditMode.Edit));
                Assert.IsType<EnterSalesInvoiceController>((file.Presenter.GetOpenFormOfType(UIViewType.SaleInvoiceView) as GenericView)?.Controller);
            }
        }
    }
}
