/*
 * Binds the shared recurring-schedule base to the purchase quote's create and prompt action
 * interfaces, their services and their UI wrappers. It adds no members, so all behaviour comes
 * from the base.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UIRecurringTransactionSchedulePurchaseQuote : UIRecurringTransactionScheduleBase<ICreatePurchaseQuoteFromTemplateAction, ICreatePurchaseQuoteFromTemplateActionService, IPromptUserToCreatePurchaseQuoteFromTemplateAction, IPromptUserToCreatePurchaseQuoteFromTemplateActionService, UICreatePurchaseQuoteFromTemplateAction, UIPromptUserToCreatePurchaseQuoteFromTemplateAction>
    {
    }
}
