/*
 * Holds one sequence of schedule list entries, null until assigned and replaced whole.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class RecurringTransactionsContainer : IRecurringTransactionsContainer
    {
        public IEnumerable<IScheduleList> ScheduleList { get; set; }
    }
}
