namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The things a role can allow its users to do.</summary>
    public enum SystemEntitlementId
    {
        None,
        AccessCustomerCardsEvenIfRestricted,
        AccessEmployeeCardsEvenIfRestricted,
        AccessPersonalCardsEvenIfRestricted,
        AccessSupplierCardsEvenIfRestricted,
        AllCardMaintenance,
        AllCardsAccess,
        AllChangeCardFile,
        COMSTMT,
        CUSTTRAN,
        CanAccessPayroll,
        CanAccessPurchases,
        CanAccessTimeBilling,
        CanRestoreBackupToCloud,
        CanViewAndCreateExpenseClaims,
        CanViewSales,
        CardFileActions,
        CreateInvoice,
        CreateQuote,
        DisbursementsReport,
        ENQBANKTRAN,
        ManageFeedsAndRules,
        ManageTimeBilling,
        OnlineBanking,
        ProApproversApproveExpenseClaims,
        ProApproversApproveTimesheets,
        SUPPTRAN,
        SeeHistoryRecords,
        ShowItemHistoryTab
    }
}
