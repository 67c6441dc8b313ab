using System;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>Hours an employee entered on a timesheet for a payroll category on a day.</summary>
    public interface ITimesheetEntryCalculationProjection
    {
        int EmployeeId { get; }
        int PayrollCategoryId { get; }
        DateTime Date { get; }
        decimal Hours { get; }
    }
}
