/*
 * Read-only view of current-month profitability as two parallel series, actual and budget. Each
 * series is returned as the business object's own enumerable of summaries, unwrapped.
 * UIBusinessInsightsCurrentMonthProfitabilitySummary can wrap a single entry.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCurrentMonthProfitabilityCollection : UIObject<IBusinessInsightsCurrentMonthProfitabilityCollection>
    {
        public UIBusinessInsightsCurrentMonthProfitabilityCollection()
        {
        }

        public UIBusinessInsightsCurrentMonthProfitabilityCollection(IBusinessInsightsCurrentMonthProfitabilityCollection collection) : base(collection)
        {
        }

        public IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Actual => BusinessObject.Actual;

        public IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Budget => BusinessObject.Budget;
    }
}
