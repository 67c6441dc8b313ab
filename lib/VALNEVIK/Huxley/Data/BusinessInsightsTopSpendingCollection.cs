/*
 * Holds actual and budget top-spending rows. Each is created as an empty list, so both can be
 * enumerated on a new instance.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsTopSpendingCollection : IBusinessInsightsTopSpendingCollection
    {
        public IEnumerable<IBusinessInsightsTopSpendingSummary> Actual { get; set; } = new List<IBusinessInsightsTopSpendingSummary>();
        public IEnumerable<IBusinessInsightsTopSpendingSummary> Budget { get; set; } = new List<IBusinessInsightsTopSpendingSummary>();
    }
}
