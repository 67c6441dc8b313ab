namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How lists and lookups search, as the user prefers.</summary>
    public interface IUserPreferences
    {
        bool SearchAccountsByName { get; set; }
        bool SearchCustomersById { get; set; }
        bool SearchItemsByName { get; set; }
        bool PromptForDataBackupOnClose { get; set; }
        bool DefaultChequeAlreadyPrinted { get; set; }
        bool ApplyCustomerPaymentsToOldestInvoice { get; set; }
        bool ShowCustomerPurchaseNumber { get; set; }
        bool WarnIfCustomerHasOutstandingCredit { get; set; }
        bool ApplyPaymentsToOldestBill { get; set; }
        bool ShowSupplierInvoiceNumberInPayments { get; set; }
    }
}
