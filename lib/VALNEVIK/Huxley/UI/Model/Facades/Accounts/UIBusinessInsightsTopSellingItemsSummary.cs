/*
 * Read-only view of one top-selling item entry, holding an item id, a name and an amount. All
 * three are read from the business object on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsTopSellingItemsSummary : UIObject<IBusinessInsightsTopSellingItemsSummary>
    {
        public UIBusinessInsightsTopSellingItemsSummary()
        {
        }

        public UIBusinessInsightsTopSellingItemsSummary(IBusinessInsightsTopSellingItemsSummary summary) : base(summary)
        {
        }

        public int ItemId => BusinessObject.ItemId;

        public string ItemName => BusinessObject.ItemName;

        public decimal Amount => BusinessObject.Amount;
    }
}
