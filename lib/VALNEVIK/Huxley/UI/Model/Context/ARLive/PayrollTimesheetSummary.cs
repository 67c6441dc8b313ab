/*
 * Groups one employee's timesheet calculation lines under a start date for the pay run; Lines
 * starts null.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class PayrollTimesheetSummary : IPayrollTimesheetSummary
    {
        public int EmployeeId { get; set; }
        public DateTime StartDate { get; set; }
        public List<ITimesheetEntryCalculationProjection> Lines { get; set; }
    }
}
