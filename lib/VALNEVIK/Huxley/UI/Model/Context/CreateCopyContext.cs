/*
 * Stores the copies that the screen queues in its CreateCopyContainer as schedules, saving each
 * one through ScheduleService.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the screen that copies a recurring transaction, once or once for each card chosen.</summary>
    public class CreateCopyContext : ContainerProcessContext<CreateCopyContainer>
    {
        public CreateCopyContext(IUIContext session) : base(session)
        {
            Container = new CreateCopyContainer();
        }

        public int LastSavedScheduleId { get; private set; }

        protected override object SaveContainer(CreateCopyContainer container)
        {
            var schedules = new ScheduleService(Database);
            foreach (var copy in container.Copies)
            {
                // Each entry's parts are cast to the business object, action and schedule.
                // Afterwards the id is the last copy's, and an empty queue leaves it unchanged.
                LastSavedScheduleId = schedules.SaveCopy((IBusinessObject)copy.Item1, (CreateFromTemplateAction)copy.Item2, (PeriodicSchedule)copy.Item3);
            }
            // Clearing the queue stops a later save from storing the same copies again.
            container.Copies.Clear();
            return LastSavedScheduleId;
        }
    }
}
