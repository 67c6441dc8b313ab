using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    /// <summary>An account's statement lines with the journal lines, suggested matches, rule proposals and approvals about them.</summary>
    public interface IBankFeedMatchTransactions
    {
        IList<IBankFeedStatementLine> BankTransactionLines { get; }
        IList<IBankFeedsMatchJournalLine> JournalLines { get; }
        IList<MatchBankTransactionsWithJournalLines> MatchBankTransactionsWithJournalLines { get; }
        IList<IBankFeedProposedLine> MatchBankTransactionsProposedFromRule { get; }
        IList<IBankFeedJournalLine> ApprovedBankFeedJournalLines { get; }
    }
}
