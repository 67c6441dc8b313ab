/*
 * Read-only view of one current-month profitability entry, holding a description and an amount.
 * Both values are passed through from the business object on each read.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCurrentMonthProfitabilitySummary : UIObject<IBusinessInsightsCurrentMonthProfitabilitySummary>
    {
        public UIBusinessInsightsCurrentMonthProfitabilitySummary()
        {
        }

        public UIBusinessInsightsCurrentMonthProfitabilitySummary(IBusinessInsightsCurrentMonthProfitabilitySummary summary) : base(summary)
        {
        }

        public string Description => BusinessObject.Description;

        public decimal Amount => BusinessObject.Amount;
    }
}
