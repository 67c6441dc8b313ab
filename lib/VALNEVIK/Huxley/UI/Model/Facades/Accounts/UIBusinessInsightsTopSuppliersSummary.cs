/*
 * Read-only view of one top supplier entry, holding a card id, a name and an amount. All three are
 * read from the business object on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsTopSuppliersSummary : UIObject<IBusinessInsightsTopSuppliersSummary>
    {
        public UIBusinessInsightsTopSuppliersSummary()
        {
        }

        public UIBusinessInsightsTopSuppliersSummary(IBusinessInsightsTopSuppliersSummary summary) : base(summary)
        {
        }

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public decimal Amount => BusinessObject.Amount;
    }
}
