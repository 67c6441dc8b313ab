/*
 * Wraps one cheque row of the print list. It exposes the business object's id, event id, date,
 * payee, amount, memo and printed state, and adds a tick and a read-only flag held only in this
 * object.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A row of the cheques to print; ticked rows are printed.</summary>
    public class UIPrintingChequesSummary : UIObject<IPrintingChequeSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintingChequesSummary()
        {
        }

        public UIPrintingChequesSummary(IPrintingChequeSummary summary) : base(summary)
        {
        }

        /// <summary>
        /// These reads dereference the business object directly, so it must be set before the row
        /// is bound.
        /// </summary>
        public int Id => BusinessObject.Id;

        public string EventId => BusinessObject.EventId;

        public DateTime Date => BusinessObject.Date;

        public string Payee => BusinessObject.Payee;

        public decimal Amount => BusinessObject.Amount;

        public string Memo => BusinessObject.Memo;

        public bool ChequeAlreadyPrinted => BusinessObject.ChequeAlreadyPrinted;

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }
    }
}
