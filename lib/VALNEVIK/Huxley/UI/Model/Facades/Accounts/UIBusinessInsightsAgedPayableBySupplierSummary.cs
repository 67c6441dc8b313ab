/*
 * Read-only view of one supplier's aged payable figures. Each property reads straight through to
 * the wrapped business object on every access, so nothing is cached and the values always match
 * that object. There are no setters, so no property-changed notifications are raised.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsAgedPayableBySupplierSummary : UIObject<IBusinessInsightsAgedPayableBySupplierSummary>
    {
        public UIBusinessInsightsAgedPayableBySupplierSummary()
        {
        }

        public UIBusinessInsightsAgedPayableBySupplierSummary(IBusinessInsightsAgedPayableBySupplierSummary summary) : base(summary)
        {
        }

        public int SupplierDataRecordId => BusinessObject.SupplierDataRecordId;

        public string SupplierName => BusinessObject.SupplierName;

        public decimal Amount => BusinessObject.Amount;

        public decimal Overdue => BusinessObject.Overdue;
    }
}
