/*
 * A flat row for one reportable transaction: its type, date, event id, supplier, amount and memo,
 * plus whether it falls under taxable payments reporting. It holds values only.
 */
using System;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ReportableTransactionsSummary : IReportableTransactionsSummary
    {
        public int Id { get; set; }
        public ReportableTransactionType TransactionType { get; set; }
        public bool TaxablePaymentsReporting { get; set; }
        public DateTime Date { get; set; }
        public string EventId { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public string Memo { get; set; }
    }
}
