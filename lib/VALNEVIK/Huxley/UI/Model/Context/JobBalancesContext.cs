using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The job balances screen's context: a job has an opening balance in each income, cost of sales
    /// and expense detail account; the changed ones are saved with their new amounts.
    /// </summary>
    public class JobBalancesContext : ContainerProcessContext<IJobBalancesContainer>
    {
        public JobBalancesContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The job's balances, a new one with no amount for each account it has none in yet.</summary>
        public IJobBalancesContainer GetContainerObject(int jobId)
        {
            Container = new JobBalancesContainer();
            var stored = CreateService<IIntJobBalanceService>().GetAllItems().Where(b => b.JobId == jobId).ToList();
            var balances = Database.Table<Data.Account>()
                .Where(a => !a.IsHeader && a.AccountType != AccountType.Asset && a.AccountType != AccountType.Liability && a.AccountType != AccountType.Equity)
                .OrderBy(a => a.AccountType).ThenBy(a => a.AccountNumber)
                .Select(a => stored.FirstOrDefault(b => b.AccountId == a.Id) ?? new Data.JobBalance { JobId = jobId, AccountId = a.Id })
                .ToList();
            foreach (var balance in balances)
            {
                balance.AccountName = Database.Table<Data.Account>().First(a => a.Id == balance.AccountId).Name;
            }
            return new JobBalancesContainer { JobBalanceList = balances };
        }

        protected override object SaveContainer(IJobBalancesContainer container)
        {
            var service = CreateService<IIntJobBalanceService>();
            foreach (var changed in container.JobBalancesUpdatedList)
            {
                changed.Key.OpeningBalance = changed.Value;
                if (changed.Key.IsNew)
                {
                    service.InsertItem(changed.Key);
                }
                else
                {
                    service.UpdateItem(changed.Key);
                }
            }
            return container;
        }
    }
}
