/*
 * Binds the shared recurring-schedule base to the cash receipt event's create and prompt action
 * interfaces, their services and their UI wrappers. It adds no members of its own, so all
 * behaviour comes from the base.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UIRecurringTransactionScheduleCashReceiptEvent : UIRecurringTransactionScheduleBase<ICreateCashReceiptEventFromTemplateAction, ICreateCashReceiptEventFromTemplateActionService, IPromptUserToCreateCashReceiptEventFromTemplateAction, IPromptUserToCreateCashReceiptEventFromTemplateActionService, UICreateCashReceiptEventFromTemplateAction, UIPromptUserToCreateCashReceiptEventFromTemplateAction>
    {
    }
}
