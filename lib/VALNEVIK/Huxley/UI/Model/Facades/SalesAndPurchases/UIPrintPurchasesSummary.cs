/*
 * Wraps one purchase summary for a row of a tickable list. The tick lives in this object and
 * raises a change notification. The purchase's number, supplier, dates and amount are read
 * straight from the wrapped summary on every access.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPrintPurchasesSummary : UIObject<IPrintPurchasesSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintPurchasesSummary()
        {
        }

        public UIPrintPurchasesSummary(IPrintPurchasesSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            // Notifies on every set, even when the value is unchanged; ReadOnly below raises no
            // notification at all.
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;
        public string PurchaseNumber => BusinessObject.PurchaseNumber;
        public string SupplierName => BusinessObject.SupplierName;
        public DateTime Date => BusinessObject.Date;
        public DateTime DueDate => BusinessObject.DueDate;
        public decimal Amount => BusinessObject.Amount;
    }
}
