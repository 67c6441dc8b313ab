using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Data;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    /// <summary>A bank feed rule as the rule screen makes it, its type given by number; kept as the rule it is.</summary>
    public class BankFeedRuleEntity : BankFeedRule
    {
        public new int RuleType
        {
            get { return (int)base.RuleType; }
            set { base.RuleType = (BankFeedRuleType)value; }
        }
    }
}
