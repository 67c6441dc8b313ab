/*
 * Presents one invoice in the print list as a tickable row. Only Checked raises a change
 * notification; ReadOnly is a plain flag, and the other values read through to the summary.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>A sale in the list to print, ticked to print it.</summary>
    public class UIPrintInvoicesSummary : UIObject<IPrintInvoicesSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintInvoicesSummary()
        {
        }

        public UIPrintInvoicesSummary(IPrintInvoicesSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;

        /// <summary>
        /// The print source of the row, read from the summary.
        /// </summary>
        public PrintSource Type => BusinessObject.Type;

        public string InvoiceNumber => BusinessObject.InvoiceNumber;

        public DateTime Date => BusinessObject.Date;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal Amount => BusinessObject.Amount;
    }
}
