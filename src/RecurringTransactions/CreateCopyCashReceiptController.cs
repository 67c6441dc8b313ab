using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyCashReceiptController : 
        CreateCopyControllerBase
            <ICashReceiptEventTemplate, ICashReceiptEventTemplateService,
                ICreateCashReceiptEventFromTemplateAction, ICreateCashReceiptEventFromTemplateActionService,
                IPromptUserToCreateCashReceiptEventFromTemplateAction, IPromptUserToCreateCashReceiptEventFromTemplateActionService,
                UICreateCopyCashReceipt>
    {
        /// <summary>
        /// Each copy of a cash receipt template comes from the template service, one per call, so
        /// every contact gets its own template.
        /// </summary>
        protected override ICashReceiptEventTemplate GetDuplicateItem(ICashReceiptEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
