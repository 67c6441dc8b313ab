/*
 * Presents one item's sales, cost of sales and profit margin for business insights, all read from
 * the wrapped summary. ProfitMargin is taken as given; nothing here derives it from Sales and
 * CostOfSales.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights
{
    public class UIBusinessInsightsItemProfitMarginSummary : UIObject<IBusinessInsightsItemProfitMarginSummary>
    {
        public UIBusinessInsightsItemProfitMarginSummary()
        {
        }

        public UIBusinessInsightsItemProfitMarginSummary(IBusinessInsightsItemProfitMarginSummary summary) : base(summary)
        {
        }

        public int ItemId => BusinessObject.ItemId;

        public string ItemName => BusinessObject.ItemName;

        public decimal Sales => BusinessObject.Sales;

        public decimal CostOfSales => BusinessObject.CostOfSales;

        public decimal ProfitMargin => BusinessObject.ProfitMargin;
    }
}
