/*
 * One aged receivables figure, with a description, the period it falls in, and the amount.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsAgedReceivableSummary : IBusinessInsightsAgedReceivableSummary
    {
        public string Description { get; set; }
        public string Period { get; set; }
        public decimal Amount { get; set; }
    }
}
