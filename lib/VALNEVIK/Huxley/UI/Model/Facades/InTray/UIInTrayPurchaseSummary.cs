/*
 * Read-only in-tray row for a purchase event projection. It renames the projection's fields for
 * display: Number is the purchase number and Supplier is the supplier name. Amount and BalanceDue
 * are passed through as stored.
 */
using System;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public class UIInTrayPurchaseSummary : UIObject<IPurchaseEventProjection>
    {
        public UIInTrayPurchaseSummary()
        {
        }

        public UIInTrayPurchaseSummary(IPurchaseEventProjection purchase) : base(purchase)
        {
        }

        public DateTime Date => BusinessObject.DateOccurred;

        public string Number => BusinessObject.PurchaseNumber;

        public string SupplierInvoiceNumber => BusinessObject.SupplierInvoiceNumber;

        public string Supplier => BusinessObject.SupplierName;

        public decimal Amount => BusinessObject.Amount;

        public decimal BalanceDue => BusinessObject.BalanceDue;

        public bool HasDocument => BusinessObject.HasDocument;
    }
}
