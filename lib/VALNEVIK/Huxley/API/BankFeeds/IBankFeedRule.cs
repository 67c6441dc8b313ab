using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A rule that turns the bank feed lines it matches into transactions of its type.</summary>
    public interface IBankFeedRule : IAggregateRoot
    {
        string Name { get; set; }
        BankFeedRuleType RuleType { get; set; }
        bool IsActive { get; set; }
    }
}
