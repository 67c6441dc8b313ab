/*
 * Checks spend and receive money posting, changes and deletions, the cheque printing list and bank
 * feed rule names. Setup gives the company file a bank account, expense and income accounts and a
 * 10% tax code whose paid and collected accounts take the tax part of tax-inclusive amounts. Tests
 * either drive the spend and receive controllers or call the cash payment service directly, and
 * after a reopen they read account balances from the database tables. Payment builds a one-line
 * tax-inclusive payment whose paid and line amounts can differ, so an unbalanced payment can be
 * tried.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class BankingTests
    {
        /// <summary>
        /// Ids of Setup's rows; Gst is a tax code id and only shares its value with Bank.
        /// </summary>
        private const int Bank = 1, Expense = 2, Income = 3, GstPaid = 4, GstCollected = 5, Gst = 1;

        /// <summary>A bank account, expense and income accounts and a 10% tax code with its paid and collected accounts.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = GstPaid, AccountType = AccountType.Liability, AccountNumber = "2330", Name = "GST Paid" });
            database.Table<Account>().Add(new Account { Id = GstCollected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            // With a rate of 10, a tax-inclusive 110 splits into 100 net and 10 tax.
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Rate = 10, PaidAccountId = GstPaid, CollectedAccountId = GstCollected });
            database.Save();
            return database;
        }

        private static decimal Balance(OpenCompanyFile file, int accountId)
        {
            return ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId).CurrentBalance;
        }

        private static UIAccount AccountOf(OpenCompanyFile file, int accountId)
        {
            return new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId));
        }

        /// <summary>
        /// The caller chooses the date so that the lock test can place a payment before the lock
        /// date.
        /// </summary>
        private static CashPayment Payment(decimal paid, decimal lineAmount, DateTime date)
        {
            return new CashPayment { AccountId = Bank, PaidAmount = paid, DateOccurred = date, IsTaxInclusive = true, Memo = "Office rent", Lines = { new CashPaymentLine { AccountId = Expense, Amount = lineAmount, TaxCodeId = Gst } } };
        }

        [Fact]
        public void Money_spent_and_received_posts_to_the_bank_and_line_accounts_and_is_kept_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var spend = file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(EditMode.New));
                spend.DataRecord.Account = AccountOf(file, Bank);
                spend.DataRecord.IsTaxInclusive = true;
                spend.DataRecord.PaidAmount = 110m;
                var line = new UICashPaymentEventLine(new CashPaymentLine { TaxCodeId = Gst });
                // Each line is linked to its parent payment before it is added and before its
                // account and amount are set.
                line.InjectParentUIEvent(spend.DataRecord);
                spend.DataRecord.Lines.Add(line);
                line.Account = AccountOf(file, Expense);
                line.Amount = 110m;
                spend.SaveChanges(new[] { spend.DataRecord });
                var receive = file.Open<ReceiveMoneyController>(UIViewType.ReceiveMoney, new EntityInfo(EditMode.New));
                receive.DataRecord.Account = AccountOf(file, Bank);
                receive.DataRecord.IsTaxInclusive = true;
                receive.DataRecord.ReceivedAmount = 55m;
                var received = new UICashReceiptEventLine(new CashReceiptLine { TaxCodeId = Gst });
                received.InjectParentUIEvent(receive.DataRecord);
                receive.DataRecord.Lines.Add(received);
                received.Account = AccountOf(file, Income);
                received.Amount = 55m;
                receive.SaveChanges(new[] { receive.DataRecord });

                file.Reopen();
                // 110 paid out and 55 received leave the bank at -55.
                Assert.Equal(-55m, Balance(file, Bank));
                // Tax-inclusive amounts split as follows: 110 is 100 rent plus 10 tax, and 55 is
                // 50 sales plus 5 tax.
                Assert.Equal(100m, Balance(file, Expense));
                Assert.Equal(50m, Balance(file, Income));
                // The tax parts show opposite signs on the two liability accounts: -10 for tax
                // paid and +5 for tax collected.
                Assert.Equal(-10m, Balance(file, GstPaid));
                Assert.Equal(5m, Balance(file, GstCollected));
                var stored = file.Context().CreateService<IIntCashPaymentEventService>().GetAllItems().Single();
                Assert.Equal("CP000001", stored.EventId);
                var reopened = file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(110m, reopened.DataRecord.PaidAmount);
                Assert.Equal("Rent", reopened.DataRecord.Lines.Cast<UICashPaymentEventLine>().Single().Account.AccountName);
                var journal = new TransactionJournalContext(file.Context()).GetTransactionsByAccount(Bank, null, null, null, null, null, null, null, null, Period13Options.OnlyPeriod13).JournalTransactionList.ToList();
                // The bank's journal lists the spend first as a 110 credit and the receipt second
                // as a 55 debit.
                Assert.Equal(new[] { 110m, 0m }, journal.Select(l => l.Credit));
                Assert.Equal(new[] { 0m, 55m }, journal.Select(l => l.Debit));
            }
        }

        [Fact]
        public void A_change_or_deletion_takes_the_old_posting_off_and_unbalanced_or_locked_payments_are_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var service = file.Context().CreateService<IIntCashPaymentEventService>();
                var payment = service.InsertItem(Payment(110m, 110m, DateTime.Today), out _);
                // The paid amount and the line amount are both raised, so the payment stays
                // balanced.
                payment.PaidAmount = 220m;
                ((CashPaymentLine)payment.Lines[0]).Amount = 220m;
                service.UpdateItem(payment, out _);
                Assert.Equal(-220m, Balance(file, Bank));
                // 200, not 300: the update takes off the old 100 posting before it posts the new
                // amount.
                Assert.Equal(200m, Balance(file, Expense));

                service.DeleteItem(payment.Id);
                // Deleting reverses the posting on every account, tax included.
                Assert.Equal(0m, Balance(file, Bank));
                Assert.Equal(0m, Balance(file, Expense));
                Assert.Equal(0m, Balance(file, GstPaid));

                // Paid 110 against a 100 line does not balance and is refused.
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(Payment(110m, 100m, DateTime.Today), out _));
                var settings = database.Single<CompanySettings>();
                settings.LockPeriods = true;
                // With periods locked up to today, a payment dated yesterday falls before the lock
                // date and is refused.
                settings.LockDate = DateTime.Today;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(Payment(110m, 110m, DateTime.Today.AddDays(-1)), out _));
                // Neither refused insert left a payment or a posting behind.
                Assert.Empty(service.GetAllItems());
                Assert.Equal(0m, Balance(file, Bank));
            }
        }

        [Fact]
        public void The_cheque_run_lists_the_unprinted_cheques_of_the_account_until_they_are_printed()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var service = file.Context().CreateService<IIntCashPaymentEventService>();
                var first = service.InsertItem(Payment(110m, 110m, DateTime.Today), out _);
                var printed = Payment(22m, 22m, DateTime.Today);
                // Marked as printed, so the unprinted list leaves it out while the full list still
                // counts it.
                printed.ChequeAlreadyPrinted = true;
                service.InsertItem(printed, out _);
                var cheques = new PrintingChequesContext(file.Context());

                // The final true asks for unprinted cheques only, and false lists all of the
                // account's cheques.
                var run = cheques.GetPrintingChequeSummaries(Bank, null, null, ChequeTypeFilter.All, null, null, true).PrintingCheques.ToList();
                Assert.Equal(110m, Assert.Single(run).Amount);
                Assert.Equal(2, cheques.GetPrintingChequeSummaries(Bank, null, null, ChequeTypeFilter.All, null, null, false).PrintingCheques.Count());
                // Cheques are listed per account, so the expense account has none.
                Assert.Empty(cheques.GetPrintingChequeSummaries(Expense, null, null, ChequeTypeFilter.All, null, null, false).PrintingCheques);

                // Once the first cheque is marked printed, the unprinted list stays empty even
                // after reopening.
                service.UpdateChequeAlreadyPrinted(new[] { first.Id }, new string[0]);
                file.Reopen();
                Assert.Empty(new PrintingChequesContext(file.Context()).GetPrintingChequeSummaries(Bank, null, null, ChequeTypeFilter.All, null, null, true).PrintingCheques);
            }
        }

        [Fact]
        public void Bank_feed_rules_are_listed_after_reopening_and_a_second_rule_of_the_same_name_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var rules = file.Context().CreateService<IBankFeedRuleService>();
                rules.InsertItem(new BankFeedRule { Name = "Rent", RuleType = BankFeedRuleType.SpendMoney }, out _);
                // Names are compared without regard to case or rule type, so "rent" after "Rent"
                // is refused.
                Assert.Throws<HuxleyValidationException>(() => rules.InsertItem(new BankFeedRule { Name = "rent", RuleType = BankFeedRuleType.ReceiveMoney }, out _));

                file.Reopen();
                var listed = new BankFeedsRuleListContext(file.Context()).GetContainerObject().BankFeedRules;
                // Only the first rule was kept, with its spend money type.
                Assert.Equal(BankFeedRuleType.SpendMoney, Assert.Single(listed).RuleType);
            }
        }
    }
}
