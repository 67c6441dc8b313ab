/*
 * Binds the shared recurring-schedule controller to the cash payment types: the entity, its
 * template and template service, the create and prompt-to-create actions with their services, and
 * the matching UI objects. Template creation and the SaveChanges flag come from the event base
 * class, so this class supplies only the caption.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerCashPaymentEvent : RecurringTransactionScheduleControllerEventBase<ICashPaymentEvent,
        ICashPaymentEventTemplate,
        ICashPaymentEventTemplateService,
        ICreateCashPaymentEventFromTemplateAction,
        ICreateCashPaymentEventFromTemplateActionService,
        IPromptUserToCreateCashPaymentEventFromTemplateAction,
        IPromptUserToCreateCashPaymentEventFromTemplateActionService,
        UIRecurringTransactionScheduleCashPaymentEvent,
        UICreateCashPaymentEventFromTemplateAction,
        UIPromptUserToCreateCashPaymentEventFromTemplateAction> {
        /// <summary>
        /// Returns the spend-money resource string as the caption for the template's event id on
        /// cash payment schedules.
        /// </summary>
        public override string GetTemplateEventIdLabel() {
            return Languages.SpendMoney_EventId_Label;
        }
    }
}
