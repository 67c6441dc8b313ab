/*
 * A record's id, its reportable transaction type, and whether it counts for taxable payments
 * reporting.
 */
namespace VALNEVIK.Huxley.API.Compliance
{
    public class ReportablePaymentDTO : IReportablePaymentDTO
    {
        public int Id { get; set; }
        public bool TaxablePaymentsReporting { get; set; }
        public ReportableTransactionType TransactionType { get; set; }
    }
}
