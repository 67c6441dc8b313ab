/*
 * Exercises the bank register through its controllers instead of its widgets. Tests open a
 * controller on the bank account from Setup, set properties of its helper objects, validate and
 * save, then reopen the file and check stored events, account balances and the register's summary
 * rows. Setup links default accounts and puts two unpaid invoices on one customer, and the balance
 * checks count on those. Register makes its calls in a fixed order, and Open polls for the
 * asynchronous load of the receive payment entry before returning.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Resources;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class BankRegisterScreenTests
    {
        /// <summary>
        /// Ids of the rows Setup inserts; account and card ids share values but live in separate
        /// tables.
        /// </summary>
        private const int Receivables = 1, Income = 2, Bank = 3, Undeposited = 4, Payables = 5, Expense = 6, Customer = 1, Supplier = 2;

        /// <summary>Receivables, income, bank and undeposited funds accounts, linked; a customer with two open invoices.</summary>
        private static void Setup(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            // These links name which account plays each default role, and the later checks on the
            // Receivables and Payables balances depend on them.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2100", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Stationery" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Paper Mill" });
            database.Save();
            // Two unpaid invoices, 50 dated ten days back and 100 today, so the customer owes 150
            // and a payment can be seen applied oldest first.
            foreach (var (amount, days) in new[] { (50m, -10), (100m, 0) })
            {
                var sale = (SaleEvent)file.Context().CreateService<ISaleEventService>().GetNewItem();
                sale.CardId = Customer;
                sale.DateOccurred = DateTime.Today.AddDays(days);
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Income });
                file.Context().CreateService<ISaleEventService>().InsertItem(sale);
            }
        }

        /// <summary>
        /// Opens the receive payment entry and pumps the message loop until its record is loaded,
        /// at most 500 tries of 10 ms, about five seconds. It returns after that even if loading
        /// never finished, which leaves the caller's asserts to fail.
        /// </summary>
        private static BankRegisterReceivePaymentController Open(OpenCompanyFile file, EntityInfo entityInfo)
        {
            var payment = file.Open<BankRegisterReceivePaymentController>(UIViewType.BankRegisterReceivePayment, entityInfo);
            for (var i = 0; i < 500 && !payment.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return payment;
        }

        private static BankRegisterController Register(OpenCompanyFile file, BankRegisterType type)
        {
            var register = file.Open<BankRegisterController>(UIViewType.BankRegister);
            // The register is bound to the bank account before a type is chosen, and the default
            // number is then computed for that type; EventIdRead reports this number.
            register.InitialiseUIBankRegisterData(Bank);
            register.RegisterType = type;
            register.SetDefaultChequeNo_ID(type);
            return register;
        }

        /// <summary>
        /// Opens a fresh register, lists entries from one month back and turns the worker off, so
        /// RefreshSummaryList fills the data view before it returns.
        /// </summary>
        private static IBankRegisterSummary[] Rows(OpenCompanyFile file)
        {
            var register = Register(file, BankRegisterType.SpendMoney);
            register.BankRegisterFilter.FromDate = DateTime.Today.AddMonths(-1);
            register.ViewController.UseWorker = false;
            register.RefreshSummaryList();
            return register.ViewController.DataView.OfType<UIBankRegisterSummary>().Select(r => r.BusinessObject).ToArray();
        }

        private static decimal Balance(OpenCompanyFile file, int accountId)
        {
            return ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId).CurrentBalance;
        }

        [Fact]
        public void Money_spent_from_the_register_is_kept_posted_and_listed_in_the_register_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var register = Register(file, BankRegisterType.SpendMoney);
                // A file with no spends yet starts the default number at CP000001.
                Assert.Equal("CP000001", register.EventIdRead);
                var spend = (UISpendMoneyHelperObject)register.BankRegisterObject;
                // A helper object with no line account or amount counts as void, and it stops
                // being void once both are filled.
                Assert.True(register.IsVoid());
                Assert.Equal(Bank, register.BankRegisterFilter.Account.Id);
                spend.LineAccount = new UIAccount(file.Context().CreateService<IAccountService>().GetItemById(Expense));
                spend.EventAmount = 44m;
                spend.Memo = "Printer paper";
                Assert.False(register.IsVoid());
                // Empty means validation returned no result of any severity for the filled helper
                // object.
                Assert.Empty(register.ValidateHelperObject(spend));
                register.SaveChanges(new IUIObject[] { spend });

                file.Reopen();

                var payment = file.Context().CreateService<IIntCashPaymentEventService>().GetAllItems().Single();
                Assert.Equal(("CP000001", 44m, (int?)Bank), (payment.EventId, payment.PaidAmount, payment.AccountId));
                // Paying 44 out of the bank leaves the bank at -44 and the expense at 44.
                Assert.Equal(-44m, Balance(file, Bank));
                Assert.Equal(44m, Balance(file, Expense));
                var row = Rows(file).Single();
                // Balance is the running balance after this row, here the only one.
                Assert.Equal(("CP000001", "Printer paper", 44m, -44m), (row.IdNumber, row.Memo, row.Withdrawal, row.Balance));
            }
        }

        [Fact]
        public void A_sale_and_a_purchase_from_the_register_are_recorded_with_their_payments_in_full()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var accounts = file.Context().CreateService<IAccountService>();
                // A sale entered in the register stores an invoice together with its payment in
                // one save.
                var register = Register(file, BankRegisterType.Sale);
                var sale = (UISaleHelperObject)register.BankRegisterObject;
                sale.BusinessObject.CardId = Customer;
                sale.LineAccount = new UIAccount(accounts.GetItemById(Income));
                sale.EventAmount = 30m;
                register.SaveChanges(new IUIObject[] { sale });

                register.RegisterType = BankRegisterType.Purchase;
                // After switching the type on the same register the default number has to be
                // computed again for the new type, as Register does when it opens.
                register.SetDefaultChequeNo_ID(BankRegisterType.Purchase);
                var purchase = (UIPurchaseHelperObject)register.BankRegisterObject;
                purchase.BusinessObject.CardId = Supplier;
                purchase.LineAccount = new UIAccount(accounts.GetItemById(Expense));
                purchase.EventAmount = 12m;
                register.SaveChanges(new IUIObject[] { purchase });

                file.Reopen();

                var session = file.Context();
                var sold = (SaleEvent)session.CreateService<ISaleEventService>().GetAllItems().Single(s => s.TotalAmount == 30m);
                Assert.Equal(0m, sold.BalanceDue);
                // The sale line's description comes from a resource string, not from anything the
                // user typed.
                Assert.Equal(Languages.Enum_BankRegisterType_EnterSaleDescription, sold.Lines.OfType<SaleLine>().Single().Description);
                Assert.Equal(0m, ((PurchaseEvent)session.CreateService<IPurchaseEventService>().GetAllItems().Single()).BalanceDue);
                // 30 received minus 12 paid gives 18.
                Assert.Equal(18m, Balance(file, Bank));
                // 150 is only Setup's two invoices: the register sale added 30 and its payment
                // took the 30 off again.
                Assert.Equal(150m, Balance(file, Receivables));
                Assert.Equal(0m, Balance(file, Payables));
                // The purchase row carries no deposit and the sale row deposits 30.
                Assert.Equal(new[] { 0m, 30m }, Rows(file).Select(r => r.Deposit).OrderBy(d => d).ToArray());
            }
        }

        [Fact]
        public void A_cheque_number_the_account_has_used_is_refused_and_a_line_without_an_amount_is_void()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var register = Register(file, BankRegisterType.SpendMoney);
                var spend = (UISpendMoneyHelperObject)register.BankRegisterObject;
                spend.LineAccount = new UIAccount(file.Context().CreateService<IAccountService>().GetItemById(Expense));
                spend.EventAmount = 5m;
                register.SaveChanges(new IUIObject[] { spend });

                // ResetInputs replaces the helper object, so the saved spend is not edited again.
                register.ResetInputs();
                var again = (UISpendMoneyHelperObject)register.BankRegisterObject;
                Assert.True(register.IsVoid());
                again.LineAccount = new UIAccount(file.Context().CreateService<IAccountService>().GetItemById(Expense));
                again.EventAmount = 7m;
                again.EventId = "CP000001";
                // The account already used CP000001 for the first spend, so validation reports an
                // error on EventId.
                Assert.Contains(register.ValidateHelperObject(again), r => r.Severity == Severity.Error && r.PropertyName == "EventId");
                again.EventId = null;
                // With the typed number cleared, the default moves on to the next free number and
                // validation passes.
                Assert.Equal("CP000002", register.EventIdRead);
                Assert.Empty(register.ValidateHelperObject(again));
            }
        }

        [Fact]
        public void A_customer_payment_from_the_register_is_spread_over_the_oldest_invoices_and_kept()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // This first entry is opened in the normal way only to build the payment details
                // that the register hands to the second one.
                var entry = Open(file, new EntityInfo(null, null, EditMode.New));
                Assert.False(entry.CalledFromBankRegister);
                entry.DataRecord.Card = entry.DataRecord.BuildLookup<UICardLookup, ICardLookup>(Customer);
                entry.DataRecord.AmountReceived = 80m;
                entry.DataRecord.Memo = "Register payment";
                // Packs the card, amount and memo with the bank account into split info; all forms
                // are closed before the entry is opened again with it.
                var split = entry.CreateBankRegisterSplitInfo(Bank);
                file.Presenter.CloseAllFormsExcept();

                var payment = Open(file, new EntityInfo(null, null, EditMode.New, split));
                Assert.True(payment.CalledFromBankRegister);
                // The two invoices from Setup, 50 plus 100.
                Assert.Equal(150m, payment.SelectedCustomerARBalance);
                // 80 is applied oldest first: 50 clears the invoice from ten days back and the
                // remaining 30 goes to today's. Ordering by the boolean puts the 50 line first.
                Assert.Equal(new[] { 50m, 30m }, payment.DataRecord.Lines.OrderBy(l => l.AppliedAmount == 30m).Select(l => l.AppliedAmount).ToArray());
                payment.SetPaymentMethod();
                Assert.Null(payment.DataRecord.PaymentMethod);
                payment.SaveChanges(new[] { payment.DataRecord });

                file.Reopen();

                var stored = file.Context().CreateService<IIntReceivePaymentEventService>().GetAllItems().Single();
                // The payment is stored against the bank account rather than undeposited funds.
                Assert.Equal(Bank, stored.AccountId);
                Assert.Equal("Register payment", stored.Memo);
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                Assert.Equal(80m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                // 150 owed less 80 received leaves 70, and reopening the payment for editing shows
                // the same balance.
                Assert.Equal(70m, accounts.Single(a => a.Id == Receivables).CurrentBalance);
                var reopened = Open(file, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(70m, reopened.SelectedCustomerARBalance);
            }
        }
    }
}
