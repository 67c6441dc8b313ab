/*
 * Binds the shared recurring-schedule controller to the cash receipt types: the entity, its
 * template and template service, the create and prompt-to-create actions with their services, and
 * the matching UI objects. Template creation and the SaveChanges flag come from the event base
 * class, so this class supplies only the caption.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerCashReceiptEvent : RecurringTransactionScheduleControllerEventBase<ICashReceiptEvent,
        ICashReceiptEventTemplate,
        ICashReceiptEventTemplateService,
        ICreateCashReceiptEventFromTemplateAction,
        ICreateCashReceiptEventFromTemplateActionService,
        IPromptUserToCreateCashReceiptEventFromTemplateAction,
        IPromptUserToCreateCashReceiptEventFromTemplateActionService,
        UIRecurringTransactionScheduleCashReceiptEvent,
        UICreateCashReceiptEventFromTemplateAction,
        UIPromptUserToCreateCashReceiptEventFromTemplateAction>
    {
        /// <summary>
        /// Returns the receive-money resource string as the caption for the template's event id on
        /// cash receipt schedules.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.ReceiveMoney_EventId_Label;
        }
    }
}
