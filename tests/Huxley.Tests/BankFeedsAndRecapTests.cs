/*
 * Exercises the journal recap previews for spend money, sales, cash sale and purchase helpers and
 * customer payments, along with bank feed import, feed rules, finding a transaction for a feed
 * line and linking feeds to accounts. Each test opens its own company file, seeds it through
 * Setup, then drives screens opened with file.Open as a user would. Recap screens are handed an
 * unsaved record in Preview mode, and their JournalList is compared with the debit and credit each
 * account should get. The tests call file.Reopen where the result must come from what was stored
 * rather than from objects still in memory.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Framework.Exception;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so these tests never overlap with
    /// others that share this collection.
    /// </summary>
    [Collection("Company file")]
    public class BankFeedsAndRecapTests
    {
        /// <summary>
        /// Ids only need to be unique within their own table, so Gst and Customer can share the
        /// value 1 with Bank. The assertions pick journal lines by these same account ids.
        /// </summary>
        private const int Bank = 1, Expense = 2, Income = 3, GstPaid = 4, GstCollected = 5, Receivables = 6, Gst = 1, Customer = 1;

        /// <summary>A bank account, expense, income and receivables accounts, a 10% tax code with its accounts, and a customer.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            // The active company file is cast to its database type so seed rows can be added
            // straight to its tables rather than through services.
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = GstPaid, AccountType = AccountType.Liability, AccountNumber = "2330", Name = "GST Paid" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            // A rate of 10 splits a tax-inclusive 110 into 100 net and 10 tax. Tax on spending
            // lands in the paid account and tax on sales in the collected account.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, PaidAccountId = GstPaid, CollectedAccountId = GstCollected });
            // Sale and payment recaps post to whichever account this accounts-receivable default
            // names, so it must exist before any sale recap is opened.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            // Saving commits the seed rows before any screen or service is opened on the file.
            database.Save();
            return database;
        }

        /// <summary>
        /// Screen records take UI account facades, so the stored row is looked up by id and
        /// wrapped.
        /// </summary>
        private static UIAccount AccountOf(OpenCompanyFile file, int accountId)
        {
            return new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId));
        }

        [Fact]
        public void A_recap_shows_the_balanced_lines_a_transaction_would_post_without_recording_it()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var spend = file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(EditMode.New));
                spend.DataRecord.Account = AccountOf(file, Bank);
                // Tax-inclusive means the 110 already contains the tax, so the expense side gets
                // 100 and the tax side gets 10.
                spend.DataRecord.IsTaxInclusive = true;
                spend.DataRecord.PaidAmount = 110m;
                // The line is linked to its parent payment and added to its lines before its
                // account and amount are set.
                var line = new UICashPaymentEventLine(new CashPaymentLine { TaxCodeId = Gst });
                line.InjectParentUIEvent(spend.DataRecord);
                spend.DataRecord.Lines.Add(line);
                line.Account = AccountOf(file, Expense);
                line.Amount = 110m;

                // The recap is opened in Preview mode with the unsaved payment as its record. Its
                // journal should credit the bank with the full 110 and split the debit into 100
                // expense and 10 GST paid (110 / 1.1 = 100).
                var recap = file.Open<SpendMoneyRecapController>(UIViewType.SpendMoneyRecap, new EntityInfo(typeof(UICashPaymentEvent), null, EditMode.Preview, spend.DataRecord)).JournalList.ToList();
                Assert.Equal(110m, recap.Single(l => l.AccountId == Bank).Credit);
                Assert.Equal(100m, recap.Single(l => l.AccountId == Expense).Debit);
                Assert.Equal(10m, recap.Single(l => l.AccountId == GstPaid).Debit);
                // The empty CashPayment table shows that previewing posted nothing.
                Assert.Empty(database.Table<CashPayment>());

                // The sale and the payment come from their services' GetNewItem and are never
                // inserted, so they exist only in memory for the recap.
                var session = file.Context();
                var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                sale.CardId = Customer;
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 200m, AccountId = Income });
                var payment = (ReceivePaymentEvent)session.CreateService<IIntReceivePaymentEventService>().GetNewItem();
                payment.AccountId = Bank;
                payment.Amount.Value = 50m;
                payment.Lines.Add(new ReceivePaymentToSaleEventLine { AccountId = Receivables, Amount = { Value = 50m } });
                // 50 of the 200 sale is marked as paid today, so the recap must show both the
                // charge and the part payment.
                var paidToday = new UISaleEventPayment(sale) { PaidToday = 50m };
                // The sale payment wrapper and the receive payment are both passed in the
                // EntityInfo for the recap to combine.
                var saleRecap = file.Open<SaleEventRecapController>(UIViewType.SaleEventRecap, new EntityInfo(typeof(UISaleEventPayment), null, EditMode.Preview, paidToday, payment)).JournalList.ToList();
                Assert.Equal(200m, saleRecap.Single(l => l.AccountId == Income).Credit);
                // Receivables appears twice, first as the 200 charge debit and then as the 50
                // payment credit. Adding Debit and Credit reads whichever side each line uses.
                Assert.Equal(new[] { 200m, 50m }, saleRecap.Where(l => l.AccountId == Receivables).Select(l => l.Debit + l.Credit));
                Assert.Equal(50m, saleRecap.Single(l => l.AccountId == Bank).Debit);
                // Debits (200 receivables + 50 bank) equal credits (200 income + 50 receivables),
                // so the combined journal balances.
                Assert.Equal(saleRecap.Sum(l => l.Debit), saleRecap.Sum(l => l.Credit));

                // A cash sale of 110 with the tax code is passed through the helper interface
                // implemented at the end of this class.
                var cashSale = new CashSale { EventAccountId = Bank, CardId = Customer, DateOccurred = DateTime.Today, EventAmount = 110m, LineAccountId = Income, TaxCodeId = Gst };
                var helperRecap = file.Open<SaleHelperRecapController>(UIViewType.SaleHelperRecap, new EntityInfo(typeof(UISaleHelperObject), null, EditMode.Preview, new UISaleHelperObject(cashSale))).JournalList.ToList();
                Assert.Equal(100m, helperRecap.Single(l => l.AccountId == Income).Credit);
                Assert.Equal(10m, helperRecap.Single(l => l.AccountId == GstCollected).Credit);
                Assert.Equal(110m, helperRecap.Single(l => l.AccountId == Bank).Debit);
                // For a cash sale, any receivables charge and payment must cancel, leaving a net
                // of 0.
                Assert.Equal(0m, helperRecap.Where(l => l.AccountId == Receivables).Sum(l => l.Debit - l.Credit));
                // As with the spend money recap, no sale was stored by the preview.
                Assert.Empty(database.Table<SaleEvent>());

                // The accounts-payable default is only added at this point, just before the
                // purchase helper recap that uses it.
                database.Table<Account>().Add(new Account { Id = 40, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = 40 });
                var cashPurchase = new CashPurchase { EventAccountId = Bank, CardId = Customer, DateOccurred = DateTime.Today, EventAmount = 110m, LineAccountId = Expense, TaxCodeId = Gst };
                // The mirror of the cash sale: 110 inclusive splits into 100 expense and 10 GST
                // paid, with the full 110 credited to the bank.
                var purchaseRecap = file.Open<PurchaseHelperRecapController>(UIViewType.PurchaseHelperRecap, new EntityInfo(typeof(UIPurchaseHelperObject), null, EditMode.Preview, new UIPurchaseHelperObject(cashPurchase))).JournalList.ToList();
                Assert.Equal(100m, purchaseRecap.Single(l => l.AccountId == Expense).Debit);
                Assert.Equal(10m, purchaseRecap.Single(l => l.AccountId == GstPaid).Debit);
                Assert.Equal(110m, purchaseRecap.Single(l => l.AccountId == Bank).Credit);
                // Account 40, the payables account added above, must net to 0, just as receivables
                // does for the cash sale.
                Assert.Equal(0m, purchaseRecap.Where(l => l.AccountId == 40).Sum(l => l.Debit - l.Credit));
            }
        }

        /// <summary>Runs the screen's import as its background worker does, on the test's thread.</summary>
        private static ImportBankFeedResult Import(ImportBankFeedProgressController screen)
        {
            // The private instance method named "Import" is found by reflection. If it is renamed,
            // GetMethod returns null and the Invoke call throws a NullReferenceException.
            var import = typeof(ImportBankFeedProgressController).GetMethod("Import", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The method runs synchronously with a progress callback that ignores its percentage,
            // so its result can be asserted at once.
            return (ImportBankFeedResult)import.Invoke(screen, new object[] { new Action<int>(p => { }) });
        }

        [Fact]
        public void Statement_lines_imported_from_a_file_join_the_account_feed_and_a_file_with_a_bad_row_adds_none()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var account = new UIAccountLookup(database.Table<Account>().Single(a => a.Id == Bank));
                var good = System.IO.Path.Combine(file.Folder, "feed.csv");
                // A header row and two statement rows. IsCredit false should be stored as a
                // negative amount and true as a positive one.
                System.IO.File.WriteAllText(good, "Date,Amount,IsCredit,Description\n3/12/2026,45.50,false,Coffee Beans Co\n4/12/2026,200,true,Harbour Cafe\n");
                // The EntityInfo carries the account lookup and the file path that the import
                // screen reads.
                var import = file.Open<ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, account, good));
                Assert.True(Import(import).IsSuccess);

                // All open forms are closed so the second import runs on a freshly opened screen.
                file.Presenter.CloseAllFormsExcept();
                var bad = System.IO.Path.Combine(file.Folder, "bad.csv");
                // Both rows are invalid: one has month 13 and the other has a non-numeric amount.
                // Each must be reported, and no row from this file may be added.
                System.IO.File.WriteAllText(bad, "Date,Amount,IsCredit,Description\n31/13/2026,10,false,Bad date\n5/12/2026,ten,false,Bad amount\n");
                var refused = Import(file.Open<ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, account, bad)));
                Assert.False(refused.IsSuccess);
                Assert.Contains("Error : Date invalid", refused.Message);
                Assert.Contains("Error : Amount invalid", refused.Message);

                // Reopening makes the counts come from the stored file. A count of 2 shows that
                // nothing from the rejected file was added.
                file.Reopen();
                var counts = file.Context().CreateService<IPresentationBusinessInsightsService>().GetUnallocatedTransactionCounts(new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), new System.Collections.Generic.List<int> { Bank });
                Assert.Equal(2, counts[Bank]);
                // The stored amounts follow file order: the 45.50 debit becomes -45.50 and the 200
                // credit stays positive.
                Assert.Equal(new[] { -45.50m, 200m }, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<BankFeedTransaction>().Select(t => t.Amount));
            }
        }

        [Fact]
        public void A_rule_is_kept_with_its_conditions_and_allocation_and_a_summary_rule_keeps_one_full_line()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // A new SpendMoney rule is opened in AddNew mode. Its record already holds a set
                // of conditions and at least one allocation line to fill in.
                var detail = file.Open<BankFeedsTransactionRuleDetailController>(UIViewType.BankFeedRule, new EntityInfo(typeof(UIBankFeedRule), null, EditMode.AddNew, null, null, BankFeedRuleType.SpendMoney));
                detail.DataRecord.Name = "Coffee";
                var rule = detail.DataRecord.BusinessObject;
                // Only the string-contains condition gets a value, and the other conditions are
                // left empty.
                rule.BankFeedRuleConditions.Single(c => c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.StringContains).CriteriaValue = "Coffee Beans";
                rule.BankFeedRuleAllocations[0].AccountId = Expense;
                rule.BankFeedRuleAllocations[0].TaxCodeId = Gst;
                rule.Memo = "Beans";
                Assert.True(detail.SaveChanges(new[] { detail.DataRecord }).SaveSuccess);
                // After saving, all five conditions are still on the object in memory.
                Assert.Equal(5, rule.BankFeedRuleConditions.Count);

                file.Reopen();
                var stored = file.Context().CreateService<IBankFeedRuleService>().GetAllItems().Single();
                // Only the condition that has a value is stored.
                Assert.Equal("Coffee Beans", Assert.Single(stored.BankFeedRuleConditions).CriteriaValue);
                Assert.Equal(new[] { Expense }, stored.BankFeedRuleAllocations.Select(a => a.AccountId));
                Assert.Equal(BankFeedRuleType.SpendMoney, stored.RuleType);
                var reopened = file.Open<BankFeedsTransactionRuleDetailController>(UIViewType.BankFeedRule, new EntityInfo(typeof(UIBankFeedRule), stored.Id, EditMode.Edit, null, null, BankFeedRuleType.SpendMoney));
                // Reopening the rule in Edit mode fills it back out to the five conditions the
                // screen shows.
                Assert.Equal(5, reopened.DataRecord.BusinessObject.BankFeedRuleConditions.Count);
                Assert.Equal("Beans", reopened.DataRecord.BusinessObject.Memo);

                // A second allocation of 40 to Income is added directly as an entity.
                reopened.DataRecord.BusinessObject.BankFeedRuleAllocations.Add(new VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses.BankFeedRuleAllocationEntity { AccountId = Income, AllocationValue = 40m });
                // Marking the rule as a summary rule before saving is what should collapse the
                // allocations.
                reopened.IsSummaryRule = true;
                Assert.True(reopened.SaveChanges(new[] { reopened.DataRecord }).SaveSuccess);
                file.Reopen();
                stored = file.Context().CreateService<IBankFeedRuleService>().GetAllItems().Single();
                // The stored rule keeps a single line: the first allocation's account with an
                // allocation value of 100, no tax code and no memo.
                var line = Assert.Single(stored.BankFeedRuleAllocations);
                Assert.Equal(Expense, line.AccountId);
                Assert.Equal(100m, line.AllocationValue);
                Assert.Null(line.TaxCodeId);
                Assert.Null(stored.Memo);
            }
        }

        [Fact]
        public void Finding_a_transaction_for_a_feed_line_offers_the_account_s_unreconciled_lines_on_its_side()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var session = file.Context();
                var payments = session.CreateService<IIntCashPaymentEventService>();
                // Three events are stored: the 110 payment and the 200 receipt share a date, and
                // the 55 payment is dated later.
                payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 110m, DateOccurred = new DateTime(2026, 12, 2), IsTaxInclusive = true, Memo = "Coffee beans", Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m, TaxCodeId = Gst } } });
                payments.InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 55m, DateOccurred = new DateTime(2026, 12, 9), IsTaxInclusive = true, Memo = "Later rent", Lines = { new CashPaymentLine { AccountId = Expense, Amount = 55m, TaxCodeId = Gst } } });
                session.CreateService<IIntCashReceiptEventService>().InsertItem(new CashReceipt { AccountId = Bank, ReceivedAmount = 200m, DateOccurred = new DateTime(2026, 12, 2), IsTaxInclusive = true, Memo = "Takings", Lines = { new CashReceiptLine { AccountId = Income, Amount = 200m, TaxCodeId = Gst } } });
                // The feed line is built in memory with a set Id. Its amount of -110 is money
                // leaving the bank.
                var feedLine = new BankFeedTransaction { Id = 1, AccountId = Bank, Date = new DateTime(2026, 12, 3), Amount = -110m, Description = "COFFEE BEANS CO" };
                var account = new UIAccountLookup(database.Table<Account>().Single(a => a.Id == Bank));

                // The EntityInfo passes the feed line, wrapped as a statement line, and the
                // account to search.
                var find = file.Open<BankFeedsFindTransactionController>(UIViewType.BankFeedsFindTransaction, new EntityInfo(null, null, EditMode.None, new UIBankFeedStatementLine(feedLine), account));
                // Only the 110 payment is offered. The later 55 payment and the 200 receipt are
                // left out.
                var offered = find.DataList.Single();
                Assert.Equal(110m, offered.Amount);
                Assert.Equal("Coffee beans", offered.Description);
                // IsAmountValid is checked against the feed line's 110, so 110 passes and 100
                // fails.
                Assert.True(find.IsAmountValid(offered.Amount));
                Assert.False(find.IsAmountValid(100m));
                // The return details carry the id of the chosen payment's business event, which is
                // compared with the stored payment's id.
                var chosen = (BankFeedsBusinessEventReturnDetails)find.GetReturnDetails(offered);
                Assert.Equal(payments.GetAllItems().First(p => p.Memo == "Coffee beans").Id, chosen.BusinessEventId);
            }
        }

        [Fact]
        public void A_customer_payment_recap_adds_the_early_payment_discount_and_stays_balanced()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Account>().Add(new Account { Id = 30, AccountType = AccountType.Revenue, AccountNumber = "4900", Name = "Discounts Given" });
                // The discount-given default tells the payment recap where the early payment
                // discount is posted.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.DiscountGiven, AccountId = 30 });
                database.Save();
                var session = file.Context();
                var sales = session.CreateService<ISaleEventService>();
                var sale = (SaleEvent)sales.GetNewItem();
                sale.CardId = Customer;
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 200m, AccountId = Income });
                // Inserting the sale gives it the Id that the discount and the payment line refer
                // to.
                sale = (SaleEvent)sales.InsertItem(sale);
                // A 20 discount is prepared for the sale. SetContext gives the helper the session
                // it runs in.
                var discount = new UIApplySaleDiscountHelper(sales.GetNewDiscount(sale, 20m), sale.Id, false);
                discount.SetContext(session);
                var payment = (ReceivePaymentEvent)session.CreateService<IIntReceivePaymentEventService>().GetNewItem();
                payment.AccountId = Bank;
                payment.CardId = Customer;
                // The payment covers 200 less the 20 discount, which is 180.
                payment.Amount.Value = 180m;
                payment.Lines.Add(new ReceivePaymentToSaleEventLine { SaleEventId = sale.Id, AccountId = Receivables, Amount = { Value = 180m } });

                // The discount helpers go in the EntityInfo's last argument, so the recap can add
                // the discount lines to the payment's journal.
                var recap = file.Open<ReceivePaymentRecapController>(UIViewType.ReceivePaymentRecap, new EntityInfo(typeof(UIReceivePaymentEvent), null, EditMode.Preview, new UIReceivePaymentEvent(payment), null, null, new[] { discount })).JournalList.ToList();
                Assert.Equal(180m, recap.Single(l => l.AccountId == Bank).Debit);
                Assert.Equal(20m, recap.Where(l => l.AccountId == 30).Sum(l => l.Debit - l.Credit));
                // Receivables is credited 200 in total: 180 paid plus 20 discounted. Debits of 180
                // bank and 20 discount match it.
                Assert.Equal(-200m, recap.Where(l => l.AccountId == Receivables).Sum(l => l.Debit - l.Credit));
                Assert.Equal(recap.Sum(l => l.Debit), recap.Sum(l => l.Credit));
                // The sale's balance due is still 200, because previewing the recap applied
                // neither the payment nor the discount.
                Assert.Equal(200m, ((SaleEvent)sales.GetItemById(sale.Id)).BalanceDue);
            }
        }

        [Fact]
        public void Bank_feeds_are_listed_by_kind_and_a_feed_linked_to_an_account_another_feed_has_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Account>().Add(new Account { Id = 20, AccountType = AccountType.Liability, SubType = SubAccountType.CreditCard, AccountNumber = "2100", Name = "Visa" });
                // Two feeds are seeded: a cheque feed on the bank account and a credit card feed
                // on the Visa account.
                database.Table<BankFeedAccount>().Add(new BankFeedAccount { Id = 1, AccountId = Bank, BankAccountType = "Cheque", RegistrationStatus = "Active" });
                database.Table<BankFeedAccount>().Add(new BankFeedAccount { Id = 2, AccountId = 20, BankAccountType = "Credit Card", RegistrationStatus = "Active" });
                database.Save();

                var manage = file.Open<ManageBankFeedsController>(UIViewType.ManageBankFeeds, new EntityInfo(EditMode.None));
                // The screen lists the feeds in separate bank and credit card lists.
                Assert.Equal(new[] { Bank }, manage.BankAccounts.Select(a => a.AccountId));
                Assert.Equal(new[] { 20 }, manage.CreditCardAccounts.Select(a => a.AccountId));
                // Pointing the card feed at the bank account, which feed 1 already uses, must fail
                // validation on save.
                manage.CreditCardAccounts.Single().AccountId = Bank;
                Assert.Throws<HuxleyUIValidationException>(() => manage.SaveChanges(manage.DataList.Cast<IUIObject>()));
                // Linking to an account no other feed uses saves. After reopening, the stored feed
                // reflects the change.
                manage.CreditCardAccounts.Single().AccountId = Expense;
                manage.SaveChanges(manage.DataList.Cast<IUIObject>());

                file.Reopen();
                Assert.Equal(Expense, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<BankFeedAccount>().Single(a => a.Id == 2).AccountId);
            }
        }

        /// <summary>
        /// Implements the sale helper interface with plain settable properties, so a cash sale can
        /// be built and handed to the helper recap without a screen.
        /// </summary>
        private class CashSale : ISaleHelperObject
        {
            public int EventAccountId { get; set; }
            public DateTime DateOccurred { get; set; }
            public int? CategoryId { get; set; }
            public string EventId { get; set; }
            public int? CardId { get; set; }
            public string Memo { get; set; }
            public decimal EventAmount { get; set; }
            public int LineAccountId { get; set; }
            public int? JobId { get; set; }
            public int? TaxCodeId { get; set; }
        }

        /// <summary>
        /// The purchase-side counterpart of CashSale, handed to the purchase helper recap in the
        /// same way.
        /// </summary>
        private class CashPurchase : IPurchaseHelperObject
        {
            public int EventAccountId { get; set; }
            public DateTime DateOccurred { get; set; }
            public int? CategoryId { get; set; }
            public string EventId { get; set; }
            public int? CardId { get; set; }
            public string Memo { get; set; }
            public decimal EventAmount { get; set; }
            public int LineAccountId { get; set; }
            public int? JobId { get; set; }
            public int? TaxCodeId { get; set; }
        }
    }
}
