namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A condition of a rule: a field of the statement line (BankFeedRuleCriteriaField), how it is compared (BankFeedRuleCriteriaMatch) and the value.</summary>
    public interface IBankFeedRuleCondition
    {
        int CriteriaField { get; set; }
        int CriteriaMatch { get; set; }
        string CriteriaValue { get; set; }
    }
}
