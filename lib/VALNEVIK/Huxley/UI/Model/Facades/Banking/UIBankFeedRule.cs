using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIBankFeedRule : UIEntity<IBankFeedRule>
    {
        public UIBankFeedRule()
        {
        }

        public UIBankFeedRule(IBankFeedRule rule) : base(rule)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public BankFeedRuleType RuleType
        {
            get { return BusinessObject.RuleType; }
            set { BusinessObject.RuleType = value; OnPropertyChanged(nameof(RuleType)); }
        }

        public bool IsActive
        {
            get { return BusinessObject.IsActive; }
            set { BusinessObject.IsActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        /// <summary>Whether the rule makes one line for the whole statement line (no memo, card or split); the screen's choice, not stored.</summary>
        public bool IsSummaryRule { get; set; }
    }
}
