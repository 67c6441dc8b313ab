namespace VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments
{
    /// <summary>The payer's details and the financial year (ending 30 June) of a taxable payments annual report.</summary>
    public interface ITaxablePaymentSettings
    {
        int FinancialYear { get; set; }
        string PayerABN { get; set; }
        string PayerName { get; set; }
        string PayerAddress { get; set; }
        string ContactPhone { get; set; }
        string ContactEmail { get; set; }
    }
}
