using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface IScheduleService : IBusinessObjectService<IPeriodicSchedule>
    {
    }
}
