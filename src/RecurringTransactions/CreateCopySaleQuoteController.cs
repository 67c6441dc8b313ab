using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopySaleQuoteController :
        CreateCopyControllerBase
        <ISaleQuoteTemplate, ISaleQuoteTemplateService,
            ICreateSaleQuoteFromTemplateAction,
            ICreateSaleQuoteFromTemplateActionService,
            IPromptUserToCreateSaleQuoteFromTemplateAction,
            IPromptUserToCreateSaleQuoteFromTemplateActionService,
            UICreateCopySaleQuote>
    {
        /// <summary>
        /// Sale quote templates are copied through their service, with one new template per call
        /// from the base class.
        /// </summary>
        protected override ISaleQuoteTemplate GetDuplicateItem(ISaleQuoteTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
