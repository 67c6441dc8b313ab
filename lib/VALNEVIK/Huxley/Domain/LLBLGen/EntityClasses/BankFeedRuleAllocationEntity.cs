/*
 * One allocation line of a bank feed rule; Clone's memberwise copy shares nothing with the
 * original, since every member is a value type.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleAllocationEntity : IBankFeedRuleAllocation, ICloneable
    {
        public int LineNumber { get; set; }
        public int AccountId { get; set; }
        public BankFeedRuleAllocationType AllocationType { get; set; }
        public decimal AllocationValue { get; set; }
        public int? TaxCodeId { get; set; }
        public bool TaxInclusive { get; set; }
        /// <summary>
        /// Amount is neither written to nor read from Newtonsoft JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal Amount { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
