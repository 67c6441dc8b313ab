using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyCashPaymentController :
        CreateCopyControllerBase
            <ICashPaymentEventTemplate, ICashPaymentEventTemplateService,
                ICreateCashPaymentEventFromTemplateAction,
                ICreateCashPaymentEventFromTemplateActionService,
                IPromptUserToCreateCashPaymentEventFromTemplateAction,
                IPromptUserToCreateCashPaymentEventFromTemplateActionService,
                UICreateCopyCashPayment>
    {
        /// <summary>
        /// The template service builds a new cash payment template from the given one; the copy is
        /// then saved with its action and schedule.
        /// </summary>
        protected override ICashPaymentEventTemplate GetDuplicateItem(ICashPaymentEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
