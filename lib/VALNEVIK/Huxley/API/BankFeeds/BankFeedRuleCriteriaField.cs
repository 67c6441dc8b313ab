namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>The part of a statement line a rule's condition looks at.</summary>
    public enum BankFeedRuleCriteriaField
    {
        StatementLineDescription,
        StatementLineAmount
    }
}
