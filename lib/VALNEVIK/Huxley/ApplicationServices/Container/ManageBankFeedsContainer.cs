/*
 * Holds the list of bank feed accounts; it starts null until a caller assigns a list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ManageBankFeedsContainer : IManageBankFeedsContainer
    {
        public IList<IBankFeedAccount> BankFeedAccounts { get; set; }
    }
}
