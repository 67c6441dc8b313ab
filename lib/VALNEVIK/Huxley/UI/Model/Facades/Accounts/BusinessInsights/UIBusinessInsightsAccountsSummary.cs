/*
 * Exposes one account's id, number, name and balance from an accounts-by-type summary for a
 * business insights list. Every getter reads the wrapped summary, and none of them can be set.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights
{
    public class UIBusinessInsightsAccountsSummary : UIObject<IBusinessInsightsAccountsByTypeSummary>
    {
        public UIBusinessInsightsAccountsSummary()
        {
        }

        public UIBusinessInsightsAccountsSummary(IBusinessInsightsAccountsByTypeSummary summary) : base(summary)
        {
        }

        public int AccountId => BusinessObject.AccountId;

        public string AccountNumber => BusinessObject.AccountNumber;

        public string AccountName => BusinessObject.AccountName;

        public decimal Balance => BusinessObject.Balance;
    }
}
