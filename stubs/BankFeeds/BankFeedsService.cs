// Stands in for the online bank feed server, which can't be reached here: every request for new
// bank feed transactions fails to communicate, so no feed lines arrive and no subscription is
// reported as active.
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.BankFeeds
{
    public class BankFeedsService : IBankFeedsService
    {
        public BankFeedsService(CompanyFileDatabase database)
        {
        }

        public IBankFeedRequestResult RetrieveOnlineTransactions(string authenticationToken)
        {
            return new BankFeedRequestResult { TranslatorResult = TranslatorResult.CommunicationFailure, EntitlementStatus = BankFeedEntitlementStatus.Unknown };
        }

        private class BankFeedRequestResult : IBankFeedRequestResult
        {
            public TranslatorResult TranslatorResult { get; set; }
            public BankFeedEntitlementStatus EntitlementStatus { get; set; }
            public bool MoreDataAvailable { get; set; }
            public bool BankAccountFieldPartiallyHeld { get; set; }
            public System.Collections.Generic.Dictionary<int, int> NewFeedInfo { get; set; }
        }
    }
}
