/*
 * Pairs a description with an amount as one row of pending sales.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsPendingSalesSummary : IBusinessInsightsPendingSalesSummary
    {
        public string Description { get; set; }
        public decimal Amount { get; set; }
    }
}
