/*
 * Holds a settable list of bank feed accounts.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IManageBankFeedsContainer : IObjectContainer
    {
        IList<IBankFeedAccount> BankFeedAccounts { get; set; }
    }
}
