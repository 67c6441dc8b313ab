using System;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A line of a statement that a bank feed delivered.</summary>
    public interface IBankFeedStatementLine
    {
        int BankFeedTransactionId { get; }
        DateTime Date { get; }
        decimal? Deposit { get; }
        decimal? Withdrawal { get; }
        /// <summary>Signed: money in positive, money out negative.</summary>
        decimal Amount { get; }
        BankFeedTransactionType Type { get; }
        string Description { get; }
        /// <summary>The customer a bank rule matched the line to.</summary>
        int? MatchedCardIdInRule { get; }
        /// <summary>The journal line the line is matched to; null when unmatched.</summary>
        IBankFeedsMatchJournalLine JournalLine { get; set; }
        /// <summary>The approved match of the line; null until approved.</summary>
        IBankFeedJournalLine ApprovedBankFeedJournalLine { get; set; }
        /// <summary>The proposal a bank feed rule makes for the line; null when no rule applies.</summary>
        IBankFeedProposedLine ProposedLine { get; set; }
    }
}
