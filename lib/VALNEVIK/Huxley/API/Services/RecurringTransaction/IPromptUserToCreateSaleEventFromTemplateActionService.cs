/*
 * Marks the service for the sale-event-from-template action; it adds nothing to
 * IActionServiceBase.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface IPromptUserToCreateSaleEventFromTemplateActionService : IActionServiceBase<IPromptUserToCreateSaleEventFromTemplateAction>
    {
    }
}
