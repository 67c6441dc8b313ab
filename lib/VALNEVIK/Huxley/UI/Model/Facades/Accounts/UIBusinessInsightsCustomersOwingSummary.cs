/*
 * Read-only view of one customer who owes money. It exposes the card id, card name, total amount
 * and overdue part, each read directly from the business object.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCustomersOwingSummary : UIObject<IBusinessInsightsCustomersOwingSummary>
    {
        public UIBusinessInsightsCustomersOwingSummary()
        {
        }

        public UIBusinessInsightsCustomersOwingSummary(IBusinessInsightsCustomersOwingSummary summary) : base(summary)
        {
        }

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public decimal Amount => BusinessObject.Amount;

        public decimal Overdue => BusinessObject.Overdue;
    }
}
