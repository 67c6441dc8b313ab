/*
 * Exposes the user's preference switches that screens read: lookup search modes, timer rounding,
 * invoice and payment defaults, and prompts and warnings. Only the backup-on-close and
 * old-tax-table prompts are settable, and every other member is read-only to consumers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIUserPreferences
    {
        bool SearchAccountsByName { get; }
        bool SearchCustomersById { get; }
        bool UseBillingUnitForActivitySlips { get; }
        bool RoundTimerCalculatedTime { get; }
        /// <summary>How timed activity is rounded: 1 up, 2 down, 3 to the nearest increment.</summary>
        int RoundTimerCalculatedTimeAction { get; }
        /// <summary>
        /// Size of the rounding step used when RoundTimerCalculatedTime is set. This interface does
        /// not fix its unit.
        /// </summary>
        int RoundTimerCalculatedTimeIncrements { get; }
        bool SearchItemsByName { get; }
        bool IncludeItemsonTimeBillingInvoices { get; }
        bool PromptForDataBackupOnClose { get; set; }
        bool DefaultChequeAlreadyPrinted { get; }
        bool PromptForOldTaxTables { get; set; }
        bool OpenWithToDoList { get; }
        bool ApplyCustomerPaymentsToOldestInvoice { get; }
        bool ShowCustomerPurchaseNumber { get; }
        bool WarnIfCustomerHasOutstandingCredit { get; }
        bool WarnIfSupplierOwesMe { get; }
        bool ApplyPaymentsToOldestBill { get; }
        bool ShowSupplierInvoiceNumberInPayments { get; }
    }
}
