using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The linked accounts saved together, with the accounts they may link to.</summary>
    public interface ILinkedAccountsContainer : IObjectContainer
    {
        IList<IDefaultAccountSetting> DefaultAccountSetting { get; set; }
        IEnumerable<IAccount> AccountList { get; }
    }
}
