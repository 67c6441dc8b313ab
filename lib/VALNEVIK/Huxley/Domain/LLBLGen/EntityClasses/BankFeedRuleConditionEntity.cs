/*
 * One condition of a bank feed rule, held as field and match codes plus a value; Clone's
 * memberwise copy shares only the immutable value string.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleConditionEntity : IBankFeedRuleCondition, ICloneable
    {
        public int CriteriaField { get; set; }
        public int CriteriaMatch { get; set; }
        public string CriteriaValue { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
