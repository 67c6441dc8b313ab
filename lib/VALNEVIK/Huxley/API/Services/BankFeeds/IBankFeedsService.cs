using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.BankFeeds
{
    /// <summary>The bank feed server: the transactions the banks have sent since the last request.</summary>
    public interface IBankFeedsService : IServiceBase
    {
        IBankFeedRequestResult RetrieveOnlineTransactions(string authenticationToken);
    }
}
