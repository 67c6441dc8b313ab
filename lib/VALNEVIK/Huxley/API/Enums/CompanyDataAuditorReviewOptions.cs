/*
 * Each review is numbered from zero in declared order, so ARReconciliation is the default and
 * adding a member anywhere but the end shifts every stored value after it.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The checks the company data auditor runs over the company file.</summary>
    public enum CompanyDataAuditorReviewOptions
    {
        ARReconciliation,
        APReconciliation,
        InventoryReconciliation,
        FutureDatedTransactions,
        PrepaidTransactions,
        DepositTransactions,
        JobExceptionsCash,
        JobExceptionsInvoice,
        AuditTrailChanges,
        PayrollLiabilitiesReconciliation,
        TaxAmountVarianceSales,
        TaxAmountVariancePurchases,
        TaxCodeExceptions,
        TaxReconciliationExceptions,
        POSOutlet,
    }
}
