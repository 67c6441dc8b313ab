/*
 * Gathers every list a to-do view shows: open sales and purchases, sale and purchase orders,
 * expiring discounts, the three recurring schedule lists, and contact and stock alerts. It also
 * carries the contact log ids to remove, and the recurring schedule ids and the date to act on.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ToDoListContainer : IToDoListContainer
    {
        public IEnumerable<IOpenSaleList> OpenSales { get; set; }
        public IEnumerable<IOpenPurchaseList> OpenPurchases { get; set; }
        public IEnumerable<ISaleOrderList> SaleOrders { get; set; }
        public IEnumerable<IPurchaseOrderList> PurchaseOrders { get; set; }
        public IEnumerable<IOpenPurchaseList> ExpiringDiscounts { get; set; }
        public IEnumerable<IScheduleList> RecurringTransactions { get; set; }
        public IEnumerable<IScheduleList> RecurringPurchases { get; set; }
        public IEnumerable<IScheduleList> RecurringSales { get; set; }
        public IEnumerable<IContactAlertList> ContactAlerts { get; set; }
        public IEnumerable<IStockAlertList> StockAlerts { get; set; }
        /// <summary>
        /// This list and the next start empty, not null, so callers can Add ids straight away. The
        /// alert and summary lists above start null.
        /// </summary>
        public IList<int> ContactLogIdsToRemove { get; set; } = new List<int>();
        public IList<int> RecurringTransactionScheduleIds { get; set; } = new List<int>();
        public DateTime RecurringTransactionDate { get; set; }
    }
}
