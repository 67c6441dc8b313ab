/*
 * Stores recurring actions that create receive money from a template, and hands out unsaved copies
 * of one for use on another schedule.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Recurring transaction actions, kept with those of every kind.</summary>
    public class CreateCashReceiptEventFromTemplateActionService : StoreService<ICreateCashReceiptEventFromTemplateAction, CreateFromTemplateAction>, ICreateCashReceiptEventFromTemplateActionService
    {
        public CreateCashReceiptEventFromTemplateActionService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>An unsaved copy of the action, for another schedule.</summary>
        public ICreateCashReceiptEventFromTemplateAction GetNewItem(ICreateCashReceiptEventFromTemplateAction template)
        {
            // Any template that is not a CreateFromTemplateAction, the record type this store
            // holds, fails here with InvalidCastException.
            var copy = Database.Copy((CreateFromTemplateAction)template);
            // Zeroing the id and schedule id leaves the copy tied to no stored record and no
            // schedule, with the template's other settings kept.
            copy.Id = 0;
            copy.ScheduleId = 0;
            return copy;
        }
    }
}
