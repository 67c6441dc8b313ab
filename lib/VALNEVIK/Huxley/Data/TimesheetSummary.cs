/*
 * One timesheet entry: date, hours, whether they are paid, an int PayrollCategory, optional
 * Activity, Job and Customer ints, notes and a start-stop description.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Payroll;

namespace VALNEVIK.Huxley.Data
{
    public class TimesheetSummary : ITimesheetSummary
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public decimal Hour { get; set; }
        public bool HoursPaid { get; set; }
        public int PayrollCategory { get; set; }
        public int? Activity { get; set; }
        public int? Job { get; set; }
        public int? Customer { get; set; }
        public string Notes { get; set; }
        public string StartStopDescription { get; set; }
    }
}
