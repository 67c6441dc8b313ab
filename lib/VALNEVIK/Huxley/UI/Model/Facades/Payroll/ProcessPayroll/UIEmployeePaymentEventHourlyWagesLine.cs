/*
 * Wraps an hourly wages line of a recorded pay so its leave fields can be edited; each setter
 * writes through and raises a change notice. It also checks that the leave dates are in order.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>The leave an hourly wages line of a recorded pay pays: the entitlement its hours are taken from and the days of leave.</summary>
    public class UIEmployeePaymentEventHourlyWagesLine : UIObject<IEmployeePaymentEventHourlyWagesLine>
    {
        public UIEmployeePaymentEventHourlyWagesLine()
        {
        }

        public UIEmployeePaymentEventHourlyWagesLine(IEmployeePaymentEventHourlyWagesLine line) : base(line)
        {
        }

        /// <summary>
        /// Read-only; the hours come from the pay line and cannot be changed here.
        /// </summary>
        public decimal Hours => BusinessObject.Hours;

        public int? EntitlementPayrollCategoryId
        {
            get { return BusinessObject.EntitlementPayrollCategoryId; }
            set { BusinessObject.EntitlementPayrollCategoryId = value; OnPropertyChanged(nameof(EntitlementPayrollCategoryId)); }
        }

        public DateTime? StartDate
        {
            get { return BusinessObject.StartDate; }
            set { BusinessObject.StartDate = value; OnPropertyChanged(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get { return BusinessObject.EndDate; }
            set { BusinessObject.EndDate = value; OnPropertyChanged(nameof(EndDate)); }
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // This is a lifted comparison of nullable dates. If either date is missing, the test
            // is false and no error is given. Equal dates pass; only a start that falls after the
            // end fails, for example a start one day after the end.
            if (StartDate > EndDate)
            {
                // The error is tied to EndDate so the screen marks the end date field. Because
                // this method is an iterator, the check runs only when the results are enumerated.
                yield return new UIValidationResult(this, nameof(EndDate), Severity.Error, Languages.LeaveTrackingInfo_EndDateBeforeStartDate);
            }
        }
    }
}
