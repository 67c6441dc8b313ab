/*
 * Lists the company's bank feed accounts and reports as a bool whether bank feeds are set up.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.BankFeeds
{
    public interface IBankFeedAccountService : IServiceBase
    {
        IEnumerable<IBankFeedAccount> GetBankFeedAccounts();
        bool IsBankFeedsSetup();
    }
}
