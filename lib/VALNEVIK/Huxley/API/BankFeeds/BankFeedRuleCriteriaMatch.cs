namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>How a rule's condition compares the statement line with its value.</summary>
    public enum BankFeedRuleCriteriaMatch
    {
        NotUsed,
        StringIs,
        StringStartsWith,
        StringContains,
        NumericEquals,
        NumericGreaterThan,
        NumericLessThan
    }
}
