/*
 * Declares a service that deletes recurring transactions by schedule id, together with a schedule
 * type and a template type.
 */
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Lists
{
    public interface IRecurringTransactionsListService : IServiceBase
    {
        void DeleteByScheduleId(int scheduleId, ScheduleType type, TemplateType templateType);
    }
}
