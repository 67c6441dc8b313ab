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
        CustomerJobSlipDetail
    }
}
