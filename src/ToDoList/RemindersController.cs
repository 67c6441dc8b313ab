/*
 * Backs the reminders list of schedules due for the current user, loaded on a background worker.
 * The due list is cached in a static field shared by every instance; it is filled on the first
 * request and kept until ClearDueRemindersCache empties it. Recording a reminder runs its schedule
 * action through the service that matches its schedule type. When validation returns warnings, the
 * user is asked to confirm, and the action runs again only if they proceed. The reschedule actions
 * change the schedule through its service, then clear the cache and reset the data so the list
 * reloads from a fresh query.
 */
using System;
 using System.Collections.Generic;
 using System.Linq;
 using VALNEVIK.Huxley.API.Core.Validation;
 using VALNEVIK.Huxley.API.Entities;
 using VALNEVIK.Huxley.API.Services.Core;
 using VALNEVIK.Huxley.API.Services.RecurringTransaction;
 using VALNEVIK.Huxley.Presentation.API;
 using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
 using VALNEVIK.Huxley.Utilities;
 using VALNEVIK.Huxley.UI.API.Base;
 using VALNEVIK.Huxley.UI.Controllers.Base;
 using VALNEVIK.Huxley.UI.Framework.Workspace;
 using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class RemindersController :
        BaseControllerBusinessObject<IPresentationService, IScheduleList, UIReminderItem>
    {
        public RemindersController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IScheduleList> GetDataObjectList()
        {
            return GetDueReminders(Context);
        }

        /// <summary>
        /// Static, so the cached list outlives any one controller and is not tied to the context
        /// that filled it.
        /// </summary>
        private static  IEnumerable<IScheduleList> _dueReminders;

        /// <summary>
        /// The first call fixes the date to the client's today and the user to the context's
        /// current user; later calls return the cached sequence whatever context is passed. OrderBy
        /// is deferred, so the sort by Name runs again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<IScheduleList> GetDueReminders(IUIContext context)
        {
            if (_dueReminders == null)
            { 
                _dueReminders = context.CreateService<IPresentationService>(false).GetDueReminders(DateUtility.TodayForClient(), context.CurrentUser.Id).OrderBy(a => a.Name);
            }
            return _dueReminders;
        }

        /// <summary>
        /// Success means an event came back; when the user declines a warning, the first attempt's
        /// result decides the outcome.
        /// </summary>
        public bool RecordTransactions(DateTime transactionDate, UIReminderItem transaction)
        {
            var success = true;
            if(PerformScheduleActionAndHandleWarnings(transaction.Id, transactionDate, transaction.ScheduleType) == null)
            {
                success = false;
            }
            return success;
        }

        private IEventCreatedFromTemplate PerformScheduleActionAndHandleWarnings
            (int scheduleId, DateTime transactionDate, ScheduleType scheduleType)
        {
            IEnumerable<IValidationResult> validationResults;
            // The first attempt reports validation results. When any of them is a warning, the
            // user is asked; on Proceed, the action runs again through the overload that takes no
            // results, and its event replaces the first one. With no warning, or when the user
            // declines, the first attempt's result is returned.
            var result = PerformScheduleActionByType(scheduleType, scheduleId, transactionDate, out validationResults);
            if (validationResults.Any(x => x.Severity == Severity.Warning))
            {
                var warningsEventArgs = new WarningsConfirmationEventArgs(validationResults);
                OnWarningsConfirmationRaised(warningsEventArgs);
                if (warningsEventArgs.Proceed)
                    result = PerformScheduleActionByType(scheduleType, scheduleId, transactionDate);
            }
            return result;
        }

        private IScheduleService _scheduleService;
        
        private IScheduleService ScheduleService
        {
            get { return _scheduleService ?? (_scheduleService = Context.CreateService<IScheduleService>(false)); }
        }

        private IPeriodicScheduleService _periodicScheduleService;

        private IPeriodicScheduleService PeriodicScheduleService
        {
            get
            {
                return _periodicScheduleService ??
                       (_periodicScheduleService = Context.CreateService<IPeriodicScheduleService>(false));
            }
        }

        private ISubPeriodicScheduleService _subPeriodicScheduleService;

        private ISubPeriodicScheduleService SubPeriodicScheduleService
        {
            get
            {
                return _subPeriodicScheduleService ??
                       (_subPeriodicScheduleService = Context.CreateService<ISubPeriodicScheduleService>(false));
            }
        }


        /// <summary>
        /// Both overloads pick the service by schedule type (Simple, Periodic or SubPeriodic); any
        /// other value raises a plain Exception.
        /// </summary>
        private IEventCreatedFromTemplate PerformScheduleActionByType(ScheduleType scheduleType, int scheduleId,
            DateTime transactionDate, out IEnumerable<IValidationResult> validationResults)
        {
            switch (scheduleType)
            {
                case ScheduleType.Simple:
                    return ScheduleService.PerformScheduleAction(scheduleId, transactionDate, out validationResults);
                case ScheduleType.Periodic:
                    return PeriodicScheduleService.PerformScheduleAction(scheduleId, transactionDate,
                        out validationResults);
                case ScheduleType.SubPeriodic:
                    return SubPeriodicScheduleService.PerformScheduleAction(scheduleId, transactionDate,
                        out validationResults);
                default:
                    throw new System.Exception("Unhandled schedule type");
            }
        }

        private IEventCreatedFromTemplate PerformScheduleActionByType(ScheduleType scheduleType, int scheduleId,
            DateTime transactionDate)
        {
            switch (scheduleType)
            {
                case ScheduleType.Simple:
                    return ScheduleService.PerformScheduleAction(scheduleId, transactionDate);
                case ScheduleType.Periodic:
                    return PeriodicScheduleService.PerformScheduleAction(scheduleId, transactionDate);
                case ScheduleType.SubPeriodic:
                    return SubPeriodicScheduleService.PerformScheduleAction(scheduleId, transactionDate);
                default:
                    throw new System.Exception("Unhandled schedule type");

            }
        }

        /// <summary>
        /// Skips the handler when there are no warnings, so the user is prompted only for a
        /// non-empty list.
        /// </summary>
        private void OnWarningsConfirmationRaised(WarningsConfirmationEventArgs warningsEventArgs)
        {
            if (warningsEventArgs != null && warningsEventArgs.Warnings.Count() > 0)
            {
                InvokeOnSaveWarningsHandler(warningsEventArgs);
            }
        }

        /// <summary>
        /// Only sub-periodic schedules can be deferred, and the new due date is the client's today
        /// plus one day. Any other type throws before the cache is cleared, leaving the list as it
        /// was. A null item skips the reschedule but still clears the cache and reloads.
        /// </summary>
        public void RemindTomorrow(UIReminderItem item)
        {
            if (item != null)
            {
                var scheduleItem = item.BusinessObject;

                switch (scheduleItem.Type)
                {
                    case ScheduleType.SubPeriodic:
                        var subPeriodicSchedule = SubPeriodicScheduleService.GetItemById(scheduleItem.Id);
                        SubPeriodicScheduleService.Reschedule(subPeriodicSchedule, DateUtility.TodayForClient().AddDays(1));
                        break;
                    default:
                        throw new System.Exception("Incorrect schedule type");
                }
            }
            // The cache must be cleared before ResetData, or the reload through GetDataObjectList
            // would return the old static list.
            ClearDueRemindersCache();
            ResetData(true);
        }

        public void RemindWhenDue(UIReminderItem item)
        {
            if (item != null)
            {
                var scheduleItem = item.BusinessObject;

                switch (scheduleItem.Type)
                {
                    case ScheduleType.SubPeriodic:
                        var subPeriodicSchedule = SubPeriodicScheduleService.GetItemById(scheduleItem.Id);
                        // Reschedules to the schedule's own NextDueDate as read back from the
                        // service.
                        SubPeriodicScheduleService.Reschedule(subPeriodicSchedule, subPeriodicSchedule.NextDueDate);
                        break;
                    default:
                        throw new System.Exception("Incorrect schedule type");
                }
            }
            ClearDueRemindersCache();
            ResetData(true);
        }

        /// <summary>
        /// Periodic and sub-periodic schedules use the Reschedule overload without a date, which
        /// leaves the next date to the service; Simple schedules throw.
        /// </summary>
        public void SkipThisPeriod(UIReminderItem item)
        {
            if (item != null)
            {
                var scheduleItem = item.BusinessObject;
                switch (scheduleItem.Type)
                {
                    case ScheduleType.Periodic:
                        var periodicSchedule = PeriodicScheduleService.GetItemById(scheduleItem.Id);
                        PeriodicScheduleService.Reschedule(periodicSchedule);
                        break;
                    case ScheduleType.SubPeriodic:
                        var subPeriodicSchedule = SubPeriodicScheduleService.GetItemById(scheduleItem.Id);
                        SubPeriodicScheduleService.Reschedule(subPeriodicSchedule);
                        break;
                    default:
                        throw new System.Exception("Incorrect schedule type");
                }
            }
            ClearDueRemindersCache();
            ResetData(true);
        }

        public static void ClearDueRemindersCache()
        {
            _dueReminders = null;
        }
    }
}
