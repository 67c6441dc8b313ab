/*
 * Serves the recurring schedules that remind the user. Records are stored through StoreService as
 * PeriodicSchedule. The schedule actions, new items, validation rules and rescheduling are all
 * passed on to a ScheduleService built over the same CompanyFileDatabase. Both services therefore
 * read and write the one company file.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The recurring schedules that remind the user, kept with the others.</summary>
    public class SubPeriodicScheduleService : StoreService<ISubPeriodicSchedule, PeriodicSchedule>, ISubPeriodicScheduleService
    {
        /// <summary>
        /// Built once in the constructor and shared by every delegating method, so no method here
        /// works without it.
        /// </summary>
        private readonly ScheduleService _schedules;

        public SubPeriodicScheduleService(CompanyFileDatabase database) : base(database)
        {
            _schedules = new ScheduleService(database);
        }

        public IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate, out IEnumerable<IValidationResult> validationResults)
        {
            // Both overloads simply return what the ScheduleService gives. This one also passes
            // back its validation results through the out parameter.
            return _schedules.PerformScheduleAction(scheduleId, transactionDate, out validationResults);
        }

        public IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate)
        {
            return _schedules.PerformScheduleAction(scheduleId, transactionDate);
        }

        public ISubPeriodicSchedule GetNewItem(ISubPeriodicSchedule template)
        {
            // ScheduleService builds the new item from the template, and its result is cast back
            // to the sub-periodic interface.
            return (ISubPeriodicSchedule)_schedules.GetNewItem(template);
        }

        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type objectType)
        {
            return _schedules.GetValidationRules(objectType);
        }

        public void Reschedule(ISubPeriodicSchedule schedule)
        {
            // Leaves the next date to the ScheduleService's own rule for the schedule.
            _schedules.Reschedule(schedule);
        }

        public void Reschedule(ISubPeriodicSchedule schedule, DateTime remindOn)
        {
            // Sets an explicit reminder date, and passes only the schedule's Id, not the whole
            // object.
            _schedules.RemindOn(schedule.Id, remindOn);
        }
    }
}
