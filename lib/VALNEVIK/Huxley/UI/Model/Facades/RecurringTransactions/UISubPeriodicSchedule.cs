/*
 * Wraps an ISubPeriodicSchedule as a UI entity and adds no properties, so everything it exposes
 * comes from UIEntity.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UISubPeriodicSchedule : UIEntity<ISubPeriodicSchedule>
    {
        public UISubPeriodicSchedule()
        {
        }

        public UISubPeriodicSchedule(ISubPeriodicSchedule schedule) : base(schedule)
        {
        }
    }
}
