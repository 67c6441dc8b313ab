using System;
using System.Collections.Generic;
using System.Windows.Threading;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using Xunit;

namespace Huxley.Tests
{
    public class BankFeedMatchTests
    {
        private class Balance : IRecalculateBalanceProvider
        {
            public decimal? CalculatedBalance { get; set; }
            public bool IsBankClosingBalanceUnavailable { get; set; }
            public DateTime? BankBalanceDate { get; set; }
        }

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
            Action<Action> now = a => a();
            var shown = new UIBankFeedStatementLine(new BankFeedTransaction { Id = 7, Amount = 30m, Date = new DateTime(2026, 3, 2) });
            var approved = Journal(7, 30m, new DateTime(2026, 3, 2));
            var bank = new UIAccountLookup(new Account { AccountType = AccountType.Asset });
            var card = new UIAccountLookup(new Account { AccountType = AccountType.Liability });
            var balance = new Balance { CalculatedBalance = 100m, BankBalanceDate = new DateTime(2026, 3, 31) };

            handler.UpdateMatchInfoUsingUIThread(new List<UIBankFeedStatementLine> { shown }, new UIBankFeedStatementLine(shown.BusinessObject), now, approved);
            Assert.Equal(MatchStatus.Matched, shown.MatchStatus);
            Assert.Equal(new DateTime(2026, 3, 2), shown.MatchedDate);

            handler.RecalculateBalancesByApprovedStatement(bank, shown, approved, balance, now);
            Assert.Equal(130m, balance.CalculatedBalance);
            handler.RecalculateBalancesByUnapprovedStatement(bank, shown, balance);
            Assert.Equal(100m, balance.CalculatedBalance);
            handler.RecalculateBalancesByApprovedStatement(card, shown, approved, balance, now);
            Assert.Equal(70m, balance.CalculatedBalance);

            // A journal line dated after the bank balance date leaves the balance alone.
            handler.RecalculateBalancesByApprovedStatement(bank, shown, Journal(7, 30m, new DateTime(2026, 4, 1)), balance, now);
            Assert.Equal(70m, balance.CalculatedBalance);

            handler.RemoveMatchJournalLineUsingUIThread(new List<UIBankFeedStatementLine>(), shown, now);
            Assert.Equal(MatchStatus.Unmatched, shown.MatchStatus);
            Assert.Null(shown.BusinessObject.JournalLine);
        }

        [Fact]
        public void ControlChangesRunOnTheDispatcherOfTheApplicationsThread()
        {
            var ran = false;
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            new BankFeedsMatchTransactionUIThreadHandler().InvokeBoolAction(v => ran = v, true).Wait();
            Assert.False(ran);
            var frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
            Assert.True(ran);
        }
    }
}
