/*
 * Ties a bank feed transaction to a journal line; the interface member returns the same concrete
 * matched line through its interface type.
 */
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedJournalLine : IBankFeedJournalLine
    {
        public int BankFeedTransactionId { get; set; }
        public int JournalLineId { get; set; }
        public BankFeedsMatchJournalLine JournalLine { get; set; }

        IBankFeedsMatchJournalLine IBankFeedJournalLine.JournalLine => JournalLine;
    }
}
