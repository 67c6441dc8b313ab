/*
 * Tests bank-feed matching. The first test calls the UI-thread handler directly and passes an
 * invoker that runs each action at once, so the match and the balance changes happen
 * synchronously. Another test checks that the handler's control changes go through the
 * application's WPF dispatcher. The last seeds a bank feed transaction and a matching payment in a
 * company file, approves the match, reopens the file and checks what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using Xunit;

namespace Huxley.Tests
{
    public class BankFeedMatchTests
    {
        /// <summary>
        /// A bare provider that holds the balance the handler adjusts and the date that limits
        /// which lines count.
        /// </summary>
        private class Balance : IRecalculateBalanceProvider
        {
            public decimal? CalculatedBalance { get; set; }
            public bool IsBankClosingBalanceUnavailable { get; set; }
            public DateTime? BankBalanceDate { get; set; }
        }

        /// <summary>
        /// Every journal line gets JournalLineId 40; only the linked transaction id, the amount and
        /// the parent's date vary.
        /// </summary>
        private static BankFeedJournalLine Journal(int transactionId, decimal amount, DateTime date)
        {
            return new BankFeedJournalLine
            {
                BankFeedTransactionId = transactionId,
                JournalLineId = 40,
                JournalLine = new BankFeedsMatchJournalLine { JournalLineId = 40, Amount = amount, JournalParent = new ReconcileJournalParentSummary { DateOccurred = date } }
            };
        }

        [Fact]
        public void ApprovingThenUnapprovingALineMovesTheBalanceAndBack()
        {
            var handler = new BankFeedsMatchTransactionUIThreadHandler();
            // Stands in for marshalling to the UI thread by running each action immediately on the
            // caller.
            Action<Action> now = a => a();
            var shown = new UIBankFeedStatementLine(new BankFeedTransaction { Id = 7, Amount = 30m, Date = new DateTime(2026, 3, 2) });
            var approved = Journal(7, 30m, new DateTime(2026, 3, 2));
            var bank = new UIAccountLookup(new Account { AccountType = AccountType.Asset });
            var card = new UIAccountLookup(new Account { AccountType = AccountType.Liability });
            var balance = new Balance { CalculatedBalance = 100m, BankBalanceDate = new DateTime(2026, 3, 31) };

            // Matching copies the journal parent's date onto the line as MatchedDate.
            handler.UpdateMatchInfoUsingUIThread(new List<UIBankFeedStatementLine> { shown }, new UIBankFeedStatementLine(shown.BusinessObject), now, approved);
            Assert.Equal(MatchStatus.Matched, shown.MatchStatus);
            Assert.Equal(new DateTime(2026, 3, 2), shown.MatchedDate);

            // For an asset bank account, approving adds the amount: 100 + 30 = 130, and
            // unapproving takes it back to 100. For a liability account the sign flips: 100 − 30 =
            // 70.
            handler.RecalculateBalancesByApprovedStatement(bank, shown, approved, balance, now);
            Assert.Equal(130m, balance.CalculatedBalance);
            handler.RecalculateBalancesByUnapprovedStatement(bank, shown, balance);
            Assert.Equal(100m, balance.CalculatedBalance);
            handler.RecalculateBalancesByApprovedStatement(card, shown, approved, balance, now);
            Assert.Equal(70m, balance.CalculatedBalance);

            // A journal line dated after the bank balance date leaves the balance alone.
            handler.RecalculateBalancesByApprovedStatement(bank, shown, Journal(7, 30m, new DateTime(2026, 4, 1)), balance, now);
            Assert.Equal(70m, balance.CalculatedBalance);

            // Removing the match sets the line to Unmatched and clears the journal line on its
            // business object.
            handler.RemoveMatchJournalLineUsingUIThread(new List<UIBankFeedStatementLine>(), shown, now);
            Assert.Equal(MatchStatus.Unmatched, shown.MatchStatus);
            Assert.Null(shown.BusinessObject.JournalLine);
        }

        [Fact]
        public void ControlChangesRunOnTheDispatcherOfTheApplicationsThread()
        {
            var ran = false;
            // System.Windows.Application.Current must exist in the test process, or this line
            // throws.
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            // The returned task completes without running the action, because the action is only
            // queued on the dispatcher.
            new BankFeedsMatchTransactionUIThreadHandler().InvokeBoolAction(v => ran = v, true).Wait();
            Assert.False(ran);
            var frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => frame.Continue = false));
            // PushFrame pumps the dispatcher until the Background callback stops the frame, and
            // the action queued earlier runs during that pumping.
            Dispatcher.PushFrame(frame);
            Assert.True(ran);
        }

        /// <summary>Opens the match screen on the account and loads its list here rather than on a worker.</summary>
        private static BankFeedsMatchTransactionController Open(OpenCompanyFile file, int accountId)
        {
            var screen = file.Open<BankFeedsMatchTransactionController>(UIViewType.BankFeeds, new EntityInfo(new object[] { accountId }));
            screen.LoadDataOnBackgroundWorker = false;
            // LoadDataOnBackgroundWorker must be switched off first, so that this load runs before
            // ResetData returns.
            screen.ResetData();
            return screen;
        }

        [Fact]
        public void An_approved_match_stays_matched_after_reopening_and_its_journal_line_is_cleared()
        {
            const int Bank = 1, Expense = 2;
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Table<BankFeedAccount>().Add(new BankFeedAccount { Id = 1, AccountId = Bank });
                // The feed shows 110 leaving the bank today, which matches the payment of 110
                // recorded next.
                database.Table<BankFeedTransaction>().Add(new BankFeedTransaction { Id = 1, AccountId = Bank, Date = DateTime.Today, Amount = -110m, Description = "RENT DEC" });
                database.Save();
                // The payment is inserted through the service after Save; its Id is used in the
                // checks after reopening.
                var payment = file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = Bank, PaidAmount = 110m, DateOccurred = DateTime.Today, Memo = "Rent", Lines = { new CashPaymentLine { AccountId = Expense, Amount = 110m } } });

                var screen = Open(file, Bank);
                var line = screen.DataList.Single();
                // The line starts in the Approved status, which the approve step below turns into
                // Matched.
                Assert.Equal(MatchStatus.Approved, line.MatchStatus);
                Exception failure = null;
                // Each callback is supplied directly: the invoker runs actions at once, errors are
                // captured in failure, and completion does nothing.
                screen.ApproveTransaction(Bank, new[] { line }, BankFeedMatchingType.MatchApprove, a => a(), e => failure = e, () => { });
                Assert.Null(failure);
                Assert.Equal(MatchStatus.Matched, line.MatchStatus);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After reopening, the file holds a cleared journal line for the payment in the
                // bank account, and the feed transaction points at the payment's event.
                Assert.True(database.Table<ClearedJournalLine>().Single(r => r.AccountId == Bank && r.BusinessEventId == payment.Id).Cleared);
                Assert.Equal(payment.Id, database.Table<BankFeedTransaction>().Single().BusinessEventId);
                screen = Open(file, Bank);
                // The default filter no longer lists the approved line; switching to the Approved
                // filter brings it back as Matched.
                Assert.Empty(screen.DataList);
                screen.BankFeedsMatchTransactionFilter.SelectedTransactionType = BankFeedMatchTransactionFilterType.Approved;
                Assert.Equal(MatchStatus.Matched, screen.DataList.Single().MatchStatus);
            }
        }
    }
}
