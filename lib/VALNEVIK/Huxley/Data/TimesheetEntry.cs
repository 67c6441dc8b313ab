using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A timesheet line: hours of a payroll category on a day; it is processed once a recorded pay has paid it.</summary>
    public class TimesheetEntry : ITimesheetEntryCalculationProjection, IBusinessObject
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int EmployeeId { get; set; }
        public int PayrollCategoryId { get; set; }
        public DateTime Date { get; set; }
        public decimal Hours { get; set; }
        public bool IsProcessed { get; set; }
        public int? ActivityId { get; set; }
        public int? ActivitySlipId { get; set; }
        public int? JobId { get; set; }
        public int? CustomerId { get; set; }
        public string Notes { get; set; }
        public string StartStopDescription { get; set; }
    }
}
