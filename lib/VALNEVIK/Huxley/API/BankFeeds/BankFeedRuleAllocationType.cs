namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>How a rule's allocation line takes its share: a percentage of the line, to an account.</summary>
    public enum BankFeedRuleAllocationType
    {
        AccountName_AccountCode
    }
}
