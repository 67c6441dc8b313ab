using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.UI.API.Helpers
{
    /// <summary>The comparisons a rule's condition may use on a statement line's text and on its amount.</summary>
    public static class BankFeedRuleCriteriaMatchHelper
    {
        public static IEnumerable<BankFeedRuleCriteriaMatch> GetStringRuleCriteriaMatch()
        {
            return new[] { BankFeedRuleCriteriaMatch.StringIs, BankFeedRuleCriteriaMatch.StringStartsWith, BankFeedRuleCriteriaMatch.StringContains };
        }

        public static IEnumerable<BankFeedRuleCriteriaMatch> GetNumericRuleCriteriaMatch()
        {
            return new[] { BankFeedRuleCriteriaMatch.NumericEquals, BankFeedRuleCriteriaMatch.NumericGreaterThan, BankFeedRuleCriteriaMatch.NumericLessThan };
        }
    }
}
