/*
 * Holds the match state for a bank feed transaction: a balance date, the latest closing and
 * calculated balances as nullable decimals, the match transactions, and the applied rules and
 * journal lines.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BankFeedsMatchTransactionContainer : IBankFeedsMatchTransactionContainer
    {
        public DateTime? BankBalanceDate { get; set; }
        public decimal? BankLatestClosingBalance { get; set; }
        public decimal? CalculatedBalance { get; set; }
        public IBankFeedMatchTransactions MatchTransactions { get; set; }
        /// <summary>
        /// These two start as empty lists, so they can be enumerated without a null check unless a
        /// caller assigns null.
        /// </summary>
        public IEnumerable<IBankFeedRule> AppliedTransactionRules { get; set; } = new List<IBankFeedRule>();
        public IEnumerable<IBankFeedJournalLine> BankFeedJournalLines { get; set; } = new List<IBankFeedJournalLine>();
    }
}
