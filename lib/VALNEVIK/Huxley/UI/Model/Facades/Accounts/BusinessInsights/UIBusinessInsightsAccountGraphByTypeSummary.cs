/*
 * Exposes one account sub-type and its balance to a business insights graph as read-only values
 * from the wrapped summary. Description is a plain auto-property that raises no change
 * notification when set, so it must be filled before display.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights
{
    public class UIBusinessInsightsAccountGraphByTypeSummary : UIObject<IBusinessInsightsAccountGraphByTypeSummary>
    {
        public UIBusinessInsightsAccountGraphByTypeSummary()
        {
        }

        public UIBusinessInsightsAccountGraphByTypeSummary(IBusinessInsightsAccountGraphByTypeSummary summary) : base(summary)
        {
        }

        public SubAccountType Type => BusinessObject.Type;

        public decimal Balance => BusinessObject.Balance;

        /// <summary>The sub-type as the screen shows it; set by the controller.</summary>
        public string Description { get; set; }
    }
}
