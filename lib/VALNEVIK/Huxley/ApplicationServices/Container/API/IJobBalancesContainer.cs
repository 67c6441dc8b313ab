using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A job's opening balances, and those changed with their new amounts.</summary>
    public interface IJobBalancesContainer : IObjectContainer
    {
        IList<IJobBalance> JobBalanceList { get; set; }
        IDictionary<IJobBalance, decimal> JobBalancesUpdatedList { get; set; }
    }
}
