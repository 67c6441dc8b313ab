/*
 * Binds the generic recurring-schedule controller base to sale orders by supplying its ten type
 * arguments, from the sale order and its template through to the UI schedule and action types. It
 * overrides four members. Template creation is handed to TemplateService. The nullable SaveChanges
 * flag is read and written directly on the sale-order template, and the event-id label comes from
 * the language resources.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerSaleOrder : RecurringTransactionScheduleControllerBase<
        ISaleOrder, ISaleOrderTemplate, ISaleOrderTemplateService,
        ICreateSaleOrderFromTemplateAction, ICreateSaleOrderFromTemplateActionService,
        IPromptUserToCreateSaleOrderFromTemplateAction, IPromptUserToCreateSaleOrderFromTemplateActionService,
        UIRecurringTransactionScheduleSaleOrder, UICreateSaleOrderFromTemplateAction, UIPromptUserToCreateSaleOrderFromTemplateAction>
    {
        /// <summary>
        /// Passes the sale order straight to TemplateService and returns whatever template it
        /// produces.
        /// </summary>
        protected override ISaleOrderTemplate CreateTemplateFromEvent(ISaleOrder ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }

        /// <summary>
        /// The flag is a nullable bool, so null is returned as is and not treated as false.
        /// </summary>
        protected override bool? GetTemplateSaveChanges(ISaleOrderTemplate t)
        {
            return t.SaveChanges;
        }

        /// <summary>
        /// Stores the value unchanged, null included, on the given template.
        /// </summary>
        protected override void SetTemplateSaveChanges(ISaleOrderTemplate t, bool? value)
        {
            t.SaveChanges = value;
        }

        /// <summary>
        /// Returns the EnterSales_EventId_Label resource string from Languages as the label for the
        /// template's event id.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return VALNEVIK.Huxley.UI.Resources.Languages.EnterSales_EventId_Label;
        }

    }
}
