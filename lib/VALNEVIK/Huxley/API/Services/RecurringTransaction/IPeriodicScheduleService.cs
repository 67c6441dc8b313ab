/*
 * Runs recurring transaction schedules. One schedule can be performed for a date, with or without
 * its validation results handed back. The schedules due for a user on a date can be counted,
 * validated and performed in batches, filtered by action type.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface IPeriodicScheduleService : IBusinessObjectService<IPeriodicSchedule>
    {
        IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate, out IEnumerable<IValidationResult> validationResults);
        IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate);
        void Reschedule(IPeriodicSchedule schedule);
        IPeriodicSchedule GetNewItem(IPeriodicSchedule template);
        IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type objectType);
        bool ValidateScheduleActions(DateTime currentDate, out IList<IValidationResult> validationResults, int userId);
        /// <summary>
        /// recordedCount and failCount are passed by ref, so the call can update the caller's
        /// tallies directly.
        /// </summary>
        IEnumerable<IEventCreatedFromTemplate> PerformScheduleActions(DateTime currentDate, ref int recordedCount, ref int failCount, int userId, int batchCount, IList<int> actionTypes);
        int GetDueRecurringTransactionsCount(DateTime currentDate, int userId, IList<int> actionTypes);
    }
}
