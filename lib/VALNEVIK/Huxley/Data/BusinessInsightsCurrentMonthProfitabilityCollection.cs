/*
 * Holds actual and budget profitability rows for the current month. Each is an empty list at
 * construction, so a reader can enumerate both without first checking for null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCurrentMonthProfitabilityCollection : IBusinessInsightsCurrentMonthProfitabilityCollection
    {
        public IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Actual { get; set; } = new List<IBusinessInsightsCurrentMonthProfitabilitySummary>();
        public IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Budget { get; set; } = new List<IBusinessInsightsCurrentMonthProfitabilitySummary>();
    }
}
