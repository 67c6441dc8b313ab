/*
 * Wraps a job budget entity for binding. The account name is read-only. Setting Budget writes
 * straight to the entity and then raises a change notice, so bound views refresh.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobBudget : UIEntity<IJobBudget>
    {
        public UIJobBudget()
        {
        }

        public UIJobBudget(IJobBudget budget) : base(budget)
        {
        }

        public string AccountName => BusinessObject.AccountName;

        public decimal Budget
        {
            get { return BusinessObject.Budget; }
            set
            {
                BusinessObject.Budget = value;
                OnPropertyChanged(nameof(Budget));
            }
        }
    }
}
