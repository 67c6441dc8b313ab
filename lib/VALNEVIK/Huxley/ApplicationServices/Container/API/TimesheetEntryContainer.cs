/*
 * Holds the state for timesheet entry: a start date, the selected employee id, the rows being
 * edited and the timesheet summaries. It also holds the activities, jobs and customers that lines
 * can use.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Payroll;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class TimesheetEntryContainer : ITimesheetEntryContainer
    {
        public DateTime StartDate { get; set; }
        public int SelectedEmployeeId { get; set; }
        /// <summary>
        /// The rows use the concrete TimesheetContainerRow type, while the other collections are
        /// typed as interfaces.
        /// </summary>
        public IEnumerable<TimesheetContainerRow> TimesheetRows { get; set; }
        public IEnumerable<ITimesheetSummary> TimesheetList { get; set; }
        public IEnumerable<IActivity> LineActivities { get; set; }
        public IEnumerable<IJob> LineJobs { get; set; }
        public IEnumerable<ICard> LineCustomers { get; set; }
    }
}
