using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>What one request for new bank feed transactions brought back.</summary>
    public interface IBankFeedRequestResult
    {
        TranslatorResult TranslatorResult { get; }
        BankFeedEntitlementStatus EntitlementStatus { get; }
        bool MoreDataAvailable { get; }
        bool BankAccountFieldPartiallyHeld { get; set; }
        /// <summary>The number of new feed lines of each bank feed account, by account id.</summary>
        Dictionary<int, int> NewFeedInfo { get; set; }
    }
}
