/*
 * Binds the schedule controller to purchase quotes. It derives directly from the schedule
 * controller base rather than the event base, so the three template hooks are written out here
 * with the same delegating bodies.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerPurchaseQuote : RecurringTransactionScheduleControllerBase<IPurchaseQuote,
        IPurchaseQuoteTemplate,
        IPurchaseQuoteTemplateService,
        ICreatePurchaseQuoteFromTemplateAction,
        ICreatePurchaseQuoteFromTemplateActionService,
        IPromptUserToCreatePurchaseQuoteFromTemplateAction,
        IPromptUserToCreatePurchaseQuoteFromTemplateActionService,
        UIRecurringTransactionSchedulePurchaseQuote,
        UICreatePurchaseQuoteFromTemplateAction,
        UIPromptUserToCreatePurchaseQuoteFromTemplateAction>
    {
        /// <summary>
        /// Hands the quote to the template service, which returns the template to be scheduled.
        /// </summary>
        protected override IPurchaseQuoteTemplate CreateTemplateFromEvent(IPurchaseQuote ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }

        /// <summary>
        /// Passes the template's nullable SaveChanges flag through unchanged; the setter below does
        /// the same in the other direction.
        /// </summary>
        protected override bool? GetTemplateSaveChanges(IPurchaseQuoteTemplate t)
        {
            return t.SaveChanges;
        }

        protected override void SetTemplateSaveChanges(IPurchaseQuoteTemplate t, bool? value)
        {
            t.SaveChanges = value;
        }

        /// <summary>
        /// Shares the enter-purchases caption with the other purchase controllers.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.EnterPurchases_EventId_Label;
        }
    }
}
