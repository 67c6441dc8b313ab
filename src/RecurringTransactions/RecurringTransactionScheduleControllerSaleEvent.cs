/*
 * Binds the event-based schedule controller to sale events and their template, service, action and
 * UI types. Template creation and the save-changes flag come from the event base class, so this
 * class supplies only the caption.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerSaleEvent : RecurringTransactionScheduleControllerEventBase<ISaleEvent,
        ISaleEventTemplate,
        ISaleEventTemplateService,
        ICreateSaleEventFromTemplateAction,
        ICreateSaleEventFromTemplateActionService,
        IPromptUserToCreateSaleEventFromTemplateAction,
        IPromptUserToCreateSaleEventFromTemplateActionService,
        UIRecurringTransactionScheduleSaleEvent,
        UICreateSaleEventFromTemplateAction,
        UIPromptUserToCreateSaleEventFromTemplateAction>
    {
        /// <summary>
        /// Uses the same enter-sales caption as the sale quote controller.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.EnterSales_EventId_Label;
        }
    }
}
