using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the to-do list: what is due is read from the file each time the container is
    /// asked for; saving records the recurring transactions ticked on the date chosen, or removes
    /// the ticked contact alerts.
    /// </summary>
    public class ToDoListContext : ContainerProcessContext<IToDoListContainer>, IToDoListContext
    {
        /// <summary>
        /// These three arrays split the schedules into the transaction, purchase and sale recurring
        /// lists given to GetScheduleList.
        /// </summary>
        private static readonly TemplateType[] TransactionTemplateTypes =
        {
            TemplateType.SpendMoneyAccountTransaction, TemplateType.ReceiveMoneyAccountTransaction,
            TemplateType.JournalTransactionTransaction, TemplateType.TransferMoneyTransaction
        };

        private static readonly TemplateType[] PurchaseTemplateTypes =
        {
            TemplateType.PurchaseBillSubTransaction, TemplateType.PurchaseOrderSubTransaction, TemplateType.PurchaseQuoteSubTransaction
        };

        private static readonly TemplateType[] SaleTemplateTypes =
        {
            TemplateType.SaleInvoiceSubTransaction, TemplateType.SaleOrderSubTransaction, TemplateType.SaleQuoteSubTransaction
        };

        public ToDoListContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Selects which branch SaveContainer runs; a value matching none of its three branches
        /// saves nothing.
        /// </summary>
        public ToDoContainerType ToDoContainerType { get; set; }

        /// <summary>
        /// These results start empty and are replaced only by SaveContainer, each holding what the
        /// last save of its kind did.
        /// </summary>
        public IEnumerable<int> ProcessedRecurringTransScheduleIds { get; private set; } = new List<int>();

        public IEnumerable<int> RemovedContactLogIds { get; private set; } = new List<int>();

        public IEnumerable<IEventCreatedFromTemplate> CreatedEvents { get; private set; } = new List<IEventCreatedFromTemplate>();

        public IDictionary<string, ICustomEmailContent> CustomEmailContents { get; private set; } = new Dictionary<string, ICustomEmailContent>();

        /// <summary>Sales past their due date with money owing, contacts due to be recontacted and recurring transactions, purchases and sales due by today.</summary>
        public new IToDoListContainer GetContainerObject()
        {
            // All comparisons use calendar dates against this client-side today, so the time of
            // day never changes which items are listed.
            var today = DateUtility.TodayForClient();
            // Card names are looked up here once; an item whose card id is missing gets a null
            // name instead of failing.
            var cards = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // Recurring schedules are listed when their next due date is today or earlier.
            // OpenBills is read twice, once for bills due by today and once for discounts that
            // have not yet lapsed, and only bills with a discount above zero appear in
            // ExpiringDiscounts.
            Container = new ToDoListContainer
            {
                OpenSales = Database.FindAll<ISaleEvent>().OfType<IAgedTransactionItem>()
                    .Where(s => s.BalanceDue != 0 && s.DueDate.Date < today)
                    .OrderBy(s => s.DueDate)
                    .Select(s => (IOpenSaleList)new OpenSaleList
                    {
                        // A sale is overdue only if its due date is strictly before today and its
                        // balance is not zero, so a negative balance counts too. For example, a
                        // sale due three days ago gets DaysOverdue 3.
                        Id = s.RecordId,
                        CardId = s.CardId,
                        CardName = cards.ContainsKey(s.CardId) ? cards[s.CardId] : null,
                        InvoiceNumber = s.Number,
                        Date = s.Date,
                        DueDate = s.DueDate,
                        DaysOverdue = (today - s.DueDate.Date).Days,
                        BalanceDue = s.BalanceDue
                    })
                    .ToList(),
                OpenPurchases = OpenBills(cards, today).Where(b => b.DueDate.Date <= today).OrderBy(b => b.DueDate).ToList(),
                SaleOrders = Database.Table<SaleOrder>()
                    .Where(o => o.CardId.HasValue)
                    .OrderBy(o => o.DateOccurred)
                    .Select(o => (ISaleOrderList)new SaleOrderList
                    {
                        // Every sale order with a card is listed, whatever its dates or balance;
                        // orders without a card are left out.
                        Id = o.Id,
                        CardId = o.CardId.Value,
                        CardName = cards.ContainsKey(o.CardId.Value) ? cards[o.CardId.Value] : null,
                        OrderNumber = o.InvoiceNumber,
                        Date = o.DateOccurred,
                        PromisedDate = o.PromisedDate,
                        TotalAmount = o.TotalAmount,
                        AmountPaid = o.AmountPaid,
                        BalanceDue = o.BalanceDue
                    })
                    .ToList(),
                PurchaseOrders = Database.Table<PurchaseOrder>()
                    .Where(o => o.CardId.HasValue)
                    .OrderBy(o => o.DateOccurred)
                    .Select(o => (IPurchaseOrderList)new PurchaseOrderList
                    {
                        // Purchase orders follow the same rule as sale orders: every one with a
                        // card, oldest first.
                        Id = o.Id,
                        CardId = o.CardId.Value,
                        CardName = cards.ContainsKey(o.CardId.Value) ? cards[o.CardId.Value] : null,
                        PurchaseNumber = o.PurchaseNumber,
                        Date = o.DateOccurred,
                        PromisedDate = o.PromisedDate,
                        TotalAmount = o.TotalAmount,
                        AmountPaid = o.AmountPaid,
                        BalanceDue = o.BalanceDue
                    })
                    .ToList(),
                ExpiringDiscounts = OpenBills(cards, today).Where(b => b.DiscountAmount > 0 && b.DiscountDate.Date >= today).OrderBy(b => b.DiscountDate).ToList(),
                StockAlerts = CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationInventoryService>().GetStockAlertList(),
                ContactAlerts = Database.Table<ContactLog>()
                    .Where(l => l.RecontactDate.HasValue && l.RecontactDate.Value.Date <= today)
                    .OrderBy(l => l.RecontactDate)
                    .Select(l => (IContactAlertList)new ContactAlertList
                    {
                        // A contact log is due when its recontact date is today or earlier; logs
                        // with no recontact date never appear.
                        Id = l.Id,
                        CardId = l.CardId,
                        CardName = cards.ContainsKey(l.CardId) ? cards[l.CardId] : null,
                        ContactDate = l.ContactDate,
                        RecontactDate = l.RecontactDate.Value,
                        Notes = l.Notes
                    })
                    .ToList(),
                RecurringTransactions = new ScheduleService(Database).GetScheduleList(TransactionTemplateTypes)
                    .Where(s => s.NextDueDate.Date <= today)
                    .OrderBy(s => s.NextDueDate)
                    .ToList(),
                RecurringPurchases = new ScheduleService(Database).GetScheduleList(PurchaseTemplateTypes)
                    .Where(s => s.NextDueDate.Date <= today)
                    .OrderBy(s => s.NextDueDate)
                    .ToList(),
                RecurringSales = new ScheduleService(Database).GetScheduleList(SaleTemplateTypes)
                    .Where(s => s.NextDueDate.Date <= today)
                    .OrderBy(s => s.NextDueDate)
                    .ToList()
            };
            return Container;
        }

        /// <summary>The bills owed to suppliers, with the early payment discount each may still take.</summary>
        private IEnumerable<IOpenPurchaseList> OpenBills(IDictionary<int, string> cards, DateTime today)
        {
            // Currency codes are looked up once; a bill whose currency id is missing gets a null
            // code.
            var currencies = Database.Table<Currency>().ToDictionary(c => c.Id, c => c.Code);
            // Only bills owing money, not historical and with a card are included.
            return Database.Table<PurchaseEvent>().Where(b => b.BalanceDue > 0 && !b.IsHistorical && b.CardId.HasValue).Select(b => (IOpenPurchaseList)new OpenPurchaseList
            {
                // DaysOverdue is never below 0. The discount runs from the bill date for the
                // terms' discount days, worth that percentage of the balance rounded to cents. For
                // example, a 1000 balance with 2% gives 20.00. A bill with no credit terms gets
                // its own date and a discount of 0.
                Id = b.Id,
                CardId = b.CardId.Value,
                CardName = cards.ContainsKey(b.CardId.Value) ? cards[b.CardId.Value] : null,
                PurchaseNumber = b.PurchaseNumber,
                SupplierInvoiceNumber = b.SupplierInvoiceNumber,
                Date = b.DateOccurred,
                DueDate = b.DueDate,
                DaysOverdue = Math.Max(0, (today - b.DueDate.Date).Days),
                BalanceDue = b.BalanceDue,
                DiscountDate = b.DateOccurred.Date.AddDays(b.CreditTerms?.NumberOfDaysForDiscount ?? 0),
                DiscountAmount = Math.Round(b.BalanceDue * (b.CreditTerms?.DiscountForEarlyPayment ?? 0) / 100, 2),
                ForeignCurrencyId = b.ForeignCurrencyId,
                ForeignCurrencyCode = b.ForeignCurrencyId.HasValue && currencies.ContainsKey(b.ForeignCurrencyId.Value) ? currencies[b.ForeignCurrencyId.Value] : null
            }).ToList();
        }

        protected override object SaveContainer(IToDoListContainer container)
        {
            // Here every ticked schedule id is recorded as processed, whatever its action
            // returned.
            if (ToDoContainerType == ToDoContainerType.Transaction)
            {
                var schedules = new ScheduleService(Database);
                var recorded = new List<int>();
                foreach (var scheduleId in container.RecurringTransactionScheduleIds)
                {
                    schedules.PerformScheduleAction(scheduleId, container.RecurringTransactionDate);
                    recorded.Add(scheduleId);
                }
                ProcessedRecurringTransScheduleIds = recorded;
            }
            if (ToDoContainerType == ToDoContainerType.RecurringTransactions)
            {
                var schedules = new ScheduleService(Database);
                // ToList runs each schedule action exactly once; without it, every later
                // enumeration would run the actions again. Only schedules whose action returned an
                // event count as processed.
                var created = container.RecurringTransactionScheduleIds.Select(id => schedules.PerformScheduleAction(id, container.RecurringTransactionDate)).Where(e => e != null).ToList();
                CreatedEvents = created;
                ProcessedRecurringTransScheduleIds = created.Select(e => e.ScheduleId).ToList();
                // Custom email contents are reset, so they hold only the sales created in this
                // save.
                CustomEmailContents = new Dictionary<string, ICustomEmailContent>();
                var contents = CreateService<ICustomEmailContentService>();
                foreach (var e in created)
                {
                    // A sale order template gives SaleOrder, a sale quote template gives
                    // SaleQuote, and every other action is treated as an invoice.
                    var emailType = e.ActionType == ActionTemplateType.CreateSaleOrderFromSaleOrderTemplate ? EmailType.SaleOrder : e.ActionType == ActionTemplateType.CreateSaleQuoteFromSaleQuoteTemplate ? EmailType.SaleQuote : EmailType.Invoice;
                    // The table searched matches the email type, so the lookup below finds the
                    // created sale among records of its own kind.
                    var sales = emailType == EmailType.SaleOrder ? Database.Table<SaleOrder>() : emailType == EmailType.SaleQuote ? Database.Table<SaleQuote>() : (IEnumerable<Sale>)Database.Table<SaleEvent>();
                    var content = contents.GetCustomEmailContent(emailType, e.EventId);
                    if (content != null)
                    {
                        // The content is keyed by the EventId of the sale whose Id equals the
                        // created event's EventId; First throws if no such sale exists.
                        CustomEmailContents[sales.First(s => s.Id == e.EventId).EventId] = content;
                    }
                }
            }
            // Clearing the recontact date drops the log from ContactAlerts, which needs one, while
            // the log itself is kept.
            if (ToDoContainerType == ToDoContainerType.ContactLog)
            {
                var logs = CreateService<IContactLogService>();
                foreach (var logId in container.ContactLogIdsToRemove)
                {
                    var log = logs.GetItemById(logId);
                    log.RecontactDate = null;
                    logs.UpdateItem(log);
                }
                // Every id asked for is recorded, because each one was updated above.
                RemovedContactLogIds = container.ContactLogIdsToRemove.ToList();
            }
            return container;
        }
    }
}
