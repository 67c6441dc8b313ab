/*
 * Facade over a periodic schedule. The schedule facade wraps its schedule in one of these when the
 * transaction records by itself.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UIPeriodicSchedule : UIEntity<IPeriodicSchedule>
    {
        public UIPeriodicSchedule()
        {
        }

        public UIPeriodicSchedule(IPeriodicSchedule schedule) : base(schedule)
        {
        }
    }
}
