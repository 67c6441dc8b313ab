using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The job budgets screen's context: a job has a budget in each income, cost of sales and
    /// expense detail account; the changed ones are saved.
    /// </summary>
    public class BalancesJobContext : ContainerProcessContext<IBalancesJobContainer>
    {
        public BalancesJobContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The job's budgets, a new one with no amount for each account it has none in yet.</summary>
        public IBalancesJobContainer GetBalancesJobContainer(int jobId)
        {
            Container = new BalancesJobContainer();
            var stored = CreateService<IIntJobBudgetService>().GetAllItems().Where(b => b.JobId == jobId).ToList();
            var accounts = Database.Table<Data.Account>()
                .Where(a => !a.IsHeader && a.AccountType != AccountType.Asset && a.AccountType != AccountType.Liability && a.AccountType != AccountType.Equity)
                .OrderBy(a => a.AccountType).ThenBy(a => a.AccountNumber).ToList();
            var budgets = accounts.Select(a => stored.FirstOrDefault(b => b.AccountId == a.Id) ?? new Data.JobBudget { JobId = jobId, AccountId = a.Id }).ToList();
            foreach (var budget in budgets)
            {
                budget.AccountName = accounts.First(a => a.Id == budget.AccountId).Name;
            }
            return new BalancesJobContainer { JobBudgets = budgets };
        }

        protected override object SaveContainer(IBalancesJobContainer container)
        {
            var service = CreateService<IIntJobBudgetService>();
            foreach (var budget in container.JobBudgets)
            {
                if (budget.IsNew)
                {
                    service.InsertItem(budget);
                }
                else
                {
                    service.UpdateItem(budget);
                }
            }
            return container;
        }
    }
}
