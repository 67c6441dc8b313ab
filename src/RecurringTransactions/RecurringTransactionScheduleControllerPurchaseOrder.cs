/*
 * Binds the schedule controller to purchase orders. Unlike the event controllers, it derives
 * straight from the schedule controller base, so it implements the template creation and
 * save-changes hooks itself, with the same bodies as the event base class.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerPurchaseOrder : RecurringTransactionScheduleControllerBase<IPurchaseOrder,
        IPurchaseOrderTemplate,
        IPurchaseOrderTemplateService,
        ICreatePurchaseOrderFromTemplateAction,
        ICreatePurchaseOrderFromTemplateActionService,
        IPromptUserToCreatePurchaseOrderFromTemplateAction,
        IPromptUserToCreatePurchaseOrderFromTemplateActionService,
        UIRecurringTransactionSchedulePurchaseOrder,
        UICreatePurchaseOrderFromTemplateAction,
        UIPromptUserToCreatePurchaseOrderFromTemplateAction>
    {
        /// <summary>
        /// The template service builds the template from the order; the method is named for events
        /// but receives an IPurchaseOrder here.
        /// </summary>
        protected override IPurchaseOrderTemplate CreateTemplateFromEvent(IPurchaseOrder ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }

        /// <summary>
        /// Reads the template's nullable flag as it is, and the setter below writes it back the
        /// same way, so a null stays null.
        /// </summary>
        protected override bool? GetTemplateSaveChanges(IPurchaseOrderTemplate t)
        {
            return t.SaveChanges;
        }

        protected override void SetTemplateSaveChanges(IPurchaseOrderTemplate t, bool? value)
        {
            t.SaveChanges = value;
        }

        /// <summary>
        /// Shares the enter-purchases caption with the purchase event and purchase quote
        /// controllers.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.EnterPurchases_EventId_Label;
        }

    }

}
