/*
 * Wrapper for setting up a pay run. The filter and leave-in-advance wrappers are built lazily over
 * the parameters' own sub-objects and are given the stored context. Both are dropped when a new
 * business object is injected, so they are rebuilt over it. The pay-leave-in-advance flag starts
 * from whether the leave period is above 0, and turning it off zeroes both periods.
 */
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
        /// <summary>
        /// Kept apart from the period, so the tick can be on while the period is still 0.
        /// </summary>
        private bool _payLeaveInAdvance;
        private UIPayRunFilter _filter;
        private UIPayRunLeaveInAdvance _leaveInAdvance;
        /// <summary>
        /// Remembered so that wrappers built after SetContext still receive the context.
        /// </summary>
        private IUIContext _context;

        public UIPayRunParameters()
        {
        }

        public UIPayRunParameters(IPayRunParameters parameters) : base(parameters)
        {
            // For example, a leave period of 2 starts the flag on, while 0 or less starts it off.
            _payLeaveInAdvance = parameters.LeaveInAdvance.LeaveInAdvancePeriod > 0;
        }

        public UIPayRunFilter Filter => _filter ?? (_filter = Attach(new UIPayRunFilter(BusinessObject.Filter)));

        public UIPayRunLeaveInAdvance LeaveInAdvance => _leaveInAdvance ?? (_leaveInAdvance = Attach(new UIPayRunLeaveInAdvance(BusinessObject.LeaveInAdvance)));

        public override void InjectBusinessObject(IPayRunParameters businessObject)
        {
            base.InjectBusinessObject(businessObject);
            _filter = null;
            _leaveInAdvance = null;
            // Recomputed from the new parameters and not carried over from the old ones.
            _payLeaveInAdvance = businessObject.LeaveInAdvance.LeaveInAdvancePeriod > 0;
        }

        public override void SetContext(IUIContext context)
        {
            base.SetContext(context);
            _context = context;
            // Only wrappers that are already built are updated here; wrappers built later get the
            // context through Attach.
            _filter?.SetContext(context);
            _leaveInAdvance?.SetContext(context);
        }

        private T Attach<T>(T part) where T : UIObject
        {
            if (_context != null)
            {
                part.SetContext(_context);
            }
            return part;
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
                // Both periods are zeroed on the business object directly, so the leave wrapper
                // raises no notification for them.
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
            // Only dates are compared, so a start at 17:00 and an end at 09:00 on the same day
            // passes.
            if (PayPeriodEnd.Date < PayPeriodStart.Date)
            {
                results.Add(new UIValidationResult(this, nameof(PayPeriodEnd), Severity.Error, "The pay period ends before it starts."));
            }
            // Reading Filter builds it if needed, so this check works even when the filter was
            // never shown.
            if (Filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered && Filter.EmployeeId == null)
            {
                // The error is reported against the filter's EmployeeId, so it appears on the
                // filter wrapper and not on this one.
                results.Add(new UIValidationResult(Filter, nameof(Filter.EmployeeId), Severity.Error, "Choose the employee to pay."));
            }
            return results;
        }
    }
}
