namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A rule's proposal for a statement line; the business event is filled in once its transaction is recorded.</summary>
    public interface IBankFeedProposedLine
    {
        int BankFeedTransactionId { get; }
        int BankFeedRuleId { get; }
        BankFeedRuleType RuleType { get; }
        int? CardId { get; }
        string Memo { get; }
        int? BusinessEventId { get; set; }
        string EventId { get; set; }
    }
}
