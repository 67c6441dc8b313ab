/*
 * Holds one item's sales, cost of sales and profit margin as stored values. Nothing here derives
 * the margin from the other two.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsItemProfitMarginSummary : IBusinessInsightsItemProfitMarginSummary
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public decimal Sales { get; set; }
        public decimal CostOfSales { get; set; }
        public decimal ProfitMargin { get; set; }
    }
}
