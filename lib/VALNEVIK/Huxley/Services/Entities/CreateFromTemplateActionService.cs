/*
 * Gives typed access to the stored recurring transaction actions through the StoreService base,
 * with no rules or hooks of its own.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The recurring transactions kept in the company file.</summary>
    public class CreateFromTemplateActionService : StoreService<ICreateFromTemplateAction, CreateFromTemplateAction>, ICreateFromTemplateActionService
    {
        public CreateFromTemplateActionService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
