using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The accounts whose opening balances are entered, saved together.</summary>
    public interface IBalancesAccountContainer : IObjectContainer
    {
        IList<IAccount> Accounts { get; set; }
    }
}
