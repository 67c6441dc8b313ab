/*
 * Defines a bank feed rule: name, type, priority, memo, optional card, and lists of the accounts
 * it applies to, its conditions and its allocation lines. A new rule starts active and applied to
 * all accounts. Clone gives a copy whose three lists are new and filled with clones of each entry,
 * so editing the copy's lists leaves the original rule unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedRule : IBankFeedRule, ICloneable
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public BankFeedRuleType RuleType { get; set; }
        public bool IsActive { get; set; } = true;
        public bool ApplyToAllAccounts { get; set; } = true;
        public int Priority { get; set; }
        public string Memo { get; set; }
        public int? CardId { get; set; }
        public IList<IBankFeedRuleAccount> BankFeedRuleAccounts { get; set; } = new List<IBankFeedRuleAccount>();
        public IList<IBankFeedRuleCondition> BankFeedRuleConditions { get; set; } = new List<IBankFeedRuleCondition>();
        public IList<IBankFeedRuleAllocation> BankFeedRuleAllocations { get; set; } = new List<IBankFeedRuleAllocation>();

        /// <summary>A copy of the rule with copies of its accounts, conditions and allocation lines.</summary>
        public object Clone()
        {
            var copy = (BankFeedRule)MemberwiseClone();
            // Each entry must implement ICloneable or the cast throws; MemberwiseClone alone would
            // leave both rules sharing the same three lists.
            copy.BankFeedRuleAccounts = BankFeedRuleAccounts.Select(a => (IBankFeedRuleAccount)((ICloneable)a).Clone()).ToList();
            copy.BankFeedRuleConditions = BankFeedRuleConditions.Select(c => (IBankFeedRuleCondition)((ICloneable)c).Clone()).ToList();
            copy.BankFeedRuleAllocations = BankFeedRuleAllocations.Select(a => (IBankFeedRuleAllocation)((ICloneable)a).Clone()).ToList();
            return copy;
        }
    }
}
