/*
 * Report kinds numbered from zero in declared order, with None as the default so an unset field
 * names no report.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The reports the report framework runs.</summary>
    public enum ReportTypes
    {
        None,
        InventoryDetail,
        AccountReconciliationRequest,
        AnalyseSalesDesignCard,
        AnalysePurchasesDesignCard,
        AnalyseEmployeeDesignCard,
        PayrollPreviousPayRun,
        UnprocessedTimesheetEntries,
        PayrollRunVerification,
        PayrunActivityReport,
        BalanceSheet,
        ProfitAndLoss,
        TrialBalance,
        CustomerJobSlipDetail,
        /// <summary>
        /// These grouped auditor reports follow the order of the reviews in
        /// CompanyDataAuditorReviewOptions, but their values differ and there are fourteen of them
        /// against fifteen reviews, so casting one enum to the other does not match them up;
        /// CDA_Receivables_Reconciliation_Variance_Grouped is 14 while ARReconciliation is 0.
        /// </summary>
        CDA_Receivables_Reconciliation_Variance_Grouped,
        CDA_Payables_Reconciliation_Variance_Grouped,
        CDA_Inventory_Reconciliation_Variance_Grouped,
        CDA_FutureDated,
        CDA_Prepaid_Exceptions_Grouped,
        CDA_Deposit_Reconciliation_Variance_Grouped,
        CDA_Job_Number_Exceptions_Cash_Transaction_Grouped,
        CDA_Job_Number_Exceptions_Grouped,
        AuditTrailChangedCDAGrouped,
        CDA_Payroll_Liabilities_Reconciliation_Variance_Grouped,
        CDA_Tax_Amount_Variance_Exceptions_Grouped,
        CDAParityReportGrouped,
        CDATaxReconcileGrouped,
        CDA_POS_Outlet
    }
}
