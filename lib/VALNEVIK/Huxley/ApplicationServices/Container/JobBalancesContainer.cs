/*
 * Holds a list of job balances beside a separate map of balances to amounts.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class JobBalancesContainer : IJobBalancesContainer
    {
        public IList<IJobBalance> JobBalanceList { get; set; }
        /// <summary>
        /// Maps IJobBalance entries to decimal amounts; it starts null, so a caller must assign a
        /// dictionary before adding.
        /// </summary>
        public IDictionary<IJobBalance, decimal> JobBalancesUpdatedList { get; set; }
    }
}
