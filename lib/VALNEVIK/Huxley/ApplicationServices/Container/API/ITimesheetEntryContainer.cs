using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Payroll;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An employee's timesheet of a week: the stored entries with what their lines name, and the lines to save.</summary>
    public interface ITimesheetEntryContainer : IObjectContainer
    {
        DateTime StartDate { get; set; }
        int SelectedEmployeeId { get; set; }
        IEnumerable<TimesheetContainerRow> TimesheetRows { get; set; }
        IEnumerable<ITimesheetSummary> TimesheetList { get; }
        IEnumerable<IActivity> LineActivities { get; }
        IEnumerable<IJob> LineJobs { get; }
        IEnumerable<ICard> LineCustomers { get; }
    }
}
