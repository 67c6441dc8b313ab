using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    /// <summary>An employee's timesheets by week.</summary>
    public interface ITimesheetEntryContainerService : IServiceBase
    {
        /// <summary>Deletes timesheet entries; those of activity lines take their activity slips with them.</summary>
        void DeleteTimesheets(List<int> activityTimesheetIds, List<int> timesheetIds);

        /// <summary>The week before the one starting on startDate, dated into that week (a copy to enter again).</summary>
        ITimesheetEntryContainer GetPreviousTimesheetSummary(int employeeId, DateTime startDate);
    }
}
