using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The pay period, payment date and employees of a pay run being set up, and whether leave is paid in advance.</summary>
    public class UIPayRunParameters : UIObject<IPayRunParameters>
    {
        private bool _payLeaveInAdvance;

        public UIPayRunParameters()
        {
        }

        public UIPayRunParameters(IPayRunParameters parameters) : base(parameters)
        {
            Filter = new UIPayRunFilter(parameters.Filter);
            LeaveInAdvance = new UIPayRunLeaveInAdvance(parameters.LeaveInAdvance);
            _payLeaveInAdvance = parameters.LeaveInAdvance.LeaveInAdvancePeriod > 0;
        }

        public UIPayRunFilter Filter { get; }

        public UIPayRunLeaveInAdvance LeaveInAdvance { get; }

        public override void SetContext(IUIContext context)
        {
            base.SetContext(context);
            Filter.SetContext(context);
            LeaveInAdvance.SetContext(context);
        }

        public DateTime PaymentDate
        {
            get { return BusinessObject.PaymentDate; }
            set
            {
                BusinessObject.PaymentDate = value;
                OnPropertyChanged(nameof(PaymentDate));
            }
        }

        public DateTime PayPeriodStart
        {
            get { return BusinessObject.PayPeriodStart; }
            set
            {
                BusinessObject.PayPeriodStart = value;
                OnPropertyChanged(nameof(PayPeriodStart));
            }
        }

        public DateTime PayPeriodEnd
        {
            get { return BusinessObject.PayPeriodEnd; }
            set
            {
                BusinessObject.PayPeriodEnd = value;
                OnPropertyChanged(nameof(PayPeriodEnd));
            }
        }

        /// <summary>Leave is paid in advance; turned off, no leave periods are paid.</summary>
        public bool PayLeaveInAdvance
        {
            get { return _payLeaveInAdvance; }
            set
            {
                _payLeaveInAdvance = value;
                if (!value)
                {
                    BusinessObject.LeaveInAdvance.LeaveInAdvancePeriod = 0;
                    BusinessObject.LeaveInAdvance.StandardPayPeriod = 0;
                }
                OnPropertyChanged(nameof(PayLeaveInAdvance));
            }
        }

        /// <summary>The pay period must end on or after it starts, and a chosen employee must be named.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            var results = base.ValidationResultsLocal().ToList();
            if (PayPeriodEnd.Date < PayPeriodStart.Date)
            {
                results.Add(new UIValidationResult(this, nameof(PayPeriodEnd), Severity.Error, "The pay period ends before it starts."));
            }
            if (Filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered && Filter.EmployeeId == null)
            {
                results.Add(new UIValidationResult(Filter, nameof(Filter.EmployeeId), Severity.Error, "Choose the employee to pay."));
            }
            return results;
        }
    }
}
