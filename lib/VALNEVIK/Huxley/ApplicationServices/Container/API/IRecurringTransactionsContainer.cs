/*
 * Exposes one read-only sequence of schedule list entries for recurring transactions.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IRecurringTransactionsContainer
    {
        IEnumerable<IScheduleList> ScheduleList { get; }
    }
}
