/*
 * Plain settable values for a payer's taxable payments report: the financial year, the payer's
 * identity and its contact details.
 */
namespace VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments
{
    public class TaxablePaymentSettings : ITaxablePaymentSettings
    {
        public int FinancialYear { get; set; }
        public string PayerABN { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string ContactPhone { get; set; }
        public string ContactEmail { get; set; }
    }
}
