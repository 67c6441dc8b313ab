using System;
using VALNEVIK.Huxley.API.Compliance;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment to a supplier in the year, with whether it is reported as a taxable payment.</summary>
    public interface IReportableTransactionsSummary
    {
        int Id { get; }
        ReportableTransactionType TransactionType { get; }
        bool TaxablePaymentsReporting { get; }
        DateTime Date { get; }
        string EventId { get; }
        string SupplierName { get; }
        decimal Amount { get; }
        string Memo { get; }
    }
}
