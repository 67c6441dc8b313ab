/*
 * Members number from zero in declared order, so None is the default and every stored entitlement
 * depends on that order; inserting a member shifts the values after it. Descriptive names and
 * short upper-case codes such as COMSTMT sit side by side and are kept as written.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The things a role can allow its users to do.</summary>
    public enum SystemEntitlementId
    {
        None,
        SeeHistoryRecords,
        AccessCustomerCardsEvenIfRestricted,
        AccessEmployeeCardsEvenIfRestricted,
        AccessPersonalCardsEvenIfRestricted,
        AccessSupplierCardsEvenIfRestricted,
        AllCardMaintenance,
        AllCardsAccess,
        AllChangeCardFile,
        CardFileActions,
        ManageTimeBilling,
        COMSTMT,
        CUSTTRAN,
        CanAccessPayroll,
        CanAccessPurchases,
        CanAccessTimeBilling,
        CanRestoreBackupToCloud,
        CanViewAndCreateExpenseClaims,
        CanViewSales,
        CreateInvoice,
        CreateQuote,
        DisbursementsReport,
        ENQBANKTRAN,
        ManageFeedsAndRules,
        OnlineBanking,
        ProApproversApproveExpenseClaims,
        ProApproversApproveTimesheets,
        SUPPTRAN,
        ShowItemHistoryTab
    }
}
