/*
 * Names one account a bank feed rule applies to; Clone gives an independent copy.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleAccountEntity : IBankFeedRuleAccount, ICloneable
    {
        public int AccountId { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
