namespace VALNEVIK.Huxley.API.Compliance
{
    /// <summary>A payment whose taxable payments reporting flag is to be changed.</summary>
    public interface IReportablePaymentDTO
    {
        int Id { get; }
        bool TaxablePaymentsReporting { get; }
        ReportableTransactionType TransactionType { get; }
    }
}
