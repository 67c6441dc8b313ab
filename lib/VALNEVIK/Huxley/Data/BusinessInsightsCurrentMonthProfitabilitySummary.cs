/*
 * Pairs a description with an amount as one row of current-month profitability figures.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCurrentMonthProfitabilitySummary : IBusinessInsightsCurrentMonthProfitabilitySummary
    {
        public string Description { get; set; }
        public decimal Amount { get; set; }
    }
}
