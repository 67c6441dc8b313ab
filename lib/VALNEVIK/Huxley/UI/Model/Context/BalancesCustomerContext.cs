/*
 * Reads the customer balances screens' data from the sales register summary: either the open
 * invoices, returns and orders, or the historical invoices with their total due. Each set comes
 * with the current balance of the linked receivables account. Every read of Sales queries the
 * service again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The customer balances screens' context: the sales the customers owe on, read from the sales register.</summary>
    public class BalancesCustomerContext : UIContext
    {
        public BalancesCustomerContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// No filters and an end date of DateTime.MaxValue take in every sale; a new query runs on
        /// each access.
        /// </summary>
        private IEnumerable<ISaleRegisterSummary> Sales => CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(null, null, DateTime.MaxValue);

        /// <summary>The balance of the receivables account the sales are linked to; none when no account is linked.</summary>
        private decimal LinkedAccountBalance
        {
            get
            {
                // With no receivables default account the id is null, no account matches, and the
                // balance is 0.
                var accountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.AccountsReceivable)?.AccountId;
                return Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId)?.CurrentBalance ?? 0;
            }
        }

        public IBalancesCustomerContainer GetBalancesCustomerContainer()
        {
            // The sales are read once, so the open invoices and the orders come from the same
            // query.
            var sales = Sales.ToList();
            // Only open invoices with an amount of zero or more count; returns come from their own
            // summary rather than from the sales read above.
            return new BalancesCustomerContainer
            {
                OpenInvoices = sales.Where(s => s.Status == SaleRegisterStatus.OpenInvoice && s.Amount >= 0).ToList(),
                Returns = CreateService<IPresentationSalesService>().GetSaleReturnsSummary(null),
                Orders = sales.Where(s => s.Status == SaleRegisterStatus.Order).ToList(),
                LinkedAccountBalance = LinkedAccountBalance
            };
        }

        /// <summary>The sales entered as owed from before the file's conversion date.</summary>
        public BalancesCustomerAllInvoicesContainer GetBalancesCustomerAllInvoices()
        {
            // The ids of sales marked historical are put in a set for the lookup in the filter
            // below.
            var historical = new HashSet<int>(Database.Table<Data.SaleEvent>().Where(s => s.IsHistorical).Select(s => s.Id));
            // Only sale invoices among them are kept. For example, two historical invoices with
            // 100 and 250.50 due give a customer total balance of 350.50.
            var invoices = Sales.Where(s => s.Type == SaleRegisterType.SaleInvoice && historical.Contains(s.Id)).ToList();
            return new BalancesCustomerAllInvoicesContainer
            {
                AllInvoices = invoices,
                CustomerTotalBalance = invoices.Sum(s => s.BalanceDue),
                LinkedAccountBalance = LinkedAccountBalance
            };
        }
    }
}
