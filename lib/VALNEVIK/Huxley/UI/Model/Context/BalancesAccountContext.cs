using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// Account opening balances. When the file starts at the beginning of a financial year only the
    /// balance sheet accounts carry a balance into it; otherwise income and expense accounts have
    /// their balances so far this year too. The changed accounts are saved with their balances.
    /// </summary>
    public class BalancesAccountContext : ContainerProcessContext<IBalancesAccountContainer>, IBalancesAccountContext
    {
        public BalancesAccountContext(IUIContext session) : base(session)
        {
        }

        public IBalancesAccountContainer GetBalancesAccountContainer(bool conversionMonthIsTheStartMonthOfFinancialYear)
        {
            Container = new BalancesAccountContainer();
            var accounts = CreateService<IAccountService>().GetAllItems()
                .Where(a => !conversionMonthIsTheStartMonthOfFinancialYear || a.AccountType == AccountType.Asset || a.AccountType == AccountType.Liability || a.AccountType == AccountType.Equity);
            return new BalancesAccountContainer { Accounts = accounts.ToList() };
        }

        protected override object SaveContainer(IBalancesAccountContainer container)
        {
            var service = CreateService<IAccountService>();
            foreach (var account in container.Accounts ?? Enumerable.Empty<IAccount>())
            {
                service.UpdateItem(account);
            }
            return container;
        }
    }
}
