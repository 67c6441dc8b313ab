/*
 * Ties the schedule controller to general accounting events and adds one step before a template is
 * saved: the collected flag from the controller's parameter is copied onto the template.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerGeneralAccountingEvent : RecurringTransactionScheduleControllerEventBase<IGeneralAccountingEvent,
        IGeneralAccountingEventTemplate,
        IGeneralAccountingEventTemplateService,
        ICreateGeneralAccountingEventFromTemplateAction,
        ICreateGeneralAccountingEventFromTemplateActionService,
        IPromptUserToCreateGeneralAccountingEventFromTemplateAction,
        IPromptUserToCreateGeneralAccountingEventFromTemplateActionService,
        UIRecurringTransactionScheduleGeneralAccountingEvent,
        UICreateGeneralAccountingEventFromTemplateAction,
        UIPromptUserToCreateGeneralAccountingEventFromTemplateAction>
    {
        /// <summary>
        /// When ParameterIsCollected is null, the template keeps whatever IsCollected it already
        /// has, and only a true or false parameter overwrites it. For example, a parameter of false
        /// turns a collected template into an uncollected one.
        /// </summary>
        protected override void OnBeforeSaveTemplate(IGeneralAccountingEventTemplate t)
        {
            if(ParameterIsCollected.HasValue)
                t.IsCollected = ParameterIsCollected.Value;
        }

        public override string GetTemplateEventIdLabel()
        {
            return Languages.GeneralJournal__EventId_Label;
        }
    }
}
