/*
 * Stores actions of this kind through StoreService, and makes copies of a stored action that
 * belong to no schedule yet.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Recurring transaction actions, kept with those of every kind.</summary>
    public class CreateTransferMoneyFromTemplateActionService : StoreService<ICreateTransferMoneyFromTemplateAction, CreateFromTemplateAction>, ICreateTransferMoneyFromTemplateActionService
    {
        public CreateTransferMoneyFromTemplateActionService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>An unsaved copy of the action, for another schedule.</summary>
        public ICreateTransferMoneyFromTemplateAction GetNewItem(ICreateTransferMoneyFromTemplateAction template)
        {
            // Only a CreateFromTemplateAction can be passed here; for any other object
            // implementing the interface, the cast throws.
            var copy = Database.Copy((CreateFromTemplateAction)template);
            // Resetting both keys detaches the copy, so it no longer names the template's record
            // or its schedule.
            copy.Id = 0;
            copy.ScheduleId = 0;
            return copy;
        }
    }
}
