using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The opening balances changed on the setup assistant's accounts page, by account id.</summary>
    public interface IESAAccountsContainer : IObjectContainer
    {
        Dictionary<int, decimal> AccountBalance { get; set; }
    }
}
