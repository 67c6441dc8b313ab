using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopySaleOrderController :
        CreateCopyControllerBase
        <ISaleOrderTemplate, ISaleOrderTemplateService,
            ICreateSaleOrderFromTemplateAction,
            ICreateSaleOrderFromTemplateActionService,
            IPromptUserToCreateSaleOrderFromTemplateAction,
            IPromptUserToCreateSaleOrderFromTemplateActionService,
            UICreateCopySaleOrder>
    {
        /// <summary>
        /// Sale order templates are copied by their service; each call gives a new template, so
        /// contacts do not share one.
        /// </summary>
        protected override ISaleOrderTemplate GetDuplicateItem(ISaleOrderTemplate template)
        {
            return TemplateService.GetNewItem(template); ;
        }
    }
}
