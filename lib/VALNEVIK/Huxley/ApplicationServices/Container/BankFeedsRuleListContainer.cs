/*
 * Holds a settable sequence of bank feed rules that stays null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BankFeedsRuleListContainer : IBankFeedsRuleListContainer
    {
        public IEnumerable<IBankFeedRule> BankFeedRules { get; set; }
    }
}
