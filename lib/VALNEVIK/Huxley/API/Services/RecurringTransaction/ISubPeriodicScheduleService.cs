/*
 * Serves sub-periodic schedules: it runs a schedule's action for a date, moves a schedule's next
 * reminder, creates a new schedule from a template, and lists validation rules by type.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface ISubPeriodicScheduleService : IBusinessObjectService<ISubPeriodicSchedule>
    {
        /// <summary>
        /// This overload also returns validation results through the out parameter; the overload
        /// below does not.
        /// </summary>
        IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate, out IEnumerable<IValidationResult> validationResults);
        IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate);
        /// <summary>
        /// Without remindOn, the new reminder date is left to the implementation.
        /// </summary>
        void Reschedule(ISubPeriodicSchedule schedule);
        void Reschedule(ISubPeriodicSchedule schedule, DateTime remindOn);
        /// <summary>
        /// Takes an existing schedule as the template for the returned item.
        /// </summary>
        ISubPeriodicSchedule GetNewItem(ISubPeriodicSchedule template);
        /// <summary>
        /// The rules returned depend on the object type passed in.
        /// </summary>
        IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type objectType);
    }
}
