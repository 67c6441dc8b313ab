/*
 * Defines the default roles' entitlements as data. Each entry names an entitlement, its group and
 * the roles that hold it, and the role lists come from two shared arrays. The administrator roles
 * hold all 28 entitlements. Accounting holds 22, lacking the payroll group, employee card access
 * and cloud restore. Access Panel and Restricted are in neither array, so they hold none.
 * SystemRoleNames gives the display names of the five roles.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Core.Security
{
    /// <summary>
    /// Every entitlement with its group, and the roles a new company file starts with. The
    /// administrators hold every entitlement; the accounting role all but payroll; the restricted
    /// and access panel roles hold none until given some.
    /// </summary>
    public static class DefaultRoleEntitlements
    {
        /// <summary>
        /// All and Admins must stay above EntitlementMetadata: static initializers run in text
        /// order, so moving them below would pass null role arrays to every entry.
        /// </summary>
        private static readonly SystemRoleId[] All = { SystemRoleId.Administrator, SystemRoleId.SystemAdministrator, SystemRoleId.Accounting };
        /// <summary>
        /// The six entries that use this array leave out Accounting.
        /// </summary>
        private static readonly SystemRoleId[] Admins = { SystemRoleId.Administrator, SystemRoleId.SystemAdministrator };

        /// <summary>
        /// Each entitlement appears once, and its group is set per entry, so
        /// CanRestoreBackupToCloud sits under Banking.
        /// </summary>
        public static readonly IList<EntitlementMetadata> EntitlementMetadata = new List<EntitlementMetadata>
        {
            new EntitlementMetadata(SystemEntitlementId.AccessCustomerCardsEvenIfRestricted, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.AccessEmployeeCardsEvenIfRestricted, EntitlementGroup.Cards, Admins),
            new EntitlementMetadata(SystemEntitlementId.AccessPersonalCardsEvenIfRestricted, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.AccessSupplierCardsEvenIfRestricted, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.AllCardMaintenance, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.AllCardsAccess, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.AllChangeCardFile, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.CardFileActions, EntitlementGroup.Cards, All),
            new EntitlementMetadata(SystemEntitlementId.COMSTMT, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.CUSTTRAN, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.CanViewSales, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.CreateInvoice, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.CreateQuote, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.ShowItemHistoryTab, EntitlementGroup.Sales, All),
            new EntitlementMetadata(SystemEntitlementId.CanAccessPurchases, EntitlementGroup.Purchases, All),
            new EntitlementMetadata(SystemEntitlementId.SUPPTRAN, EntitlementGroup.Purchases, All),
            new EntitlementMetadata(SystemEntitlementId.DisbursementsReport, EntitlementGroup.Reports, All),
            new EntitlementMetadata(SystemEntitlementId.SeeHistoryRecords, EntitlementGroup.Reports, All),
            new EntitlementMetadata(SystemEntitlementId.ENQBANKTRAN, EntitlementGroup.Banking, All),
            new EntitlementMetadata(SystemEntitlementId.ManageFeedsAndRules, EntitlementGroup.Banking, All),
            new EntitlementMetadata(SystemEntitlementId.OnlineBanking, EntitlementGroup.Banking, All),
            new EntitlementMetadata(SystemEntitlementId.CanRestoreBackupToCloud, EntitlementGroup.Banking, Admins),
            new EntitlementMetadata(SystemEntitlementId.CanAccessPayroll, EntitlementGroup.Payroll, Admins),
            new EntitlementMetadata(SystemEntitlementId.CanViewAndCreateExpenseClaims, EntitlementGroup.Payroll, Admins),
            new EntitlementMetadata(SystemEntitlementId.ProApproversApproveExpenseClaims, EntitlementGroup.Payroll, Admins),
            new EntitlementMetadata(SystemEntitlementId.ProApproversApproveTimesheets, EntitlementGroup.Payroll, Admins),
            new EntitlementMetadata(SystemEntitlementId.CanAccessTimeBilling, EntitlementGroup.TimeBilling, All),
            new EntitlementMetadata(SystemEntitlementId.ManageTimeBilling, EntitlementGroup.TimeBilling, All)
        };

        /// <summary>The names of the roles a company file starts with.</summary>
        public static readonly IDictionary<SystemRoleId, string> SystemRoleNames = new Dictionary<SystemRoleId, string>
        {
            { SystemRoleId.Administrator, "Administrator" },
            { SystemRoleId.SystemAdministrator, "System Administrator" },
            { SystemRoleId.Accounting, "Accounting" },
            { SystemRoleId.AccessPanel, "Access Panel" },
            { SystemRoleId.Restricted, "Restricted" }
        };
    }
}
