/*
 * Action service creating sale events from templates; adds no calls.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface ICreateSaleEventFromTemplateActionService : IActionServiceBase<ICreateSaleEventFromTemplateAction>
    {
    }
}
