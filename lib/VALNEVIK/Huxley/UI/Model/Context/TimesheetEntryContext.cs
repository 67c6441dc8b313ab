/*
 * Loads one employee's timesheet rows for a date range into Container. On save, it reconciles each
 * row's seven day cells against the stored timesheet entries. Each cell's hours and stored entry
 * id decide whether it is skipped, deleted, created or updated, and an entry whose line has an
 * activity gets an activity slip kept in step by WriteActivitySlip. While saving, IsHoursPaid and
 * IsPaidToEmployee record whether any day touched was already processed or falls in a period the
 * employee was paid for, so callers can read them after the save.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the timesheet screen: an employee's week of timesheet entries (which the pay
    /// run reads), each line with an activity also written as an activity slip.
    /// </summary>
    public class TimesheetEntryContext : ContainerProcessContext<ITimesheetEntryContainer>, ITimesheetEntryContext
    {
        public TimesheetEntryContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public TimesheetEntryContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Set only by SaveContainer and reset at the start of each save, so it describes the last
        /// save alone.
        /// </summary>
        public bool IsPaidToEmployee { get; private set; }

        public bool IsHoursPaid { get; private set; }

        public ITimesheetEntryContainer GetTimesheetContainer(int employeeId, DateTime startDate, DateTime endDate)
        {
            Container = TimesheetEntryContainerService.Load(Database, employeeId, startDate, endDate, 0);
            return Container;
        }

        /// <summary>
        /// Writes each day of each line: new hours become entries, changed hours update theirs, and
        /// hours cleared delete theirs. Hours need a payroll category, as the pay run pays them by it.
        /// </summary>
        protected override object SaveContainer(ITimesheetEntryContainer container)
        {
            // This check runs before anything is written. A line with no category passes when all
            // its days are null or zero.
            if (container.TimesheetRows.Any(r => r.PayrollCategoryId == 0 && new[] { r.Day1, r.Day2, r.Day3, r.Day4, r.Day5, r.Day6, r.Day7 }.Any(h => (h ?? 0) != 0)))
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, "PayrollCategory", "Each timesheet line with hours needs a payroll category.") });
            }
            IsHoursPaid = false;
            IsPaidToEmployee = false;
            var entries = Database.Table<TimesheetEntry>();
            // Reversal payments are left out, so a day whose pay was reversed does not count as
            // paid.
            var pays = Database.Table<EmployeePaymentEvent>().Where(p => p.EmployeeId == container.SelectedEmployeeId && !p.IsReversal).ToList();
            foreach (var row in container.TimesheetRows)
            {
                // Day1 to Day7 map to StartDate plus 0 to 6 days by their position in this array.
                var days = new[]
                {
                    (row.Day1, row.Day1Id, row.IsDay1Dirty), (row.Day2, row.Day2Id, row.IsDay2Dirty), (row.Day3, row.Day3Id, row.IsDay3Dirty),
                    (row.Day4, row.Day4Id, row.IsDay4Dirty), (row.Day5, row.Day5Id, row.IsDay5Dirty), (row.Day6, row.Day6Id, row.IsDay6Dirty),
                    (row.Day7, row.Day7Id, row.IsDay7Dirty),
                };
                for (var i = 0; i < days.Length; i++)
                {
                    var (hours, id, dirty) = days[i];
                    // A day with no stored id never finds an entry.
                    var entry = entries.FirstOrDefault(e => id.HasValue && e.Id == id.Value);
                    // A day is skipped when it has no entry and no hours, or when it has an entry
                    // but neither the day nor the row is dirty. A dirty row rewrites every stored
                    // day in it, for example after its activity changes.
                    if (entry == null ? (hours ?? 0) == 0 : !(dirty || row.IsDirty))
                    {
                        continue;
                    }
                    var date = container.StartDate.Date.AddDays(i);
                    // Both flags accumulate over every day written. For example, a pay period from
                    // the 1st to the 14th marks a day on the 5th as paid.
                    IsHoursPaid |= entry?.IsProcessed == true;
                    IsPaidToEmployee |= pays.Any(p => p.PayPeriodStart.Date <= date && date <= p.PayPeriodEnd.Date);
                    // Zero hours reaching here always has a stored entry, because the no-entry,
                    // no-hours case was skipped above, so that entry is deleted.
                    if ((hours ?? 0) == 0)
                    {
                        TimesheetEntryContainerService.Delete(Database, entry);
                        continue;
                    }
                    if (entry == null)
                    {
                        // A new entry takes the next TimesheetEntry id and is added to the table,
                        // so later days in the same save see it.
                        entry = new TimesheetEntry { Id = Database.NextId<TimesheetEntry>(), EmployeeId = container.SelectedEmployeeId, Date = date };
                        entries.Add(entry);
                    }
                    entry.PayrollCategoryId = row.PayrollCategoryId;
                    entry.Hours = hours.Value;
                    entry.ActivityId = row.Activity?.Id;
                    entry.JobId = row.JobId;
                    entry.CustomerId = row.CustomerId;
                    entry.Notes = row.Notes;
                    entry.StartStopDescription = row.StartStopDescription;
                    WriteActivitySlip(entry, row.Activity);
                }
            }
            // All entries and slips are saved together once every line has been written.
            Database.Save();
            return container;
        }

        /// <summary>An entry of a line with an activity has an activity slip of the same hours; one without has none.</summary>
        private void WriteActivitySlip(TimesheetEntry entry, IActivity activity)
        {
            var slips = Database.Table<ActivitySlip>();
            // An entry with no slip id matches no slip.
            var slip = slips.FirstOrDefault(s => s.Id == entry.ActivitySlipId);
            if (activity == null)
            {
                if (slip != null)
                {
                    slips.Remove(slip);
                }
                entry.ActivitySlipId = null;
                return;
            }
            if (slip == null)
            {
                // A new slip gets both a table id and a separate SlipID from the activity slip
                // service, and the entry is linked to it.
                slip = new ActivitySlip { Id = Database.NextId<ActivitySlip>(), SlipID = CreateService<IIntActivitySlipService>().GetNextSlipId() };
                slips.Add(slip);
                entry.ActivitySlipId = slip.Id;
            }
            // Every field is copied on each write, so the slip's units and date follow the entry's
            // hours and date.
            slip.Date = entry.Date;
            slip.ProviderCardId = entry.EmployeeId;
            slip.CardId = entry.CustomerId;
            slip.ActivityId = activity.Id;
            slip.JobId = entry.JobId;
            slip.UnitCount = entry.Hours;
            slip.Rate = activity.Rate;
            slip.Notes = entry.Notes;
        }
    }
}
