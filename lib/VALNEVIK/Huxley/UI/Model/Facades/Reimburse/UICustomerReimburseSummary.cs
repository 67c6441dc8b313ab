using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>An expense line of the customer's jobs, ticked to mark reimbursed, with the amount to charge for it.</summary>
    public class UICustomerReimburseSummary : UIObject<ICustomerReimburseSummary>
    {
        private bool _checked;

        public UICustomerReimburseSummary()
        {
        }

        public UICustomerReimburseSummary(ICustomerReimburseSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public string JobNumber => BusinessObject.JobNumber;
        public string EventNumber => BusinessObject.EventNumber;
        public DateTime Date => BusinessObject.Date;
        public string Memo => BusinessObject.Memo;
        public decimal? Cost => BusinessObject.Cost;

        public decimal? ReimburseAmount
        {
            get { return BusinessObject.ReimburseAmount; }
            set { BusinessObject.ReimburseAmount = value; OnPropertyChanged(nameof(ReimburseAmount)); }
        }
    }
}
