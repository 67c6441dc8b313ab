/*
 * Generic schedule container tying an entity to a create action or a prompt action, periodic and
 * sub-periodic schedules, schedule and template ids and several flags. Action returns CreateAction
 * when it is non-null and otherwise PromptUserToCreateAction, so when both are set CreateAction
 * wins and when both are null it gives null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>
    /// Both action parameters must be classes implementing ICreateFromTemplateAction, which lets
    /// Action cast and null-coalesce them.
    /// </summary>
    public class RecurringTransactionScheduleContainer<TEntity, TTemplate, TCreateAction, TPromptUserToCreateAction> : IRecurringTransactionScheduleContainer<TEntity, TTemplate, TCreateAction, TPromptUserToCreateAction>
        where TCreateAction : class, ICreateFromTemplateAction
        where TPromptUserToCreateAction : class, ICreateFromTemplateAction
    {
        public TEntity Entity { get; set; }
        public TCreateAction CreateAction { get; set; }
        public TPromptUserToCreateAction PromptUserToCreateAction { get; set; }
        public IPeriodicSchedule PeriodicSchedule { get; set; }
        public ISubPeriodicSchedule SubPeriodicSchedule { get; set; }
        public bool IsPeriodicSchedule { get; set; }
        public int ScheduleId { get; set; }
        public int TemplateId { get; set; }
        public bool IsAutomaticallyRecorded { get; set; }
        public bool? SaveMyChanges { get; set; }
        public bool IsNew { get; set; }
        public bool? IsCollected { get; set; }

        /// <summary>
        /// Explicit interface member exposing Entity as object; a value-type TEntity is boxed on
        /// each read.
        /// </summary>
        object IRecurringTransactionScheduleContainerBase.Entity => Entity;

        /// <summary>The action the schedule records by or reminds by, whichever is set.</summary>
        public ICreateFromTemplateAction Action => (ICreateFromTemplateAction)CreateAction ?? PromptUserToCreateAction;
    }
}
