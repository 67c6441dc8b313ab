/*
 * Pairs two monthly cumulative sales series, orders and invoices. Both start as empty lists, so a
 * new instance can be enumerated without null checks.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativeSalesForecastCollection : IBusinessInsightsCumulativeSalesForecastCollection
    {
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
    }
}
