/*
 * Saves the setup assistant's opening balances. ContainerToProcess hands the base process a fresh
 * container for the screen to fill, and SaveContainer writes each balance onto its account.
 */
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The setup assistant's accounts page: each save takes the changed opening balances and stores them on their accounts.</summary>
    public class ESAAccountsContext : ContainerProcessContext<IESAAccountsContainer>
    {
        public ESAAccountsContext(IUIContext session) : base(session)
        {
        }

        protected override IESAAccountsContainer ContainerToProcess()
        {
            // Container is assigned too, so the base process and this context refer to the
            // container being filled.
            return Container = new ESAAccountsContainer();
        }

        protected override object SaveContainer(IESAAccountsContainer container)
        {
            var service = CreateService<IAccountService>();
            // Keys are account ids and values the new opening balances. Each account is fetched,
            // changed and updated on its own, and an empty map writes nothing.
            foreach (var balance in container.AccountBalance)
            {
                var account = service.GetItemById(balance.Key);
                account.OpeningBalance = balance.Value;
                service.UpdateItem(account);
            }
            return container;
        }
    }
}
