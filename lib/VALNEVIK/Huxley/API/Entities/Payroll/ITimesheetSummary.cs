using System;

namespace VALNEVIK.Huxley.API.Entities.Payroll
{
    /// <summary>One stored timesheet entry as the timesheet screen shows it: the hours of a day on a line.</summary>
    public interface ITimesheetSummary
    {
        int Id { get; }
        DateTime Date { get; }
        decimal Hour { get; }
        bool HoursPaid { get; }
        int PayrollCategory { get; }
        int? Activity { get; }
        int? Job { get; }
        int? Customer { get; }
        string Notes { get; }
        string StartStopDescription { get; }
    }
}
