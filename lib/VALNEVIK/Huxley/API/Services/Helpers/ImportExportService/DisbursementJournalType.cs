namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which payments a cash disbursements journal export takes.</summary>
    public enum DisbursementJournalType
    {
        None,
        CashExpenses,
        SupplierPayments,
        TaxAgencyPayments,
        SupplierAndTaxAgencyPayments,
        SpendMoneyTransactions
    }
}
