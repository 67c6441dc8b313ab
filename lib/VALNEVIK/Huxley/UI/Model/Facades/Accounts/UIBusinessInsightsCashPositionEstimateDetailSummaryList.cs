/*
 * A list of cash position estimate detail wrappers. The constructor hands the business items
 * unchanged to the UIModelList base, and this class adds no behaviour of its own.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCashPositionEstimateDetailSummaryList : UIModelList<UIBusinessInsightsCashPositionEstimateDetailSummary, IBusinessInsightsCashPositionEstimateDetailSummary>
    {
        public UIBusinessInsightsCashPositionEstimateDetailSummaryList()
        {
        }

        public UIBusinessInsightsCashPositionEstimateDetailSummaryList(IEnumerable<IBusinessInsightsCashPositionEstimateDetailSummary> items) : base(items)
        {
        }
    }
}
