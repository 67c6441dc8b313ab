/*
 * Read-only view of one top spending entry, holding an account id, an account name and an amount.
 * All three are passed through from the business object.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsTopSpendingSummary : UIObject<IBusinessInsightsTopSpendingSummary>
    {
        public UIBusinessInsightsTopSpendingSummary()
        {
        }

        public UIBusinessInsightsTopSpendingSummary(IBusinessInsightsTopSpendingSummary summary) : base(summary)
        {
        }

        public int AccountId => BusinessObject.AccountId;

        public string AccountName => BusinessObject.AccountName;

        public decimal Amount => BusinessObject.Amount;
    }
}
