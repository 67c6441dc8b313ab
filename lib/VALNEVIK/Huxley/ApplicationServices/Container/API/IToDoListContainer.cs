using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What is due, read when the to-do list opens, and the recurring transactions ticked to record.</summary>
    public interface IToDoListContainer : IObjectContainer
    {
        IEnumerable<IOpenSaleList> OpenSales { get; }
        IEnumerable<IOpenPurchaseList> OpenPurchases { get; }
        /// <summary>Customers' sale orders still open, oldest first.</summary>
        IEnumerable<ISaleOrderList> SaleOrders { get; }
        /// <summary>Purchase orders still open, oldest first.</summary>
        IEnumerable<IPurchaseOrderList> PurchaseOrders { get; }
        IEnumerable<IOpenPurchaseList> ExpiringDiscounts { get; }
        IEnumerable<IScheduleList> RecurringTransactions { get; }
        IEnumerable<IScheduleList> RecurringPurchases { get; }
        IEnumerable<IScheduleList> RecurringSales { get; }
        IEnumerable<IContactAlertList> ContactAlerts { get; }
        IEnumerable<IStockAlertList> StockAlerts { get; }
        IList<int> ContactLogIdsToRemove { get; set; }
        IList<int> RecurringTransactionScheduleIds { get; set; }
        DateTime RecurringTransactionDate { get; set; }
    }
}
