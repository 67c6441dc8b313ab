/*
 * Shows a bill's number and balance due as read-only values for lookup lists.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIBillLookup : UIObject<IBillLookup>
    {
        public UIBillLookup()
        {
        }

        public UIBillLookup(IBillLookup lookup) : base(lookup)
        {
        }

        public string BillNumber => BusinessObject.BillNumber;
        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
