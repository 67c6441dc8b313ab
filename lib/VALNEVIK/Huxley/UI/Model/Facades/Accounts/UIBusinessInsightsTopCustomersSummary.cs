/*
 * Read-only view of one top customer entry, holding a card id, a name and an amount. All three are
 * passed through from the business object.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsTopCustomersSummary : UIObject<IBusinessInsightsTopCustomersSummary>
    {
        public UIBusinessInsightsTopCustomersSummary()
        {
        }

        public UIBusinessInsightsTopCustomersSummary(IBusinessInsightsTopCustomersSummary summary) : base(summary)
        {
        }

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public decimal Amount => BusinessObject.Amount;
    }
}
