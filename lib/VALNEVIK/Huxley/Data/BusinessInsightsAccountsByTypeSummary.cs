/*
 * One account in a business insights list, with its id, number, name and balance.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsAccountsByTypeSummary : IBusinessInsightsAccountsByTypeSummary
    {
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public decimal Balance { get; set; }
    }
}
