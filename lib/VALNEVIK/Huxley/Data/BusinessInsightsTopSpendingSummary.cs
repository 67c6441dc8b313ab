/*
 * Holds an account's identifier, name and amount as one row of a top-spending series.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsTopSpendingSummary : IBusinessInsightsTopSpendingSummary
    {
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public decimal Amount { get; set; }
    }
}
