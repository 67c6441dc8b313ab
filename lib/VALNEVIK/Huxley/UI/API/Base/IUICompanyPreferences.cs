/*
 * Company-wide preferences as the screens read them: currency, tax, credit limits, ageing,
 * timesheets, backup, inventory and email defaults. Most members are read-only here. The default
 * tax codes, the customer and supplier defaults, ConfirmOnline and the email settings also have
 * setters, so screens can change them through this interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanyPreferences
    {
        bool UseMultiCurrency2 { get; }
        bool DeletePOQuote { get; }
        bool WarnVendorHasNoABN { get; }
        bool UseAlphaAccountIdentifier { get; }
        bool UseMultiCurrency { get; }
        bool ChangeableTransactions { get; }
        bool UseAccountantLinkCode { get; }
        bool UseLiveCurrencyRates { get; }
        /// <summary>
        /// LockPeriods is a flag and LockDate is nullable, so a file can hold no lock date.
        /// </summary>
        bool LockPeriods { get; }
        System.DateTime? LockDate { get; }
        bool TrackCategories { get; }
        bool DeleteInvoiceQuote { get; }
        /// <summary>
        /// This switch pairs with LimitCreditType, which holds a
        /// PreferencesIfCreditLimitExceededOnSaleAction value.
        /// </summary>
        bool UseCreditLimitWarning { get; }
        bool UseHybridLayout { get; }
        bool WarnTransactionNoJobAssigned { get; }
        bool GroupUndepositedFunds { get; }
        PreferencesUseCategoryTrackingAction RequireCategory { get; }
        /// <summary>
        /// Nullable, so it has a third state besides true and false.
        /// </summary>
        bool? TaxablePaymentsReporting { get; }
        bool DisplayPayee { get; }
        VALNEVIK.Huxley.API.Enums.PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType { get; }
        /// <summary>
        /// UseDailyAgeing is a separate switch. The three ageing periods below are day counts,
        /// first to third, and IdentifyAgeByMonthNumber holds how monthly periods are identified.
        /// </summary>
        bool UseDailyAgeing { get; }
        bool UseOnlineBackupRestore { get; }
        int DaysInFirstAgePeriod { get; }
        int DaysInSecondAgePeriod { get; }
        int DaysInThirdAgePeriod { get; }
        PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber { get; }
        /// <summary>
        /// The four default tax code ids are plain ints, not nullable, and can be set here.
        /// </summary>
        int DefaultCustomerTaxStatusTaxCodeId { get; set; }
        int DefaultCustomerFreightTaxCodeId { get; set; }
        int DefaultSupplierTaxStatusTaxCodeId { get; set; }
        int DefaultSupplierFreightTaxCodeId { get; set; }
        /// <summary>Whether stock may be taken below nothing on hand.</summary>
        bool AllowNegativeInventory { get; }
        PreferencesUseTimesheetsAction UseTimesheetsAction { get; }
        /// <summary>The minutes in one billing unit of time.</summary>
        int TimeBillingUnitMinutes { get; }
        bool ConfirmOnline { get; set; }
        /// <summary>
        /// Only the customer price level id is nullable; the credit limits are decimals, one for
        /// customers and one for suppliers.
        /// </summary>
        int? DefaultCustomerPriceLevelId { get; set; }
        bool CustomerUseCardTaxCode { get; set; }
        decimal DefaultCreditLimitCustomer { get; set; }
        bool VendorUseCardTaxCode { get; set; }
        decimal DefaultCreditLimitSupplier { get; set; }
        bool UseOfflineBackupRestore { get; }
        /// <summary>
        /// UseTimesheets and UseTimesheetsAction are separate members; UseTimesheetsWeekStarts
        /// gives the first day of a timesheet week as a DayOfWeek.
        /// </summary>
        bool UseTimesheets { get; }
        System.DayOfWeek UseTimesheetsWeekStarts { get; }
        bool IsOnlineEmail { get; set; }
        /// <summary>
        /// Six switches choose whether invoice, order and quote numbers go into sale and purchase
        /// emails.
        /// </summary>
        bool IncludeInvoiceNumberInEmail { get; set; }
        bool IncludeInvoiceOrderNumberInEmail { get; set; }
        bool IncludeInvoiceQuoteNumberInEmail { get; set; }
        bool IncludePurchaseNumberInEmail { get; set; }
        bool IncludePurchaseOrderNumberInEmail { get; set; }
        bool IncludePurchaseQuoteNumberInEmail { get; set; }
        /// <summary>
        /// Each sent document type has a settable subject and body pair: sale and purchase invoice,
        /// order and quote, statement, receipt, Remit, pay slip, and new and amendment pay
        /// summaries.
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
    }
}
