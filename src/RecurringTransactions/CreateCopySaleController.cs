using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopySaleController :
        CreateCopyControllerBase
        <ISaleEventTemplate, ISaleEventTemplateService,
            ICreateSaleEventFromTemplateAction,
            ICreateSaleEventFromTemplateActionService,
            IPromptUserToCreateSaleEventFromTemplateAction,
            IPromptUserToCreateSaleEventFromTemplateActionService,
            UICreateCopySaleEvent>
    {
        /// <summary>
        /// Sale templates are copied through their service; the base class calls this once at load
        /// and once per selected contact.
        /// </summary>
        protected override ISaleEventTemplate GetDuplicateItem(ISaleEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
