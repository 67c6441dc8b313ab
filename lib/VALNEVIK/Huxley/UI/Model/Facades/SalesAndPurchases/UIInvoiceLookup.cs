/*
 * Shows an invoice's number, the customer's PO and the balance due as read-only values for lookup
 * lists.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIInvoiceLookup : UIObject<IInvoiceLookup>
    {
        public UIInvoiceLookup()
        {
        }

        public UIInvoiceLookup(IInvoiceLookup lookup) : base(lookup)
        {
        }

        public string InvoiceNumber => BusinessObject.InvoiceNumber;

        public string CustomerPO => BusinessObject.CustomerPO;

        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
