/*
 * Builds and saves the container for the setup assistant's sales and purchases pages. Reading
 * gathers the customers and suppliers ordered by name and the historical sale invoices and
 * purchase bills from the register summaries, both read with no start and an end of
 * DateTime.MaxValue. It also gathers the total still due from customers and the current balances
 * of the receivables and payables linked accounts. The container is kept in Container after the
 * first read, and ContainerToProcess hands that same instance to the save. The save writes the
 * linked accounts when given, then the company preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The sales and purchases pages of the setup assistant: their container is read from the company
    /// file when first asked for (again after a reset), and saving it stores the preferences and the
    /// changed linked accounts.
    /// </summary>
    public class ESASalesContext : ContainerProcessContext<IESASalesContainer>
    {
        public ESASalesContext(IUIContext session) : base(session)
        {
        }

        public IESASalesContainer GetEsaContainerObject()
        {
            // The first call reads the file, and later calls answer the kept container until it is
            // reset.
            return Container ?? (Container = ReadContainer());
        }

        protected override IESASalesContainer ContainerToProcess()
        {
            return GetEsaContainerObject();
        }

        private IESASalesContainer ReadContainer()
        {
            var cards = Database.Table<Data.Card>();
            // The ids of historical sales, held in a set so filtering the register summary costs
            // one lookup per row.
            var historicalSales = new HashSet<int>(Database.Table<Data.SaleEvent>().Where(s => s.IsHistorical).Select(s => s.Id));
            // Of the whole register, only sale invoices whose id is a historical sale are kept.
            var sales = CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(null, null, DateTime.MaxValue)
                .Where(s => s.Type == SaleRegisterType.SaleInvoice && historicalSales.Contains(s.Id)).ToList();
            var historicalPurchases = new HashSet<int>(Database.Table<Data.PurchaseEvent>().Where(p => p.IsHistorical).Select(p => p.Id));
            var preferences = CreateService<ICompanyPreferencesService>();
            return new ESASalesContainer
            {
                CompanyPreferences = Settings,
                UserPreferences = (IUserPreferences)preferences.GetPreferences(),
                CompanySettings = CompanySettings.BusinessObject,
                DefaultAccountSettingList = CreateService<IDefaultAccountSettingsService>().GetDefaultAccounts().ToList(),
                Customers = cards.Where(c => c.Type == CardType.Customer).Cast<ICardSummary>().OrderBy(c => c.CardName).ToList(),
                SalesRegisterSummary = sales,
                CustomerTotalBalance = sales.Sum(s => s.BalanceDue),
                CustomerLinkedAccountBalance = LinkedAccountBalance(DefaultAccountSettingType.AccountsReceivable),
                Suppliers = cards.Where(c => c.Type == CardType.Supplier).Cast<ICardSummary>().OrderBy(c => c.CardName).ToList(),
                PurchaseRegisterSummary = CreateService<IPresentationPurchasesService>().GetAllPurchaseRegisterSummary(null, null, DateTime.MaxValue)
                    .Where(p => p.PurchaseType == PurchaseRegisterType.Bill && historicalPurchases.Contains(p.Id)).Select(Received).ToList(),
                SupplierLinkedAccountBalance = LinkedAccountBalance(DefaultAccountSettingType.AccountsPayable)
            };
        }

        /// <summary>A historical purchase is a bill received before the conversion date, still owed on.</summary>
        private static IPurchaseRegisterSummary Received(IPurchaseRegisterSummary purchase)
        {
            ((Data.PurchaseRegisterSummary)purchase).PurchaseType = PurchaseRegisterType.Receipt;
            // The summary given is changed in place and answered, not replaced. The cast needs
            // every summary to be a Data.PurchaseRegisterSummary.
            return purchase;
        }

        private decimal LinkedAccountBalance(DefaultAccountSettingType settingType)
        {
            // This is null when no linked account of that type is set.
            var accountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == settingType)?.AccountId;
            // A null account id matches no account, so the balance is 0; an account that is not
            // found also gives 0.
            return Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId)?.CurrentBalance ?? 0;
        }

        protected override object SaveContainer(IESASalesContainer container)
        {
            // The linked accounts are written before the preferences, and a null list leaves them
            // as they were.
            if (container.DefaultAccountSettingList != null)
            {
                CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(container.DefaultAccountSettingList);
            }
            CreateService<ICompanyPreferencesService>().SetPreferences(container.CompanyPreferences);
            // The company preferences are what the save answers as its saved object.
            return container.CompanyPreferences;
        }
    }
}
