/*
 * Wraps one bank feed rule for reading or replacing; it starts null.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BankFeedsRuleContainer : IBankFeedsRuleContainer
    {
        public IBankFeedRule BankFeedRule { get; set; }
    }
}
