/*
 * Gathers the lists one bank-feed matching pass works with: statement lines, journal lines, their
 * pairings, lines proposed by rules and approved lines. Each list starts empty, so readers get an
 * empty list rather than null unless a setter assigns null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    public class BankFeedMatchTransactions : IBankFeedMatchTransactions
    {
        public IList<IBankFeedStatementLine> BankTransactionLines { get; set; } = new List<IBankFeedStatementLine>();
        public IList<IBankFeedsMatchJournalLine> JournalLines { get; set; } = new List<IBankFeedsMatchJournalLine>();
        public IList<MatchBankTransactionsWithJournalLines> MatchBankTransactionsWithJournalLines { get; set; } = new List<MatchBankTransactionsWithJournalLines>();
        public IList<IBankFeedProposedLine> MatchBankTransactionsProposedFromRule { get; set; } = new List<IBankFeedProposedLine>();
        public IList<IBankFeedJournalLine> ApprovedBankFeedJournalLines { get; set; } = new List<IBankFeedJournalLine>();
    }
}
