/*
 * Binds the schedule controller to sale quotes. It derives from the schedule controller base
 * directly, so it writes its own template hooks: the template service turns a quote into a
 * template, and the template's nullable SaveChanges flag is read and written as is.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleControllerSaleQuote : RecurringTransactionScheduleControllerBase<ISaleQuote,
        ISaleQuoteTemplate,
        ISaleQuoteTemplateService,
        ICreateSaleQuoteFromTemplateAction,
        ICreateSaleQuoteFromTemplateActionService,
        IPromptUserToCreateSaleQuoteFromTemplateAction,
        IPromptUserToCreateSaleQuoteFromTemplateActionService,
        UIRecurringTransactionScheduleSaleQuote,
        UICreateSaleQuoteFromTemplateAction,
        UIPromptUserToCreateSaleQuoteFromTemplateAction>
    {

        /// <summary>
        /// Returns the service's result unchanged.
        /// </summary>
        protected override ISaleQuoteTemplate CreateTemplateFromEvent(ISaleQuote ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }
        protected override bool? GetTemplateSaveChanges(ISaleQuoteTemplate t)
        {
            return t.SaveChanges;
        }
        protected override void SetTemplateSaveChanges(ISaleQuoteTemplate t, bool? value)
        {
            t.SaveChanges = value;
        }

        /// <summary>
        /// Shares the enter-sales caption with the sale event controller.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.EnterSales_EventId_Label;
        }

    }
}
