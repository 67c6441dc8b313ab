using System;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public static class BankFeedRuleExtensions
    {
        /// <summary>Works out each allocation line's share (its percentage) of a statement line's amount.</summary>
        public static void SetAllocationAmount(this IBankFeedRule rule, decimal amount)
        {
            foreach (var allocation in rule.BankFeedRuleAllocations)
            {
                allocation.Amount = Math.Round(amount * allocation.AllocationValue / 100m, 2);
            }
        }
    }
}
