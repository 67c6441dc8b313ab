/*
 * Wraps a stored statement line together with whatever the match screen holds for it, such as a
 * journal line match, an approval, a rule proposal or suggested match ids, and passes the line's
 * own figures straight through. Every pass-through reads BankTransactionLine, so it must be set
 * before any of them is read.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    /// <summary>A stored statement line as the match screen lists it, with its match, rule proposal, suggestions or approval.</summary>
    public class BankFeedStatementLine : IBankFeedStatementLine
    {
        public IBankFeedStatementLine BankTransactionLine { get; set; }
        public MatchBankTransactionsWithJournalLines MatchBankTransactionsWithJournalLine { get; set; }
        public IBankFeedsMatchJournalLine JournalLine { get; set; }
        public IBankFeedJournalLine ApprovedBankFeedJournalLine { get; set; }
        public IBankFeedProposedLine ProposedLine { get; set; }
        public IEnumerable<int> SuggestedMatches { get; set; }

        public int BankFeedTransactionId => BankTransactionLine.BankFeedTransactionId;
        public DateTime Date => BankTransactionLine.Date;
        public decimal Amount => BankTransactionLine.Amount;
        public decimal? Deposit => BankTransactionLine.Deposit;
        public decimal? Withdrawal => BankTransactionLine.Withdrawal;
        public BankFeedTransactionType Type => BankTransactionLine.Type;
        public string Description => BankTransactionLine.Description;
        /// <summary>
        /// A proposal, when present, decides the card even if its CardId is null; only when there
        /// is no proposal does the stored line's rule card show through.
        /// </summary>
        public int? MatchedCardIdInRule => ProposedLine != null ? ProposedLine.CardId : BankTransactionLine.MatchedCardIdInRule;
    }
}
