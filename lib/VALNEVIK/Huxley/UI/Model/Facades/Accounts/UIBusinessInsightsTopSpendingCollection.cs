/*
 * Read-only view of top spending as two parallel series, actual and budget. Each series is
 * returned as the business object's enumerable of IBusinessInsightsTopSpendingSummary, not as UI
 * wrappers.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsTopSpendingCollection : UIObject<IBusinessInsightsTopSpendingCollection>
    {
        public UIBusinessInsightsTopSpendingCollection()
        {
        }

        public UIBusinessInsightsTopSpendingCollection(IBusinessInsightsTopSpendingCollection collection) : base(collection)
        {
        }

        public IEnumerable<IBusinessInsightsTopSpendingSummary> Actual => BusinessObject.Actual;

        public IEnumerable<IBusinessInsightsTopSpendingSummary> Budget => BusinessObject.Budget;
    }
}
