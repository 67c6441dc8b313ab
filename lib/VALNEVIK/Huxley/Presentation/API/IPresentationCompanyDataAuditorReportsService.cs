/*
 * Declares yes-or-no audit checks over the company file. Each returns only whether its exceptions
 * exist, so a caller that needs the offending records must fetch them by another call. The checks
 * take one of two date shapes: a single as-of date for balance-style reconciliations and
 * future-dated transactions, or a fromDate and toDate pair for checks over transactions.
 */
using System;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The company data auditor's checks: each answers whether the company file has exceptions of its kind.</summary>
    public interface IPresentationCompanyDataAuditorReportsService : IServiceBase
    {
        bool ReceivablesReconciliationExceptionsExist(DateTime asOfDate);
        bool PayablesReconciliationExceptionsExist(DateTime asOfDate);
        bool InventoryValueReconciliationExceptionsExist(DateTime asOfDate);
        bool FutureDatedTransactionsExist(DateTime asOfDate);
        /// <summary>
        /// From here the checks take a period, except the payroll liability reconciliation, which
        /// takes a single as-of date.
        /// </summary>
        bool PrepaidTransactionsExist(DateTime fromDate, DateTime toDate);
        bool DepositTransactionsExist(DateTime fromDate, DateTime toDate);
        bool JobExceptionsCashExist(DateTime fromDate, DateTime toDate);
        bool JobExceptionsInvoiceExist(DateTime fromDate, DateTime toDate);
        bool AuditTrailChangesExist(DateTime fromDate, DateTime toDate);
        bool PayrollLiabilityReconciliationExceptionsExist(DateTime asOfDate);
        bool TaxAmountVarianceSalesExist(DateTime fromDate, DateTime toDate);
        bool TaxAmountVariancePurchasesExist(DateTime fromDate, DateTime toDate);
        bool TaxCodeExceptionsInvoiceExist(DateTime fromDate, DateTime toDate);
        bool TaxCodeExceptionsCashExist(DateTime fromDate, DateTime toDate);
        bool TaxCodeReconciliationExceptionsExist(DateTime fromDate, DateTime toDate);
    }
}
