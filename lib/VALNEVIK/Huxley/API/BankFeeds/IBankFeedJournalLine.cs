namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>An approved match: a bank feed transaction and the journal line it was matched to.</summary>
    public interface IBankFeedJournalLine
    {
        int BankFeedTransactionId { get; }
        int JournalLineId { get; }
        IBankFeedsMatchJournalLine JournalLine { get; }
    }
}
