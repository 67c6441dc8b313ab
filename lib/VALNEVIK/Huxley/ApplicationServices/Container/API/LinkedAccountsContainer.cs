/*
 * Pairs default account settings with a sequence of accounts; both are settable and start null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class LinkedAccountsContainer : ILinkedAccountsContainer
    {
        public IList<IDefaultAccountSetting> DefaultAccountSetting { get; set; }
        public IEnumerable<IAccount> AccountList { get; set; }
    }
}
