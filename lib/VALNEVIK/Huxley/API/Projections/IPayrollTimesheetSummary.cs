using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>An employee's unprocessed timesheet lines of a pay period.</summary>
    public interface IPayrollTimesheetSummary
    {
        int EmployeeId { get; }
        DateTime StartDate { get; }
        List<ITimesheetEntryCalculationProjection> Lines { get; }
    }
}
