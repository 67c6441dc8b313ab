/*
 * Per-user switches for how lists are searched, time billing, timer rounding, backup prompts,
 * cheque defaults, field help, and whether payments are applied to the oldest invoices and bills.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How lists and lookups search, as the user prefers.</summary>
    public interface IUserPreferences
    {
        bool SearchAccountsByName { get; set; }
        bool SearchCustomersById { get; set; }
        bool SearchItemsByName { get; set; }
        bool IncludeItemsonTimeBillingInvoices { get; set; }
        bool UseBillingUnitForActivitySlips { get; set; }
        bool RoundTimerCalculatedTime { get; set; }
        /// <summary>
        /// The action and increments are plain ints with no range set by the type, and are read
        /// beside the RoundTimerCalculatedTime flag.
        /// </summary>
        int RoundTimerCalculatedTimeAction { get; set; }
        int RoundTimerCalculatedTimeIncrements { get; set; }
        bool PromptForDataBackupOnClose { get; set; }
        bool DefaultChequeAlreadyPrinted { get; set; }
        bool PromptForOldTaxTables { get; set; }
        bool ShowFieldHelp { get; set; }
        /// <summary>
        /// Customer payments and bill payments each have their own oldest-first flag.
        /// </summary>
        bool ApplyCustomerPaymentsToOldestInvoice { get; set; }
        bool ShowCustomerPurchaseNumber { get; set; }
        bool WarnIfCustomerHasOutstandingCredit { get; set; }
        bool WarnIfSupplierOwesMe { get; set; }
        bool ApplyPaymentsToOldestBill { get; set; }
        bool ShowSupplierInvoiceNumberInPayments { get; set; }
    }
}
