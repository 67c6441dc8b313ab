using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The cash position estimate's transactions as one record: the rows, and the money in, out and left over.</summary>
    public class UIBusinessInsightsCashPositionEstimateDetailSummaryFlat : UIObject<UIBusinessInsightsCashPositionEstimateDetailSummaryList>
    {
        public UIBusinessInsightsCashPositionEstimateDetailSummaryFlat()
        {
        }

        public UIBusinessInsightsCashPositionEstimateDetailSummaryFlat(UIBusinessInsightsCashPositionEstimateDetailSummaryList rows) : base(rows)
        {
        }

        public IEnumerable<UIBusinessInsightsCashPositionEstimateDetailSummary> Rows => BusinessObject;

        public decimal MoneyIn => BusinessObject.Sum(r => r.MoneyIn);

        public decimal MoneyOut => BusinessObject.Sum(r => r.MoneyOut);

        public decimal Net => MoneyIn - MoneyOut;
    }
}
