/*
 * Read-only view of one supplier who is owed money. It exposes the card id, card name, total
 * amount and overdue part, each read straight from the business object.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsSuppliersOwedSummary : UIObject<IBusinessInsightsSuppliersOwedSummary>
    {
        public UIBusinessInsightsSuppliersOwedSummary()
        {
        }

        public UIBusinessInsightsSuppliersOwedSummary(IBusinessInsightsSuppliersOwedSummary summary) : base(summary)
        {
        }

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public decimal Amount => BusinessObject.Amount;

        public decimal Overdue => BusinessObject.Overdue;
    }
}
