/*
 * Covers single business event lookups and status checks, recurring schedule lists,
 * find-transactions searches, open sale and purchase events, bank register rows, bank deposit and
 * electronic payment preparation, and unreconciled journal lines. List calls return IEnumerable
 * rows of the presentation entity types. Checks on one business event return a bool or a status
 * enum, keyed by businessEventId.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Read-only queries over the company file for lists and lookups on screens.</summary>
    public interface IPresentationService : IServiceBase
    {
        IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(int businessEventId);
        /// <summary>The spend money and bill lines spent on the customer's jobs, reimbursed or still to be.</summary>
        IEnumerable<ICustomerReimburseSummary> GetCustomerReimburseSummary(int cardId, bool isReimbursed);
        /// <summary>
        /// The next four calls key on a business event's integer ID; BusinessEventJournalExist also
        /// takes a date range, an optional account and an array of source journals.
        /// </summary>
        bool BankDepositOriginalEventIsNull(int businessEventId);
        bool BusinessEventJournalExist(int businessEventId, DateTime dateFrom, DateTime dateTo, int? accountId, SourceJournalType[] sourceJournals);
        bool JournalTransactionHasReconciledLineItemByBusinessEventId(int businessEventId);
        BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(int businessEventId);
        /// <summary>
        /// The caller passes both the date and the user, so the reminders returned depend on those
        /// two arguments.
        /// </summary>
        IEnumerable<IScheduleList> GetDueReminders(DateTime today, int userId);
        /// <summary>
        /// One list per transaction kind follows, all as IScheduleList rows;
        /// GetRecurringTransactions names no kind.
        /// </summary>
        IEnumerable<IScheduleList> GetRecurringCashPayments();
        IEnumerable<IScheduleList> GetRecurringCashReceipts();
        IEnumerable<IScheduleList> GetRecurringGeneralAccounting();
        IEnumerable<IScheduleList> GetRecurringPurchases();
        IEnumerable<IScheduleList> GetRecurringSales();
        IEnumerable<IScheduleList> GetRecurringTransactions();
        IEnumerable<IScheduleList> GetRecurringTransferMoney();
        /// <summary>
        /// These five searches by ledger record share the date, journal, ID, amount and memo
        /// filters; only the payroll category search adds employeeId.
        /// </summary>
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCategory(int? categoryId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByItem(int? itemId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByJob(int? jobId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByPayrollCategory(int? payrollCategoryId, int? employeeId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        /// <summary>
        /// Bill and invoice searches return charges and payments rows. The by-date forms take a
        /// date range, while the by-number forms take a document ID and an order ID and no dates.
        /// </summary>
        IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillNum(int? billId, int? orderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceNum(int? invoiceId, int? saleOrderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IOpenEventSummary> GetOpenSaleEvents();
        /// <summary>
        /// Unlike the searches, this takes a required account ID and non-nullable dates.
        /// </summary>
        IEnumerable<IBankRegisterSummary> GetBankRegisterSummary(int accountId, DateTime fromDate, DateTime toDate);
        IEnumerable<ICustomFormSummary> GetCustomFormSummary();
        IEnumerable<IReportBatchSummary> GetReportBatchSummaryList();
        IEnumerable<IOpenEventSummary> GetOpenPurchaseEvents();
        /// <summary>The detail jobs kept for the customer card.</summary>
        IEnumerable<ICardJob> GetCardJobs(int cardId);
        /// <summary>
        /// The three overloads differ only in payment methods: none, one, or an array. A literal
        /// null second argument matches both the string and string[] overloads and does not
        /// compile, so cast it to pick one.
        /// </summary>
        IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay);
        IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay, string paymentMethod);
        IEnumerable<IPrepareBankDepositSummary> GetPrepareBankDepositSummary(DateTime endOfDay, string[] paymentMethods);
        /// <summary>The payments of the kind (every kind for None) still waiting in the electronic clearing account.</summary>
        IEnumerable<IPrepareElectronicPaymentSummary> GetPrepareElectronicPaymentSummary(ElectronicPaymentTypes electronicPaymentType);
        /// <summary>The payments the stored electronic payment clears.</summary>
        IEnumerable<IPrepareElectronicPaymentSummary> GetPrepareElectronicPaymentSummary(int cashPaymentEventId);
        /// <summary>
        /// The filter type comes from VALNEVIK.Huxley.API.PresentationEntities, not this file's
        /// entity namespace; each returned line's Cleared flag is settable.
        /// </summary>
        IEnumerable<IReconcileTransactionJournalLineSummary> GetUnreconciledJournalTransactions(VALNEVIK.Huxley.API.PresentationEntities.IReconcileAccountsFilter filter);
    }
}
