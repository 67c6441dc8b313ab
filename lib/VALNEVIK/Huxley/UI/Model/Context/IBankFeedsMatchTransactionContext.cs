/*
 * Declares the bank feeds matching screen's operations. It lists transactions by account with
 * cached results, hides and unhides feed transactions, and approves or unapproves them. It also
 * proposes lines from chosen rules and exposes a cancellation token source for company file work.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IBankFeedsMatchTransactionContext : IUIContext
    {
        /// <summary>
        /// Passing true for ignoreCachedTransactions asks for the transactions to be loaded afresh
        /// instead of taken from the cache.
        /// </summary>
        IBankFeedsMatchTransactionContainer GetMatchTransactionsByAccountId(IBankFeedsMatchTransactionFilter filter, bool ignoreCachedTransactions = false);
        DateTime? GetBankFeedLastRequestDate();
        /// <summary>
        /// Takes any number of set types, so a single call can drop several caches.
        /// </summary>
        void ResetCachedObjects(params SetType[] setTypes);
        bool HasUnassociatedAccountWithBankTransaction();
        int? GetSelectedBankFeedAccount();
        void HideTransactions(IEnumerable<int> bankFeedTransactionIds);
        void UnhideTransactions(IEnumerable<int> bankFeedTransactionIds);
        /// <summary>
        /// Approval returns a new container for the account, which the screen can show in place of
        /// the old one.
        /// </summary>
        IBankFeedsMatchTransactionContainer ApproveTransaction(int accountId, IList<IBankFeedApproveJournalLine> approveJournalLines);
        void UnapproveTransaction(IList<IBankFeedJournalLine> bankFeedJournalLines);
        /// <summary>
        /// Returns the proposed lines for the account that follow from the chosen rule ids.
        /// </summary>
        IEnumerable<IBankFeedProposedLine> GetProposedTransactionsBasedOnRules(int accountId, int[] bankFeedRuleIds);
        CancellationTokenSource CancellationCompanyFileCancellationTokenSource { get; }
    }
}
