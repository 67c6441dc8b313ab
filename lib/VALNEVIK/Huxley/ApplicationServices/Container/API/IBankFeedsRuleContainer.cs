/*
 * Holds one bank feed rule, which can be replaced.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IBankFeedsRuleContainer : IObjectContainer
    {
        IBankFeedRule BankFeedRule { get; set; }
    }
}
