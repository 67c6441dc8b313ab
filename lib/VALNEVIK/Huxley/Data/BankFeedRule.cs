using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedRule : IBankFeedRule
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public BankFeedRuleType RuleType { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
