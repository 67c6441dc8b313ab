using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyPurchaseController :
        CreateCopyControllerBase
        <IPurchaseEventTemplate, IPurchaseEventTemplateService,
            ICreatePurchaseEventFromTemplateAction,
            ICreatePurchaseEventFromTemplateActionService,
            IPromptUserToCreatePurchaseEventFromTemplateAction,
            IPromptUserToCreatePurchaseEventFromTemplateActionService,
            UICreateCopyPurchaseEvent>
    {
        /// <summary>
        /// Purchase templates are copied through their service; the base class calls this at load
        /// and again for each selected contact.
        /// </summary>
        protected override IPurchaseEventTemplate GetDuplicateItem(IPurchaseEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
