/*
 * Wraps one receipt summary for a tickable print list. Only the tick is held here, and it notifies
 * on change; the number, date, payer and amount are read from the wrapped summary each time.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>A receipt in the list to print, ticked to print it.</summary>
    public class UIPrintReceiptsSummary : UIObject<IPrintReceiptsSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintReceiptsSummary()
        {
        }

        public UIPrintReceiptsSummary(IPrintReceiptsSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// A plain flag with no change notification, unlike Checked.
        /// </summary>
        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;

        public string ReceiptNumber => BusinessObject.ReceiptNumber;

        public DateTime Date => BusinessObject.Date;

        public string Payer => BusinessObject.Payer;

        public decimal Amount => BusinessObject.Amount;
    }
}
