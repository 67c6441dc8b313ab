using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>The action of a recurring transaction that reminds the user to record the transaction when due.</summary>
    public class UIPromptUserToCreateEventFromTemplateAction<TAction, TActionService> : UIEntity<TAction>
        where TAction : class, ICreateFromTemplateAction
        where TActionService : class, IActionServiceBase<TAction>
    {
        public UIPromptUserToCreateEventFromTemplateAction()
        {
        }

        public UIPromptUserToCreateEventFromTemplateAction(TAction action) : base(action)
        {
        }

        public void InjectBusinessObject(TAction action)
        {
            BusinessObject = action;
        }
    }
}
