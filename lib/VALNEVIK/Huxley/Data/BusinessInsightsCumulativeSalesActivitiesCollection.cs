/*
 * Groups four monthly cumulative sales series, one for each document kind: quotes, orders,
 * invoices and credit notes.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativeSalesActivitiesCollection : IBusinessInsightsCumulativeSalesActivitiesCollection
    {
        /// <summary>
        /// Each series starts as an empty list, so any property of a new instance can be enumerated
        /// without a null check. A setter can still assign null.
        /// </summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Quote { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> CreditNote { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
    }
}
