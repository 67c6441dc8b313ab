/*
 * Holds actual and budget cumulative sales series side by side. Each starts as an empty list, so
 * either can be enumerated before anything assigns it.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativeSalesVSBudgetCollection : IBusinessInsightsCumulativeSalesVSBudgetCollection
    {
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Actual { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Budget { get; set; } = new List<IBusinessInsightsCumulativeSalesSummary>();
    }
}
