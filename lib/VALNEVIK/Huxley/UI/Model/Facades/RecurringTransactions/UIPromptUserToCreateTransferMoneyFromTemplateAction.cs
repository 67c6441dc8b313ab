/*
 * Binds the generic prompt-user-to-create facade to the transfer money action and service types;
 * it adds nothing else.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    public class UIPromptUserToCreateTransferMoneyFromTemplateAction : UIPromptUserToCreateEventFromTemplateAction<IPromptUserToCreateTransferMoneyFromTemplateAction, IPromptUserToCreateTransferMoneyFromTemplateActionService>
    {
    }
}
