/*
 * Gives, read-only, the bank feed rules for a list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IBankFeedsRuleListContainer : IObjectContainer
    {
        IEnumerable<IBankFeedRule> BankFeedRules { get; }
    }
}
