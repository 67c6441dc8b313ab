namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A request to approve a statement line against a journal line or the transaction of a business event.</summary>
    public interface IBankFeedApproveJournalLine
    {
        int BankFeedTransactionId { get; }
        int? JournalLineId { get; }
        int? BusinessEventId { get; }
        string EventId { get; }
        int? BankFeedRuleId { get; }
        BankFeedMatchingType MatchingType { get; }
    }
}
