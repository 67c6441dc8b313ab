/*
 * Groups cumulative profit and loss summaries into income, expenses and profit series. Each series
 * starts as an empty list, so a collection that was never filled enumerates as empty rather than
 * failing on null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativePLCollection : IBusinessInsightsCumulativePLCollection
    {
        public IEnumerable<IBusinessInsightsCumulativePLSummary> Income { get; set; } = new List<IBusinessInsightsCumulativePLSummary>();
        public IEnumerable<IBusinessInsightsCumulativePLSummary> Expenses { get; set; } = new List<IBusinessInsightsCumulativePLSummary>();
        public IEnumerable<IBusinessInsightsCumulativePLSummary> Profit { get; set; } = new List<IBusinessInsightsCumulativePLSummary>();
    }
}
