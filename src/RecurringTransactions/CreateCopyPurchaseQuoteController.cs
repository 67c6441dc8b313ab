using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyPurchaseQuoteController :
        CreateCopyControllerBase
        <IPurchaseQuoteTemplate, IPurchaseQuoteTemplateService,
            ICreatePurchaseQuoteFromTemplateAction,
            ICreatePurchaseQuoteFromTemplateActionService,
            IPromptUserToCreatePurchaseQuoteFromTemplateAction,
            IPromptUserToCreatePurchaseQuoteFromTemplateActionService,
            UICreateCopyPurchaseQuote>
    {
        /// <summary>
        /// Purchase quote templates are copied through their service, one new template per call,
        /// paired with a new action and schedule.
        /// </summary>
        protected override IPurchaseQuoteTemplate GetDuplicateItem(IPurchaseQuoteTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
