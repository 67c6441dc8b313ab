/*
 * Finds transactions by rebuilding the journal lines every stored business event posts. Reflection
 * finds each class in this assembly that takes the database in its constructor and is an
 * IEventService of a business event type. Each one is created, asked for all its events, and asked
 * to preview the lines each event posts. Each previewed line becomes a JournalTransaction, with
 * the card, job, item and flags read by name from the event and its own lines. Lines then filters
 * and orders those rows for the account and card searches. ChargesPayments instead turns stored
 * sales, purchases or orders into charge and payment rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Searches the journal lines the stored business events post: each kind of event is read
    /// through its event service, whose preview gives the lines it posts.
    /// </summary>
    public class PresentationFindTransactionService : IPresentationFindTransactionService
    {
        /// <summary>
        /// The assembly is scanned once, on first use, and the list of types is shared by every
        /// instance; Lazy's default mode also makes that first scan thread-safe.
        /// </summary>
        private static readonly Lazy<List<Type>> EventServiceTypes = new Lazy<List<Type>>(() => typeof(PresentationFindTransactionService).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(new[] { typeof(CompanyFileDatabase) }) != null && EventInterface(t) != null)
            .ToList());

        /// <summary>
        /// The database each event service is created with and that every read uses.
        /// </summary>
        private readonly CompanyFileDatabase _database;

        public PresentationFindTransactionService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // A null accountId matches every line.
            return Lines(l => accountId == null || l.AccountId == accountId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCard(int? cardId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // A null cardId matches the lines whose card is null, not every line.
            return Lines(l => l.CardId == cardId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        /// <summary>
        /// Lines of the match dated in the range, of the journal, with an ID number in the ID range,
        /// an amount in the amount range and the text in the memo or payee, oldest first. Year-end
        /// adjustments dated before the financial year's start are historical.
        /// </summary>
        internal IEnumerable<JournalTransaction> Lines(Func<JournalTransaction, bool> match, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // The financial year's start divides current from historical year-end adjustments in
            // InPeriod13Option.
            var startOfYear = _database.Single<CompanySettings>().StartOfFinancialYear;
            // Every call rebuilds all posted lines through PostedLines and then filters them in
            // memory.
            return PostedLines()
                .Where(l => match(l)
                            && (fromDate == null || l.Date >= fromDate) && (toDate == null || l.Date <= toDate)
                            && (journalType == null || journalType == SourceJournalType.Undefined || l.SourceJournal == journalType)
                            && (string.IsNullOrEmpty(fromId) || string.Compare(l.IdNumber, fromId, StringComparison.OrdinalIgnoreCase) >= 0)
                            && (string.IsNullOrEmpty(toId) || string.Compare(l.IdNumber, toId, StringComparison.OrdinalIgnoreCase) <= 0)
                            && (fromAmount == null || Math.Max(l.Debit, l.Credit) >= fromAmount)
                            && (toAmount == null || Math.Max(l.Debit, l.Credit) <= toAmount)
                            && (string.IsNullOrEmpty(memoPayee) || Contains(l.Memo, memoPayee) || Contains(l.Payee, memoPayee))
                            && InPeriod13Option(l, period13Option, startOfYear))
                .OrderBy(l => l.Date).ThenBy(l => l.BusinessEventId)
                .ToList();
        }

        /// <summary>
        /// Each stored sale (or purchase, or order) of the match as a row with its memo: charged its amount, paid
        /// what no longer stands owing (on an order, the deposits paid on it).
        /// </summary>
        internal IEnumerable<IFindTransactionChargesPayments> ChargesPayments<TEvent>(Func<IAgedTransactionItem, bool> match, DateTime? fromDate, DateTime? toDate, string fromId, string toId, decimal? fromAmount, decimal? toAmount) where TEvent : class
        {
            // Each record is read as an aged item by Owing before any filter runs, so dates,
            // numbers and amounts come from that view.
            return _database.FindAll<TEvent>().Select(Owing)
                .Where(t => match(t)
                            && (fromDate == null || t.Date >= fromDate) && (toDate == null || t.Date <= toDate)
                            && (string.IsNullOrEmpty(fromId) || string.Compare(t.Number, fromId, StringComparison.OrdinalIgnoreCase) >= 0)
                            && (string.IsNullOrEmpty(toId) || string.Compare(t.Number, toId, StringComparison.OrdinalIgnoreCase) <= 0)
                            && (fromAmount == null || t.Amount >= fromAmount) && (toAmount == null || t.Amount <= toAmount))
                .OrderBy(t => t.Date)
                .Select(t => (IFindTransactionChargesPayments)new FindTransactionChargesPayments
                {
                    BusinessEventId = t.RecordId,
                    Src = typeof(ISaleEvent).IsAssignableFrom(typeof(TEvent)) || typeof(ISaleOrder).IsAssignableFrom(typeof(TEvent)) ? "SJ" : "PJ",
                    IdNumber = t.Number,
                    Date = t.Date,
                    Memo = (t as OrderItem)?.Memo ?? (t as IBusinessEventBase)?.Memo,
                    Charge = t.Amount,
                    Payment = t.Amount - t.BalanceDue
                })
                .ToList();
        }

        /// <summary>A sale or purchase as it stands owing; an order, owing nothing on the file, by its number, amount and deposits.</summary>
        private static IAgedTransactionItem Owing(object record)
        {
            var sale = record as Sale;
            var purchase = record as Purchase;
            // A record that already is an aged item passes through unchanged; a Sale or a Purchase
            // is copied field by field into an OrderItem, with a missing card becoming 0.
            return record as IAgedTransactionItem ?? (sale != null
                ? new OrderItem { RecordId = sale.Id, CardId = sale.CardId ?? 0, Number = sale.InvoiceNumber, Date = sale.DateOccurred, DueDate = sale.DueDate, Amount = sale.TotalAmount, BalanceDue = sale.BalanceDue, Memo = sale.Memo }
                : new OrderItem { RecordId = purchase.Id, CardId = purchase.CardId ?? 0, Number = purchase.PurchaseNumber, Date = purchase.DateOccurred, DueDate = purchase.DueDate, Amount = purchase.TotalAmount, BalanceDue = purchase.BalanceDue, Memo = purchase.Memo });
        }

        /// <summary>
        /// The aged-item shape that Owing builds for sales and purchases; it also carries the memo
        /// that ChargesPayments reads.
        /// </summary>
        private class OrderItem : IAgedTransactionItem
        {
            public int RecordId { get; set; }
            public int CardId { get; set; }
            public string Number { get; set; }
            public DateTime Date { get; set; }
            public DateTime DueDate { get; set; }
            public decimal Amount { get; set; }
            public decimal BalanceDue { get; set; }
            public string Memo { get; set; }
        }

        /// <summary>The lines every stored business event posts.</summary>
        internal List<JournalTransaction> PostedLines()
        {
            var lines = new List<JournalTransaction>();
            foreach (var serviceType in EventServiceTypes.Value)
            {
                var entity = EventInterface(serviceType);
                // The scan only keeps types with a constructor that takes the database, so this
                // constructor call matches.
                var service = Activator.CreateInstance(serviceType, _database);
                // GetAllItems and PreviewEvent are called through the generic interfaces closed
                // over the event type that EventInterface found.
                var events = (IEnumerable)typeof(IBusinessObjectService<>).MakeGenericType(entity).GetMethod("GetAllItems").Invoke(service, null);
                var preview = typeof(IEventService<>).MakeGenericType(entity).GetMethod("PreviewEvent");
                foreach (IBusinessEventBase businessEvent in events)
                {
                    // The event's own lines are consumed as they are matched, so two previewed
                    // lines on one account pick two different source lines.
                    var sources = SourceLines(businessEvent);
                    foreach (IJournalTransaction line in (IEnumerable)preview.Invoke(service, new object[] { businessEvent }))
                    {
                        // The event's own line that posts to the account (each posts once, in turn) gives the job and item it carries.
                        var source = sources.FirstOrDefault(l => Value<int?>(l, "AccountId") == line.AccountId);
                        // When no source line matches, source is null; removing null does nothing
                        // and Value then returns default.
                        sources.Remove(source);
                        lines.Add(new JournalTransaction
                        {
                            BusinessEventId = businessEvent.Id,
                            EventRecordType = businessEvent.GetType().Name,
                            BusinessEventUid = Value<Guid?>(businessEvent, "UID") ?? Guid.Empty,
                            SourceJournal = JournalOf(businessEvent),
                            BusinessEventType = EventTypeOf(businessEvent),
                            Src = SrcOf(businessEvent),
                            IdNumber = businessEvent.EventId,
                            Date = line.Date,
                            AccountId = line.AccountId,
                            // A pay keeps its card as EmployeeId.
                            CardId = Value<int?>(businessEvent, "CardId") ?? Value<int?>(businessEvent, "EmployeeId"),
                            JobId = Value<int?>(businessEvent, "JobId") ?? Value<int?>(source, "JobId"),
                            ItemId = Value<int?>(businessEvent, "ItemId") ?? Value<int?>(source, "ItemId"),
                            CategoryId = Value<int?>(businessEvent, "CategoryId"),
                            PayrollCategoryId = Value<int?>(businessEvent, "PayrollCategoryId") ?? Value<int?>(line, "PayrollCategoryId"),
                            Memo = line.Memo,
                            Payee = Value<string>(businessEvent, "Payee"),
                            Debit = line.Debit,
                            Credit = line.Credit,
                            IsVoid = Value<bool?>(businessEvent, "IsVoid") ?? false,
                            IsPeriod13 = Value<bool?>(businessEvent, "IsPeriod13") ?? false,
                            IsReconciled = Value<bool?>(businessEvent, "IsReconciled") ?? false,
                            IsBankFeedMatch = Value<bool?>(businessEvent, "IsBankFeedMatch") ?? false
                        });
                    }
                }
            }
            return lines;
        }

        private static Type EventInterface(Type serviceType)
        {
            // Picks the first IEventService type argument that is a business event; null keeps the
            // type out of the scan.
            return serviceType.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEventService<>))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault(t => typeof(IBusinessEventBase).IsAssignableFrom(t));
        }

        /// <summary>The event's own lines that post an amount.</summary>
        private static List<object> SourceLines(object businessEvent)
        {
            // Events without Lines give an empty list. Zero-amount lines are dropped, but a line
            // with no decimal Amount property is kept, since null is not 0.
            return (Value<IEnumerable>(businessEvent, "Lines") ?? new object[0]).Cast<object>().Where(l => Value<decimal?>(l, "Amount") != 0).ToList();
        }

        /// <summary>A property of the event's own record (or line), when its kind has one of that name and type.</summary>
        private static T Value<T>(object record, string name)
        {
            // Only public instance properties are found; a null record, a missing property or a
            // value of another type gives default(T). A boxed int is read as int? here.
            var value = record?.GetType().GetProperty(name)?.GetValue(record);
            return value is T ? (T)value : default(T);
        }

        private static SourceJournalType JournalOf(IBusinessEventBase businessEvent)
        {
            // Checks run in order and the first interface that matches wins; an event of none of
            // these kinds is Undefined.
            if (businessEvent is IGeneralAccountingEvent) return SourceJournalType.GeneralJournal;
            if (businessEvent is ICashPaymentEvent) return SourceJournalType.Spend;
            if (businessEvent is ICashReceiptEvent) return SourceJournalType.Receipt;
            if (businessEvent is IReceivePaymentEvent) return SourceJournalType.CustomerReceipt;
            if (businessEvent is IPayBillEvent) return SourceJournalType.SupplierPayment;
            return SourceJournalType.Undefined;
        }

        private static VALNEVIK.Huxley.API.Enums.BusinessEventOfType EventTypeOf(IBusinessEventBase businessEvent)
        {
            if (businessEvent is IGeneralAccountingEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.GeneralJournal;
            if (businessEvent is ICashPaymentEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.SpendMoney;
            if (businessEvent is ICashReceiptEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.MoneyReceived;
            if (businessEvent is IReceivePaymentEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.ReceivePayment;
            if (businessEvent is IPayBillEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.PayBills;
            if (businessEvent is ITransferMoneyEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.AccountTransfer;
            if (businessEvent is API.Entities.PayrollAU.IPaySuperannuationEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.PaySuperannuation;
            if (businessEvent is API.Entities.PayrollAU.IEmployeePaymentEvent) return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.PayEmployees;
            return VALNEVIK.Huxley.API.Enums.BusinessEventOfType.None;
        }

        private static string SrcOf(IBusinessEventBase businessEvent)
        {
            // Sales are SJ and purchases PJ, money paid out is CD, money received is CR, and
            // everything else is GJ, with the first match in this order winning.
            if (businessEvent is ISaleEvent) return "SJ";
            if (businessEvent is IPurchaseEvent) return "PJ";
            if (businessEvent is ICashPaymentEvent || businessEvent is IPayBillEvent || businessEvent is API.Entities.Events.IPayRefundEvent || businessEvent is API.Entities.PayrollAU.IEmployeePaymentEvent
                || businessEvent is API.Entities.PayrollAU.IPaySuperannuationEvent || businessEvent is API.Entities.PayrollAU.IPayLiabilityEvent) return "CD";
            if (businessEvent is ICashReceiptEvent || businessEvent is IReceivePaymentEvent || businessEvent is IReceiveRefundEvent || businessEvent is ITransferMoneyEvent) return "CR";
            return "GJ";
        }

        private static bool Contains(string text, string part)
        {
            // A null text never matches, and case is ignored.
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool InPeriod13Option(JournalTransaction line, Period13Options option, DateTime startOfYear)
        {
            // Current-year and historical options keep every ordinary line and add only the
            // year-end adjustments dated on or after, or before, the year's start; any other
            // option keeps every line.
            switch (option)
            {
                case Period13Options.NoPeriod13:
                    return !line.IsPeriod13;
                case Period13Options.OnlyPeriod13:
                    return line.IsPeriod13;
                case Period13Options.IncludeCurrentYear:
                    return !line.IsPeriod13 || line.Date >= startOfYear;
                case Period13Options.IncludeHistoricalYear:
                    return !line.IsPeriod13 || line.Date < startOfYear;
                default:
                    return true;
            }
        }
    }
}
