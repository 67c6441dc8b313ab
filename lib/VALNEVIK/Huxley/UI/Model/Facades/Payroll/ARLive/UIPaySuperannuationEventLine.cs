/*
 * Wraps one superannuation line for the pay screen. The tick and the display fields (date, card
 * id, category and fund names) live only in this facade and are never written to the entity. The
 * line id and amount are read from the wrapped line.
 */
using System;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    /// <summary>A row of the pay superannuation screen: a pay line's superannuation, ticked to be paid.</summary>
    public class UIPaySuperannuationEventLine : UIEntity<IPaySuperannuationEventLine>
    {
        private bool _checked;

        public UIPaySuperannuationEventLine()
        {
        }

        public UIPaySuperannuationEventLine(IPaySuperannuationEventLine businessObject) : base(businessObject)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public DateTime DateOccurred { get; set; }

        public int CardId { get; set; }

        public string PayrollCategoryName { get; set; }

        public string SuperannuationFundName { get; set; }

        public int EmployeePaymentEventLineId => BusinessObject.EmployeePaymentEventLineId;

        /// <summary>
        /// Null when the line has no amount, so an unset amount stays empty instead of showing 0.
        /// </summary>
        public decimal? Amount => BusinessObject.Amount?.Value;
    }
}
