/*
 * Holds job budgets as UIJobBudget facades over IJobBudget entities. The constructors only pass on
 * to the UIEntityList base, and one passes the budgets it is given.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobBudgetList : UIEntityList<UIJobBudget, IJobBudget>
    {
        public UIJobBudgetList() { }

        public UIJobBudgetList(IEnumerable<IJobBudget> budgets) : base(budgets) { }
    }
}
