/*
 * Answers read-only queries over the company file: registers, reconciliation and deposit lists,
 * reimbursable costs, open sales and purchases, recurring schedules and transaction searches. One
 * database is shared by this service and by the find-transaction and schedule services its
 * constructor builds, so all reads see the same data. Deposit, electronic payment and
 * reconciliation lists are passed straight to line helpers, and transaction searches hand a line
 * filter to the find service. Event lookups go through FindEvent, which searches every stored
 * event type. The event summary then classifies the event by the interfaces its runtime type
 * carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Read-only rows and checks over the business events (journals, sales, purchases) kept in the company file.</summary>
    public class PresentationService : IPresentationService
    {
        private readonly CompanyFileDatabase _database;
        /// <summary>
        /// Transaction searches by account, category, item, job, payroll category, bill or invoice
        /// run through this service.
        /// </summary>
        private readonly PresentationFindTransactionService _find;
        /// <summary>
        /// Every recurring transaction list and the due reminders come from this schedule service.
        /// </summary>
        private readonly ScheduleService _schedules;

        public PresentationService(CompanyFileDatabase database)
        {
            _database = database;
            _find = new PresentationFindTransactionService(database);
            _schedules = new ScheduleService(database);
        }

        public IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay)
        {
            // An empty method list is passed, which is the same thing the single-method overload
            // sends for a null or empty method.
            return BankDepositLines.Undeposited(_database, endOfDay, new string[0]);
        }

        /// <summary>Of one payment method; none (empty) lists them all.</summary>
        public IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay, string paymentMethod)
        {
            return BankDepositLines.Undeposited(_database, endOfDay, string.IsNullOrEmpty(paymentMethod) ? new string[0] : new[] { paymentMethod });
        }

        public IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay, string[] paymentMethods)
        {
            // The array goes through unchanged, including when it is null or empty.
            return BankDepositLines.Undeposited(_database, endOfDay, paymentMethods);
        }

        public IEnumerable<IPrepareElectronicPaymentSummary> GetPrepareElectronicPaymentSummary(ElectronicPaymentTypes electronicPaymentType)
        {
            return ElectronicPaymentLines.Uncleared(_database, electronicPaymentType);
        }

        public IEnumerable<IPrepareElectronicPaymentSummary> GetPrepareElectronicPaymentSummary(int cashPaymentEventId)
        {
            return ElectronicPaymentLines.ClearedBy(_database, cashPaymentEventId);
        }

        public IEnumerable<IReconcileTransactionJournalLineSummary> GetUnreconciledJournalTransactions(VALNEVIK.Huxley.API.PresentationEntities.IReconcileAccountsFilter filter)
        {
            // Only the filter's account and statement date are passed on.
            return BankLines.Unreconciled(_database, filter.AccountId, filter.StatementDate);
        }

        /// <summary>
        /// The account's journal lines between the dates, oldest first, each with the account's
        /// balance after it (worked back from the balance now, past the lines dated later).
        /// </summary>
        public IEnumerable<IBankRegisterSummary> GetBankRegisterSummary(int accountId, DateTime fromDate, DateTime toDate)
        {
            // An unknown account gives an empty register rather than an error.
            var account = _database.Table<Account>().FirstOrDefault(a => a.Id == accountId);
            if (account == null)
            {
                return new List<IBankRegisterSummary>();
            }
            // For debit-type accounts a debit raises the balance, and for the others a credit
            // does. Each line's effect is therefore sign times (debit minus credit).
            var sign = JournalRules.IsDebitAccount(account.AccountType) ? 1 : -1;
            // Voided lines are dropped before any balance work, so they neither move the balance
            // nor get a row.
            var lines = BankLines.Of(_database, accountId).Select(p => p.Key).Where(j => !j.IsVoid).ToList();
            // Taking away the lines dated after the to date turns the current balance into the
            // balance at the end of the range. For example, a debit account at 1,000 with a later
            // 200 deposit starts at 800.
            var balance = account.CurrentBalance - lines.Where(j => j.Date > toDate).Sum(j => sign * (j.Debit - j.Credit));
            var cards = _database.Table<Card>().ToDictionary(c => c.Id);
            var rows = new List<IBankRegisterSummary>();
            // Walking the range backwards lets each row take the running balance and then undo its
            // own effect. Inserting at the front puts the rows back in the lines' order. From 800,
            // a 50 withdrawal shows 800 and leaves 850; an earlier 100 deposit then shows 850 and
            // leaves 750.
            foreach (var line in lines.Where(j => j.Date >= fromDate && j.Date <= toDate).Reverse())
            {
                Card card;
                // An individual's name shows as Name2, a space, then Name. A company shows its
                // company name, or Name when that is null. A line without a known card shows its
                // payee.
                rows.Insert(0, new BankRegisterSummary
                {
                    Uid = line.BusinessEventUid, BusinessEventId = line.BusinessEventId, SourceJournal = line.SourceJournal, Date = line.Date, IdNumber = line.IdNumber,
                    CardName = line.CardId.HasValue && cards.TryGetValue(line.CardId.Value, out card) ? (card.IsIndividual ? card.Name2 + " " + card.Name : card.CompanyName ?? card.Name) : line.Payee,
                    Memo = line.Memo, Deposit = line.Debit, Withdrawal = line.Credit, Balance = balance, IsReconciled = line.IsReconciled
                });
                balance -= sign * (line.Debit - line.Credit);
            }
            return rows;
        }

        public IEnumerable<ICardJob> GetCardJobs(int cardId)
        {
            // Returns only the customer's detail jobs, with header jobs left out, sorted by
            // identifier and each passed through _database.Copy.
            return _database.Table<Job>().Where(j => j.CustomerCardId == cardId && !j.IsHeader).OrderBy(j => j.Identifier).Select(j => (ICardJob)_database.Copy(j)).ToList();
        }

        private IBusinessEventBase FindEvent(int businessEventId)
        {
            // Searches every stored record that is a business event, whatever its table, and gives
            // null when no id matches.
            return _database.FindAll<IBusinessEventBase>().FirstOrDefault(e => e.Id == businessEventId);
        }

        /// <summary>The event's domain type is the entity interface its record was stored as.</summary>
        public IEnumerable<ICustomerReimburseSummary> GetCustomerReimburseSummary(int cardId, bool isReimbursed)
        {
            // Header jobs count here too, so a line booked to any of the customer's jobs
            // qualifies.
            var jobs = _database.Table<Job>().Where(j => j.CustomerCardId == cardId).Select(j => j.Id).ToList();
            // Only CashPaymentLine lines are taken, but the index is counted before that filter,
            // so LineId is the line's position among all the payment's lines. Their cost removes
            // the tax that CashEventRules.Tax works out for the line. For bill lines, an item line
            // carries its item and quantity and no account, while other lines carry the account. A
            // tax-inclusive bill line of 110 with tax 10 costs 100.
            var spent = _database.Table<CashPayment>().SelectMany(p => p.Lines.Select((l, i) => new { Line = l as CashPaymentLine, i }).Where(x => x.Line != null).Select(x => new { x.Line.JobId, x.Line.IsReimbursed, Date = p.DateOccurred, Row = new CustomerReimburseSummary
                {
                    DomainType = typeof(ICashPaymentEvent), EventId = p.Id, LineId = x.i, Description = x.Line.Memo ?? p.Memo, ReimburseAccountId = x.Line.AccountId,
                    Cost = x.Line.Amount - CashEventRules.Tax(_database, x.Line.TaxCodeId, x.Line.Amount, p.IsTaxInclusive)
                } }))
                .Concat(_database.Table<PurchaseEvent>().SelectMany(b => b.Lines.Select((l, i) => new { l.JobId, l.IsReimbursed, Date = b.DateOccurred, Row = new CustomerReimburseSummary
                {
                    DomainType = typeof(IPurchaseEvent), EventId = b.Id, LineId = i, Description = l.Description ?? b.Memo, ItemId = l.ItemId, UnitCount = l.ItemId.HasValue ? l.Quantity : (decimal?)null,
                    ReimburseItemId = l.ItemId, ReimburseAccountId = l.ItemId.HasValue ? null : l.AccountId, Cost = b.IsTaxInclusive ? l.Amount - l.TaxAmount : l.Amount
                } })));
            // Only lines with one of this customer's jobs and the requested reimbursed flag stay.
            // They are sorted by date, and the stable sort keeps cash payment lines ahead of bill
            // lines on the same day. The job id is set on each row last.
            return spent.Where(s => s.JobId.HasValue && jobs.Contains(s.JobId.Value) && s.IsReimbursed == isReimbursed)
                .OrderBy(s => s.Date)
                .Select(s => { s.Row.JobId = s.JobId.Value; return (ICustomerReimburseSummary)s.Row; })
                .ToList();
        }

        public IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(int businessEventId)
        {
            // An unknown id gives a null summary.
            var businessEvent = FindEvent(businessEventId);
            if (businessEvent == null)
            {
                return null;
            }
            // Every business event interface the record's runtime type carries, other than the
            // base itself, is a candidate for its kind.
            var kinds = businessEvent.GetType().GetInterfaces().Where(i => i != typeof(IBusinessEventBase) && typeof(IBusinessEventBase).IsAssignableFrom(i)).ToList();
            return new BaseBusinessEventSummary
            {
                Id = businessEvent.Id,
                // Its own kind (an order's ISaleOrder), not one its kind derives from (ISaleBase).
                BusinessDomainType = kinds.First(i => !kinds.Any(k => k != i && i.IsAssignableFrom(k))),
                // An order or a quote, which keeps no screen of its own, was made on the sale or purchase screen.
                CreatedByScreen = businessEvent is ISaleOrder || businessEvent is ISaleQuote ? (int)WindowID.EnterSales : businessEvent is IPurchaseOrder || businessEvent is IPurchaseQuote ? (int)WindowID.EnterPurchases : (int?)null,
                // A receipt taking money in from undeposited funds is a bank deposit.
                PrimaryLineType = businessEvent is IAgedTransactionItem item ? (IsCustomer(item.CardId) ? PrimaryBusinessEventLineTypes.SaleInvoice : PrimaryBusinessEventLineTypes.PurchaseBill)
                    : (businessEvent as ICashReceiptEvent)?.Lines.Any(l => l is API.Entities.Lines.ICashReceiptEventBankDepositLine) == true ? PrimaryBusinessEventLineTypes.BankDeposit : PrimaryBusinessEventLineTypes.None,
                // A receipt of items opens on its purchase order, whose id src reads first from OtherInfo.
                OtherInfo = businessEvent is IReceiveItemEvent receipt ? new object[] { receipt.PurchaseOrderId } : null
            };
        }

        /// <summary>True unless the event is a stored bank deposit.</summary>
        public bool BankDepositOriginalEventIsNull(int businessEventId)
        {
            // An id with no event also gives true, because the missing summary yields a null line
            // type.
            return GetBaseBusinessEventSummaryById(businessEventId)?.PrimaryLineType != PrimaryBusinessEventLineTypes.BankDeposit;
        }

        /// <summary>Whether the event posted journal lines dated in the range (to the account, when given) in one of the journals (any, when none given).</summary>
        public bool BusinessEventJournalExist(int businessEventId, DateTime dateFrom, DateTime dateTo, int? accountId, SourceJournalType[] sourceJournals)
        {
            // Only general accounting events can match, so any other event, or none, gives false.
            var journal = FindEvent(businessEventId) as IGeneralAccountingEvent;
            // The journal list passes when it is null, empty or includes the general journal. The
            // range is tested on the event's date, with both ends inclusive. At least one line
            // must exist, on the given account when one is given.
            return journal != null
                && (sourceJournals == null || sourceJournals.Length == 0 || sourceJournals.Contains(SourceJournalType.GeneralJournal))
                && journal.DateOccurred >= dateFrom && journal.DateOccurred <= dateTo
                && journal.Lines.Any(l => accountId == null || l.AccountId == accountId);
        }

        public bool JournalTransactionHasReconciledLineItemByBusinessEventId(int businessEventId)
        {
            // Only lines of type GeneralJournalLine are checked, and a missing or non-journal
            // event gives false.
            return (FindEvent(businessEventId) as IGeneralAccountingEvent)?.Lines.OfType<GeneralJournalLine>().Any(l => l.IsReconciled) == true;
        }

        /// <summary>Approved when a bank feed transaction has been allocated to the event.</summary>
        public BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(int businessEventId)
        {
            // Any bank feed transaction allocated to the event counts, and no other status is ever
            // returned.
            return _database.Table<BankFeedTransaction>().Any(t => t.BusinessEventId == businessEventId) ? BusinessEventApprovedReconciledStatus.ApprovedMatch : BusinessEventApprovedReconciledStatus.None;
        }

        public IEnumerable<ICustomFormSummary> GetCustomFormSummary()
        {
            // Forms are sorted by name, and each is passed through _database.Copy.
            return _database.Table<CustomForm>().OrderBy(f => f.Name).Select(_database.Copy).ToList();
        }

        public IEnumerable<IReportBatchSummary> GetReportBatchSummaryList()
        {
            // Batches come in the table's order, unsorted.
            return _database.Table<ReportBatch>().Select(_database.Copy).ToList();
        }

        public IEnumerable<IOpenEventSummary> GetOpenSaleEvents()
        {
            return OpenEvents(true);
        }

        public IEnumerable<IOpenEventSummary> GetOpenPurchaseEvents()
        {
            return OpenEvents(false);
        }

        /// <summary>The recurring transactions that remind rather than record, whose reminder has come; they are the company's, not a user's.</summary>
        public IEnumerable<IScheduleList> GetDueReminders(DateTime today, int userId) => _schedules.GetDueReminders(today);

        public IEnumerable<IScheduleList> GetRecurringCashPayments() => _schedules.GetScheduleList(TemplateType.SpendMoneyAccountTransaction);

        public IEnumerable<IScheduleList> GetRecurringCashReceipts() => _schedules.GetScheduleList(TemplateType.ReceiveMoneyAccountTransaction);

        public IEnumerable<IScheduleList> GetRecurringGeneralAccounting() => _schedules.GetScheduleList(TemplateType.JournalTransactionTransaction);

        /// <summary>
        /// Purchases and sales each cover three template types: bills or invoices, orders and
        /// quotes.
        /// </summary>
        public IEnumerable<IScheduleList> GetRecurringPurchases() => _schedules.GetScheduleList(TemplateType.PurchaseBillSubTransaction, TemplateType.PurchaseOrderSubTransaction, TemplateType.PurchaseQuoteSubTransaction);

        public IEnumerable<IScheduleList> GetRecurringSales() => _schedules.GetScheduleList(TemplateType.SaleInvoiceSubTransaction, TemplateType.SaleOrderSubTransaction, TemplateType.SaleQuoteSubTransaction);

        /// <summary>
        /// With no template type given, every recurring transaction is listed.
        /// </summary>
        public IEnumerable<IScheduleList> GetRecurringTransactions() => _schedules.GetScheduleList();

        public IEnumerable<IScheduleList> GetRecurringTransferMoney() => _schedules.GetScheduleList(TemplateType.TransferMoneyTransaction);

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // A null account matches every line, and the remaining criteria go to the find service
            // unchanged.
            return _find.Lines(l => accountId == null || l.AccountId == accountId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCategory(int? categoryId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // The category is compared with ==, so unlike in the account search, a null id is
            // compared like any other value.
            return _find.Lines(l => l.CategoryId == categoryId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByItem(int? itemId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return _find.Lines(l => l.ItemId == itemId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByJob(int? jobId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return _find.Lines(l => l.JobId == jobId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByPayrollCategory(int? payrollCategoryId, int? employeeId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // The payroll category must match, and a null employee id matches any card.
            return _find.Lines(l => l.PayrollCategoryId == payrollCategoryId && (employeeId == null || l.CardId == employeeId), fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // Every bill passes the predicate, so only the date, id and amount ranges narrow the
            // result.
            return _find.ChargesPayments<IPurchaseEvent>(t => true, fromDate, toDate, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillNum(int? billId, int? orderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // A bill id takes precedence; without one the purchase order id is used. No date range
            // applies.
            return billId != null
                ? _find.ChargesPayments<IPurchaseEvent>(t => t.RecordId == billId, null, null, fromId, toId, fromAmount, toAmount)
                : _find.ChargesPayments<IPurchaseOrder>(t => t.RecordId == orderId, null, null, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // Every invoice passes the predicate, so only the date, id and amount ranges narrow
            // the result.
            return _find.ChargesPayments<ISaleEvent>(t => true, fromDate, toDate, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceNum(int? invoiceId, int? saleOrderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            // An invoice id takes precedence over the sale order id, and no date range applies.
            return invoiceId != null
                ? _find.ChargesPayments<ISaleEvent>(t => t.RecordId == invoiceId, null, null, fromId, toId, fromAmount, toAmount)
                : _find.ChargesPayments<ISaleOrder>(t => t.RecordId == saleOrderId, null, null, fromId, toId, fromAmount, toAmount);
        }

        /// <summary>Sales are the open transactions of customers, purchases those of other cards; the whole balance is overdue once the due date has passed.</summary>
        private IEnumerable<IOpenEventSummary> OpenEvents(bool sales)
        {
            // Today is read once, so every row uses the same cut-off.
            var today = DateTime.Today;
            // Any nonzero balance counts, credits included. A card that is not found counts as not
            // a customer, so its transactions fall among purchases. Only a due date before today
            // makes the whole balance overdue; a transaction due today is not yet overdue.
            return _database.FindAll<IAgedTransactionItem>()
                .Where(t => t.BalanceDue != 0 && IsCustomer(t.CardId) == sales)
                .Select(t => new OpenEventSummary { Id = t.RecordId, CardId = t.CardId, DueDate = t.DueDate, BalanceDue = t.BalanceDue, Overdue = t.DueDate.Date < today ? t.BalanceDue : 0 })
                .ToList();
        }

        private bool IsCustomer(int cardId)
        {
            // Gives false when the card does not exist.
            return _database.FindById<Card>(cardId)?.Type == CardType.Customer;
        }
    }
}
