/*
 * Read-only view of one customer's aged receivable figures: the record id, the name, the total
 * amount and the overdue part. Each property reads the wrapped business object on every access,
 * with no caching and no setters.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsAgedReceivableByCustomerSummary : UIObject<IBusinessInsightsAgedReceivableByCustomerSummary>
    {
        public UIBusinessInsightsAgedReceivableByCustomerSummary()
        {
        }

        public UIBusinessInsightsAgedReceivableByCustomerSummary(IBusinessInsightsAgedReceivableByCustomerSummary summary) : base(summary)
        {
        }

        public int CustomerDataRecordId => BusinessObject.CustomerDataRecordId;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal Amount => BusinessObject.Amount;

        public decimal Overdue => BusinessObject.Overdue;
    }
}
