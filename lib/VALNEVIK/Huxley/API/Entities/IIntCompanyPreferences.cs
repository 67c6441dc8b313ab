/*
 * Full set of company preferences, each with a setter, extending ICompanyPreferences. It covers
 * ageing periods, default e-mail subjects and bodies for each document kind, period locking,
 * category tracking, credit terms and limits, default tax codes, timesheets, inventory and e-mail
 * sending.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The company's preferences, every one of them changeable.</summary>
    public interface IIntCompanyPreferences : ICompanyPreferences
    {
        bool UseMultiCurrency2 { get; set; }
        /// <summary>Delete a purchase quote once it is made an order or a bill.</summary>
        bool DeletePOQuote { get; set; }
        /// <summary>Warn when a bill is entered for a supplier with no ABN (Australian files only).</summary>
        bool WarnVendorHasNoABN { get; set; }
        /// <summary>Account numbers are entered as they are kept, not formatted as numbers.</summary>
        bool UseAlphaAccountIdentifier { get; set; }
        bool ChangeableTransactions { get; set; }
        bool UseAccountantLinkCode { get; set; }
        bool UseDailyAgeing { get; set; }
        bool UseOnlineBackupRestore { get; set; }
        /// <summary>
        /// Three plain int day counts with no range enforced by the type; nothing here stops a
        /// zero, or a second period shorter than the first.
        /// </summary>
        int DaysInFirstAgePeriod { get; set; }
        int DaysInSecondAgePeriod { get; set; }
        int DaysInThirdAgePeriod { get; set; }
        PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber { get; set; }
        /// <summary>
        /// Six flags, one for each sale and purchase document kind, paired by name with the default
        /// subject and body strings that follow.
        /// </summary>
        bool IncludeInvoiceNumberInEmail { get; set; }
        bool IncludeInvoiceOrderNumberInEmail { get; set; }
        bool IncludeInvoiceQuoteNumberInEmail { get; set; }
        bool IncludePurchaseNumberInEmail { get; set; }
        bool IncludePurchaseOrderNumberInEmail { get; set; }
        bool IncludePurchaseQuoteNumberInEmail { get; set; }
        /// <summary>
        /// Subject and body strings come in pairs for each document kind, from sale invoice through
        /// amended pay summary; each is a plain string with no template checking in this contract.
        /// </summary>
        string DefaultSaleInvoiceEmailSubject { get; set; }
        string DefaultSaleInvoiceEmailBody { get; set; }
        string DefaultSaleOrderEmailSubject { get; set; }
        string DefaultSaleOrderEmailBody { get; set; }
        string DefaultSaleQuoteEmailSubject { get; set; }
        string DefaultSaleQuoteEmailBody { get; set; }
        string DefaultPurchaseInvoiceEmailSubject { get; set; }
        string DefaultPurchaseInvoiceEmailBody { get; set; }
        string DefaultPurchaseOrderEmailSubject { get; set; }
        string DefaultPurchaseOrderEmailBody { get; set; }
        string DefaultPurchaseQuoteEmailSubject { get; set; }
        string DefaultPurchaseQuoteEmailBody { get; set; }
        string DefaultStatementEmailSubject { get; set; }
        string DefaultStatementEmailBody { get; set; }
        string DefaultReceiptEmailSubject { get; set; }
        string DefaultReceiptEmailBody { get; set; }
        string DefaultRemitEmailSubject { get; set; }
        string DefaultRemitEmailBody { get; set; }
        string DefaultPaySlipEmailSubject { get; set; }
        string DefaultPaySlipEmailBody { get; set; }
        string DefaultNewPaySummaryEmailSubject { get; set; }
        string DefaultNewPaySummaryEmailBody { get; set; }
        string DefaultAmendmentPaySummaryEmailSubject { get; set; }
        string DefaultAmendmentPaySummaryEmailBody { get; set; }
        /// <summary>
        /// LockDate is nullable and sits beside the LockPeriods flag; the types alone let a date be
        /// set while the flag is off.
        /// </summary>
        System.DateTime? LockDate { get; set; }
        bool LockPeriods { get; set; }
        bool TrackCategories { get; set; }
        bool DeleteInvoiceQuote { get; set; }
        bool UseCreditLimitWarning { get; set; }
        bool UseHybridLayout { get; set; }
        bool UseLiveCurrencyRates { get; set; }
        bool WarnTransactionNoJobAssigned { get; set; }
        bool UseOfflineBackupRestore { get; set; }
        /// <summary>
        /// A System.DayOfWeek, so values run from Sunday = 0 to Saturday = 6.
        /// </summary>
        System.DayOfWeek UseTimesheetsWeekStarts { get; set; }
        /// <summary>
        /// Customer and supplier credit terms are separate objects, and each can be replaced as a
        /// whole through its setter.
        /// </summary>
        ICreditTerms CustomerCreditTerms { get; set; }
        ICreditTerms SupplierCreditTerms { get; set; }
        /// <summary>
        /// Only the price level id is nullable; the tax-status and freight tax code ids below are
        /// plain ints and cannot be null.
        /// </summary>
        int? DefaultCustomerPriceLevelId { get; set; }
        int DefaultCustomerTaxStatusTaxCodeId { get; set; }
        bool CustomerUseCardTaxCode { get; set; }
        int DefaultCustomerFreightTaxCodeId { get; set; }
        decimal DefaultCreditLimitCustomer { get; set; }
        int DefaultSupplierTaxStatusTaxCodeId { get; set; }
        bool VendorUseCardTaxCode { get; set; }
        int DefaultSupplierFreightTaxCodeId { get; set; }
        decimal DefaultCreditLimitSupplier { get; set; }
        bool GroupUndepositedFunds { get; set; }
        VALNEVIK.Huxley.API.Enums.PreferencesUseCategoryTrackingAction RequireCategory { get; set; }
        /// <summary>
        /// Nullable bool, so it holds three states: true, false and unset. ISupplierBuyingDetails
        /// uses the same shape, while ICashPaymentEvent's flag is a plain bool.
        /// </summary>
        bool? TaxablePaymentsReporting { get; set; }
        bool DisplayPayee { get; set; }
        VALNEVIK.Huxley.API.Enums.PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType { get; set; }
        bool ConfirmOnline { get; set; }
        bool WarnDuplicateInvoice { get; set; }
        bool UseTimesheets { get; set; }
        VALNEVIK.Huxley.API.Enums.PreferencesUseTimesheetsAction UseTimesheetsAction { get; set; }
        int TimeBillingUnitMinutes { get; set; }
        bool AllowNegativeInventory { get; set; }
        bool IsOnlineEmail { get; set; }
        /// <summary>
        /// The id and the profile object are set independently; this contract does not tie one to
        /// the other.
        /// </summary>
        int? DefaultSendEmailProfileId { get; set; }
        ICompanySendEmailProfile DefaultSendEmailProfile { get; set; }
    }
}
