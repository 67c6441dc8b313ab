using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyPurchaseOrderController :
        CreateCopyControllerBase
        <IPurchaseOrderTemplate, IPurchaseOrderTemplateService,
            ICreatePurchaseOrderFromTemplateAction,
            ICreatePurchaseOrderFromTemplateActionService,
            IPromptUserToCreatePurchaseOrderFromTemplateAction,
            IPromptUserToCreatePurchaseOrderFromTemplateActionService,
            UICreateCopyPurchaseOrder>
    {
        /// <summary>
        /// Purchase order templates are copied by their service; each call gives a separate
        /// template for one saved copy.
        /// </summary>
        protected override IPurchaseOrderTemplate GetDuplicateItem(IPurchaseOrderTemplate template)
        {
            return TemplateService.GetNewItem(template); ;
        }
    }
}
