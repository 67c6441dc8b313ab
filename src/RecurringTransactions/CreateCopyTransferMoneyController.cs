using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Creates a copy of a recurring transaction (create event from a template) with appended copy label to name
    /// </summary>
    public class CreateCopyTransferMoneyController :
        CreateCopyControllerBase
            <ITransferMoneyEventTemplate, ITransferMoneyTemplateService,
            ICreateTransferMoneyFromTemplateAction, ICreateTransferMoneyFromTemplateActionService,
            IPromptUserToCreateTransferMoneyFromTemplateAction, IPromptUserToCreateTransferMoneyFromTemplateActionService,
            UICreateCopyTransferMoney>
    {
        /// <summary>
        /// The transfer money template service makes the copy; each call yields a separate template
        /// for one saved recurring transaction.
        /// </summary>
        protected override ITransferMoneyEventTemplate GetDuplicateItem(ITransferMoneyEventTemplate template)
        {
            return TemplateService.GetNewItem(template);
        }
    }
}
