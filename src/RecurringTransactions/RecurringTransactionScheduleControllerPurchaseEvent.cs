/*
 * Binds the event-based schedule controller to purchase events and their template, service, action
 * and UI types. The event base class handles template creation and the save-changes flag, so this
 * class only picks the caption.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerPurchaseEvent : RecurringTransactionScheduleControllerEventBase<IPurchaseEvent,
        IPurchaseEventTemplate,
        IPurchaseEventTemplateService,
        ICreatePurchaseEventFromTemplateAction,
        ICreatePurchaseEventFromTemplateActionService,
        IPromptUserToCreatePurchaseEventFromTemplateAction,
        IPromptUserToCreatePurchaseEventFromTemplateActionService,
        UIRecurringTransactionSchedulePurchaseEvent,
        UICreatePurchaseEventFromTemplateAction,
        UIPromptUserToCreatePurchaseEventFromTemplateAction>
    {
        /// <summary>
        /// Uses the same enter-purchases caption as the purchase order and purchase quote
        /// controllers.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.EnterPurchases_EventId_Label;
        }
    }
}
