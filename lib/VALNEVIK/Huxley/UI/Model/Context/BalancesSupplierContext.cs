/*
 * Builds the supplier balances screen's container from the purchases register, the supplier card
 * lookups and the balance of the linked payables account. The last container built is kept and
 * returned by GetContainerObject.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The supplier balances screen's context: the purchases owed to the suppliers, read from the purchases register.</summary>
    public class BalancesSupplierContext : UIContext
    {
        /// <summary>
        /// Set only by GetBalancesSupplierContainer, so it stays null until that method first runs.
        /// </summary>
        private IBalancesSupplierContainer _container;

        public BalancesSupplierContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The balances last read; none before they are read.</summary>
        public IBalancesSupplierContainer GetContainerObject()
        {
            return _container;
        }

        public IBalancesSupplierContainer GetBalancesSupplierContainer()
        {
            // With no payables default account the id is null, no account matches, and the balance
            // falls back to 0.
            var accountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
            // Because && binds tighter than ||, orders are always kept, while other purchases must
            // be open with a nonzero balance due. The list runs oldest first.
            return _container = new BalancesSupplierContainer
            {
                PurchaseRegisterSummary = CreateService<IPresentationPurchasesService>().GetAllPurchaseRegisterSummary(null, null, DateTime.MaxValue)
                    .Where(p => p.PurchaseType == PurchaseRegisterType.Order || p.Status == PurchaseRegisterStatus.Open && p.BalanceDue != 0).OrderBy(p => p.Date).ToList(),
                SupplierLookups = CreateService<IPresentationLookupService>().GetAllCardLookups().Where(c => c.Type == CardType.Supplier).ToList(),
                LinkedAccountBalance = Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId)?.CurrentBalance ?? 0
            };
        }
    }
}
