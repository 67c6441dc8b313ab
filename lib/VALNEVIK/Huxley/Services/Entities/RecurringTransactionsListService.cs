/*
 * Deletes recurring transactions by their schedule id, passing the id to a ScheduleService kept
 * over the same company file database.
 */
using VALNEVIK.Huxley.ApplicationServices.Lists;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class RecurringTransactionsListService : IRecurringTransactionsListService
    {
        private readonly ScheduleService _schedules;

        public RecurringTransactionsListService(CompanyFileDatabase database)
        {
            // One ScheduleService is made per list service and used for every delete.
            _schedules = new ScheduleService(database);
        }

        /// <summary>Deletes the schedule with its action and template.</summary>
        public void DeleteByScheduleId(int scheduleId, ScheduleType type, TemplateType templateType)
        {
            _schedules.DeleteSchedule(scheduleId);
        }
    }
}
