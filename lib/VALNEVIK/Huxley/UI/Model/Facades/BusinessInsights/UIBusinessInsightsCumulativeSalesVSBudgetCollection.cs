/*
 * Exposes the actual and budget month series of a sales-versus-budget collection as raw summary
 * sequences. The two series can then be read side by side without any UI wrapping.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsCumulativeSalesVSBudgetCollection : UIObject<IBusinessInsightsCumulativeSalesVSBudgetCollection>
    {
        public UIBusinessInsightsCumulativeSalesVSBudgetCollection()
        {
        }

        public UIBusinessInsightsCumulativeSalesVSBudgetCollection(IBusinessInsightsCumulativeSalesVSBudgetCollection collection) : base(collection)
        {
        }

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Actual => BusinessObject.Actual;

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Budget => BusinessObject.Budget;
    }
}
