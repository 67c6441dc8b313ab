using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A recurring transaction's schedule and action, saved together: the periodic schedule when it
    /// records by itself, the sub-periodic one when it reminds the user.
    /// </summary>
    public interface IRecurringTransactionScheduleContainerBase : IObjectContainer
    {
        IPeriodicSchedule PeriodicSchedule { get; set; }
        ISubPeriodicSchedule SubPeriodicSchedule { get; set; }
        ICreateFromTemplateAction Action { get; }
        object Entity { get; }
        int ScheduleId { get; set; }
        int TemplateId { get; set; }
        bool IsAutomaticallyRecorded { get; set; }
        bool? SaveMyChanges { get; set; }
        bool IsNew { get; set; }
        bool? IsCollected { get; set; }
    }
}
