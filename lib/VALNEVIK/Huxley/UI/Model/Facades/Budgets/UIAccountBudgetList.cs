/*
 * Bindable list of budget models, each built from an account summary through its constructor.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Budgets
{
    public class UIAccountBudgetList : UIModelList<UIAccountBudget, IAccountsSummary>
    {
    }
}
