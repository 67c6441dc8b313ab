/*
 * Wraps one reportable payment for a review list. The payment's fields are read-only
 * pass-throughs, while the tick state and the read-only flag live only on this facade.
 */
using System;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Purchases
{
    /// <summary>A payment of the review; it starts ticked when it is reported as a taxable payment.</summary>
    public class UIReportableTransactionsSummary : UIObject<IReportableTransactionsSummary>, IUICheckable
    {
        /// <summary>
        /// The tick state is kept apart from the business object, so ticking or unticking never
        /// changes TaxablePaymentsReporting.
        /// </summary>
        private bool _checked;

        public UIReportableTransactionsSummary()
        {
        }

        public UIReportableTransactionsSummary(IReportableTransactionsSummary summary) : base(summary)
        {
            // Only this constructor seeds the tick; the parameterless constructor leaves the
            // payment unticked.
            _checked = summary.TaxablePaymentsReporting;
        }

        public int Id => BusinessObject.Id;
        public ReportableTransactionType TransactionType => BusinessObject.TransactionType;
        public bool TaxablePaymentsReporting => BusinessObject.TaxablePaymentsReporting;
        public DateTime Date => BusinessObject.Date;
        public string EventId => BusinessObject.EventId;
        public string SupplierName => BusinessObject.SupplierName;
        public decimal Amount => BusinessObject.Amount;
        public string Memo => BusinessObject.Memo;

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// Plain property with no change notification, unlike Checked.
        /// </summary>
        public bool ReadOnly { get; set; }
    }
}
