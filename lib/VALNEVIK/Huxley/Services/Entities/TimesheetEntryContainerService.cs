/*
 * Builds one employee's timesheet for a date range from the stored timesheet entries, along with
 * the activities, jobs and customers those entries name. It also deletes entries together with
 * their activity slips. Load and Delete are static so other code can use them with its own
 * database. Delete does not save; DeleteTimesheets saves once after all its removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Payroll;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Employees' timesheets by week over the stored timesheet entries and the activity slips written beside them.</summary>
    public class TimesheetEntryContainerService : ITimesheetEntryContainerService
    {
        private readonly CompanyFileDatabase _database;

        public TimesheetEntryContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The employee's entries dated from..to, with the activities, jobs and customers they name; each dated on by shiftDays.</summary>
        public static TimesheetEntryContainer Load(CompanyFileDatabase database, int employeeId, DateTime from, DateTime to, int shiftDays)
        {
            // The comparison uses only the date part of each value and includes both ends. Entries
            // are ordered by date, then by Id, so two entries on one day keep a stable order.
            var entries = database.Table<TimesheetEntry>().Where(t => t.EmployeeId == employeeId && t.Date.Date >= from.Date && t.Date.Date <= to.Date).OrderBy(t => t.Date).ThenBy(t => t.Id).ToList();
            return new TimesheetEntryContainer
            {
                StartDate = from.Date.AddDays(shiftDays),
                SelectedEmployeeId = employeeId,
                TimesheetList = entries.Select(t => (ITimesheetSummary)new TimesheetSummary
                {
                    Id = t.Id,
                    Date = t.Date.Date.AddDays(shiftDays),
                    Hour = t.Hours,
                    HoursPaid = t.IsProcessed,
                    PayrollCategory = t.PayrollCategoryId,
                    Activity = t.ActivityId,
                    Job = t.JobId,
                    Customer = t.CustomerId,
                    Notes = t.Notes,
                    StartStopDescription = t.StartStopDescription,
                }).ToList(),
                LineActivities = database.Table<Activity>().Where(a => entries.Any(t => t.ActivityId == a.Id)).ToList(),
                LineJobs = database.Table<Job>().Where(j => entries.Any(t => t.JobId == j.Id)).ToList(),
                LineCustomers = database.Table<Card>().Where(c => entries.Any(t => t.CustomerId == c.Id)).ToList(),
            };
        }

        public void DeleteTimesheets(List<int> activityTimesheetIds, List<int> timesheetIds)
        {
            // Both id lists are treated the same way: any entry whose Id is in either list is
            // removed.
            var ids = activityTimesheetIds.Concat(timesheetIds).ToList();
            // The matches are copied into a list first, because Delete removes from the table
            // being searched.
            foreach (var entry in _database.Table<TimesheetEntry>().Where(t => ids.Contains(t.Id)).ToList())
            {
                Delete(_database, entry);
            }
            _database.Save();
        }

        /// <summary>Removes the entry and the activity slip written beside it.</summary>
        public static void Delete(CompanyFileDatabase database, TimesheetEntry entry)
        {
            database.Table<TimesheetEntry>().Remove(entry);
            // The slip is found through the entry's ActivitySlipId. If none matches, only the
            // entry is removed.
            var slip = database.Table<ActivitySlip>().FirstOrDefault(s => s.Id == entry.ActivitySlipId);
            if (slip != null)
            {
                database.Table<ActivitySlip>().Remove(slip);
            }
        }

        public ITimesheetEntryContainer GetPreviousTimesheetSummary(int employeeId, DateTime startDate)
        {
            // Reads the seven days before startDate and shifts them by 7. If startDate is the
            // 10th, entries from the 3rd to the 9th come back dated the 10th to the 16th, with
            // StartDate the 10th.
            return Load(_database, employeeId, startDate.Date.AddDays(-7), startDate.Date.AddDays(-1), 7);
        }
    }
}
