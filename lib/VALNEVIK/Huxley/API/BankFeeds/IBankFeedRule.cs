using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A rule that turns the bank feed lines it matches into transactions of its type.</summary>
    public interface IBankFeedRule : IAggregateRoot
    {
        string Name { get; set; }
        BankFeedRuleType RuleType { get; set; }
        bool IsActive { get; set; }
        bool ApplyToAllAccounts { get; set; }
        int Priority { get; set; }
        string Memo { get; set; }
        int? CardId { get; set; }
        IList<IBankFeedRuleAccount> BankFeedRuleAccounts { get; }
        IList<IBankFeedRuleCondition> BankFeedRuleConditions { get; }
        IList<IBankFeedRuleAllocation> BankFeedRuleAllocations { get; }
    }
}
