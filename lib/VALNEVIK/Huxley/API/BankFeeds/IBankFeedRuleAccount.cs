namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A bank account a rule applies to, when it does not apply to all.</summary>
    public interface IBankFeedRuleAccount
    {
        int AccountId { get; set; }
    }
}
