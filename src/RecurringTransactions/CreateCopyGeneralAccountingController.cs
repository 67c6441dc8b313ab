using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyGeneralAccountingController :
        CreateCopyControllerBase
            <IGeneralAccountingEventTemplate, IGeneralAccountingEventTemplateService,
            ICreateGeneralAccountingEventFromTemplateAction, ICreateGeneralAccountingEventFromTemplateActionService,
            IPromptUserToCreateGeneralAccountingEventFromTemplateAction, IPromptUserToCreateGeneralAccountingEventFromTemplateActionService,
            UICreateCopyGeneralAccounting>
    {
        /// <summary>
        /// General accounting templates are copied by their service; the base class pairs the copy
        /// with a new action and schedule.
        /// </summary>
        protected override IGeneralAccountingEventTemplate GetDuplicateItem(IGeneralAccountingEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
