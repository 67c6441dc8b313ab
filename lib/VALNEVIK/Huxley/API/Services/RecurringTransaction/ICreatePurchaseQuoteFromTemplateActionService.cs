/*
 * Action service creating purchase quotes from templates; adds no calls.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    public interface ICreatePurchaseQuoteFromTemplateActionService : IActionServiceBase<ICreatePurchaseQuoteFromTemplateAction>
    {
    }
}
