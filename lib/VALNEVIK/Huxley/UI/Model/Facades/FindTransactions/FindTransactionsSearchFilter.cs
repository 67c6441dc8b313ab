/*
 * Carries one find-transactions search as plain settable values. It has separate keys for account,
 * card, job, item, payroll and sale or purchase documents, plus date, id, amount and memo ranges.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    /// <summary>What a find-transactions search looks for; empty values don't narrow it.</summary>
    public class FindTransactionsSearchFilter
    {
        public int? AccountID { get; set; }
        public int? CardID { get; set; }
        public int? CategoryID { get; set; }
        public int? JobID { get; set; }
        public int? ItemID { get; set; }
        public int? PayrollCategoryID { get; set; }
        public int? EmployeeID { get; set; }
        public int? InvoiceID { get; set; }
        public int? SaleOrderID { get; set; }
        public int? BillID { get; set; }
        public int? PurchaseOrderID { get; set; }
        public BillSearchTypes BillSearchType { get; set; }
        public InvoiceSearchTypes InvoiceSearchType { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        /// <summary>
        /// Computed on each read from ToDate through GetEndOfDay, so it follows later changes; null
        /// when ToDate is null.
        /// </summary>
        public DateTime? ToDateEndOfDay => ToDate?.GetEndOfDay();
        public SourceJournalType? SearchJournalType { get; set; }
        public string FromID { get; set; }
        public string ToID { get; set; }
        public decimal? FromAmount { get; set; }
        public decimal? ToAmount { get; set; }
        public string MemoPayee { get; set; }
        public FindTransactionYearEndType TransactionYearEndType { get; set; }
    }
}
