using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Read-only queries over the stored business events and their posted journal lines.</summary>
    public class PresentationService : IPresentationService
    {
        private readonly CompanyFileDatabase _database;
        private readonly PresentationFindTransactionService _find;
        private readonly ScheduleService _schedules;

        public PresentationService(CompanyFileDatabase database)
        {
            _database = database;
            _find = new PresentationFindTransactionService(database);
            _schedules = new ScheduleService(database);
        }

        /// <summary>The stored event's kind (the entity interface it is) and main line, or null when it is gone.</summary>
        public IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(int businessEventId)
        {
            var businessEvent = _database.FindById<IBusinessEventBase>(businessEventId);
            if (businessEvent == null)
            {
                return null;
            }
            var kinds = businessEvent.GetType().GetInterfaces().Where(i => typeof(IBusinessEventBase).IsAssignableFrom(i) && i != typeof(IBusinessEventBase)).ToList();
            return new BaseBusinessEventSummary
            {
                Id = businessEventId,
                BusinessDomainType = kinds.FirstOrDefault(k => !kinds.Any(o => o != k && k.IsAssignableFrom(o))) ?? typeof(IBusinessEventBase),
                PrimaryLineType = businessEvent is ISaleEvent ? PrimaryBusinessEventLineTypes.SaleInvoice : businessEvent is IPurchaseEvent ? PrimaryBusinessEventLineTypes.PurchaseBill : PrimaryBusinessEventLineTypes.None
            };
        }

        public bool BankDepositOriginalEventIsNull(int businessEventId)
        {
            return _database.FindById<IBusinessEventBase>(businessEventId) == null;
        }

        public bool BusinessEventJournalExist(int businessEventId, DateTime dateFrom, DateTime dateTo, int? accountId, SourceJournalType[] sourceJournals)
        {
            return EventLines(businessEventId).Any(l => l.Date >= dateFrom && l.Date <= dateTo
                                                        && (accountId == null || l.AccountId == accountId)
                                                        && (sourceJournals == null || sourceJournals.Length == 0 || sourceJournals.Contains(l.SourceJournal)));
        }

        public bool JournalTransactionHasReconciledLineItemByBusinessEventId(int businessEventId)
        {
            return EventLines(businessEventId).Any(l => l.IsReconciled);
        }

        public BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(int businessEventId)
        {
            return EventLines(businessEventId).Any(l => l.IsBankFeedMatch) ? BusinessEventApprovedReconciledStatus.ApprovedMatch : BusinessEventApprovedReconciledStatus.None;
        }

        public IEnumerable<IScheduleList> GetRecurringCashPayments() => _schedules.GetScheduleList(TemplateType.SpendMoneyAccountTransaction);

        public IEnumerable<IScheduleList> GetRecurringCashReceipts() => _schedules.GetScheduleList(TemplateType.ReceiveMoneyAccountTransaction);

        public IEnumerable<IScheduleList> GetRecurringGeneralAccounting() => _schedules.GetScheduleList(TemplateType.JournalTransactionTransaction);

        public IEnumerable<IScheduleList> GetRecurringPurchases() => _schedules.GetScheduleList(TemplateType.PurchaseBillSubTransaction, TemplateType.PurchaseOrderSubTransaction, TemplateType.PurchaseQuoteSubTransaction);

        public IEnumerable<IScheduleList> GetRecurringSales() => _schedules.GetScheduleList(TemplateType.SaleInvoiceSubTransaction, TemplateType.SaleOrderSubTransaction, TemplateType.SaleQuoteSubTransaction);

        public IEnumerable<IScheduleList> GetRecurringTransactions() => _schedules.GetScheduleList();

        public IEnumerable<IScheduleList> GetRecurringTransferMoney() => _schedules.GetScheduleList(TemplateType.TransferMoneyTransaction);

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return _find.Lines(l => accountId == null || l.AccountId == accountId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCategory(int? categoryId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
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
            return _find.Lines(l => l.PayrollCategoryId == payrollCategoryId && (employeeId == null || l.CardId == employeeId), fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return _find.ChargesPayments<IPurchaseEvent>(t => true, fromDate, toDate, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByBillNum(int? billId, int? orderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return billId != null
                ? _find.ChargesPayments<IPurchaseEvent>(t => t.RecordId == billId, null, null, fromId, toId, fromAmount, toAmount)
                : _find.ChargesPayments<IPurchaseOrder>(t => t.RecordId == orderId, null, null, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceDate(DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return _find.ChargesPayments<ISaleEvent>(t => true, fromDate, toDate, fromId, toId, fromAmount, toAmount);
        }

        public IEnumerable<IFindTransactionChargesPayments> FindTransactionsByInvoiceNum(int? invoiceId, int? saleOrderId, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return invoiceId != null
                ? _find.ChargesPayments<ISaleEvent>(t => t.RecordId == invoiceId, null, null, fromId, toId, fromAmount, toAmount)
                : _find.ChargesPayments<ISaleOrder>(t => t.RecordId == saleOrderId, null, null, fromId, toId, fromAmount, toAmount);
        }

        private IEnumerable<JournalTransaction> EventLines(int businessEventId)
        {
            return _find.PostedLines().Where(l => l.BusinessEventId == businessEventId);
        }
    }
}
