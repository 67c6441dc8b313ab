/*
 * Holds an item's identifier, name and amount as one row of a top-selling items ranking.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsTopSellingItemsSummary : IBusinessInsightsTopSellingItemsSummary
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public decimal Amount { get; set; }
    }
}
