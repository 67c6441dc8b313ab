/*
 * Holds every company setting and preference in one object that stands for the file's single
 * settings record, so each interface it implements reads and writes the same fields. Most members
 * are plain stored values with defaults for a new file. A few are derived from others:
 * UseMultiCurrency, the financial year start, the business day flags and HasPayroll. The
 * send-email profile members forward to a separate profile object, and the local currency format
 * is built from CurrencyCode on each read.
 */
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The company file's settings and preferences, stored as its one settings record.
    /// </summary>
    public class CompanySettings :
        IUIProductProfile,
        IUICompanySettings,
        IUICompanyPreferences,
        IUIUserPreferences,
        IUICompanySendEmailProfile,
        ICompany,
        VALNEVIK.Huxley.API.Entities.IAccountingProperties,
        ICompanySettings,
        IIntCompanyPreferences,
        IUserPreferences,
        IIntCompanySettings
    {
        /// <summary>
        /// Defaults to 1, the single settings record. With IsNew fixed at false, the object never
        /// reports itself as unsaved.
        /// </summary>
        public int Id { get; set; } = 1;
        public bool IsNew => false;
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string ABN { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// A new file defaults to the AU region, the Premier product and AUD.
        /// </summary>
        public ComplianceRegion ComplianceRegion { get; set; } = ComplianceRegion.AU;
        public ProductCode ProductCode { get; set; } = ProductCode.Premier;
        public string CurrencyCode { get; set; } = "AUD";
        public bool UseMultiCurrency2 { get; set; }
        public bool DeletePOQuote { get; set; }
        public bool WarnVendorHasNoABN { get; set; }
        public bool UseAlphaAccountIdentifier { get; set; }
        /// <summary>
        /// This is a read-only view of UseMultiCurrency2; set that property to change it.
        /// </summary>
        public bool UseMultiCurrency => UseMultiCurrency2;
        public bool UseAccountantLinkCode { get; set; }
        public bool UseLiveCurrencyRates { get; set; }
        public bool LockPeriods { get; set; }
        public DateTime? LockDate { get; set; }
        public string BackupDirName { get; set; }
        public int AOAccountantId { get; set; }
        public string AOEntityId { get; set; }
        /// <summary>
        /// Each new instance gets a fresh Guid. A value set later, such as when the record is
        /// loaded, replaces it.
        /// </summary>
        public Guid CompanyFileId { get; set; } = Guid.NewGuid();
        public DateTime? LastBackupDate { get; set; }
        /// <summary>
        /// The backup prompt on close and the old tax table prompt both start on.
        /// </summary>
        public bool PromptForDataBackupOnClose { get; set; } = true;
        public bool PromptForOldTaxTables { get; set; } = true;
        public bool ShowFieldHelp { get; set; }
        public bool CheckedInOutReadOnly { get; set; }
        public VALNEVIK.Huxley.API.Enums.LiveSuperServiceRegisterStatus SuperStatus { get; set; }
        public bool OpenWithToDoList { get; set; }
        public bool TrackCategories { get; set; }
        public bool DeleteInvoiceQuote { get; set; }
        public bool UseCreditLimitWarning { get; set; }
        public bool UseHybridLayout { get; set; }
        public bool IncludeItemsonTimeBillingInvoices { get; set; }
        public bool WarnTransactionNoJobAssigned { get; set; }
        public bool GroupUndepositedFunds { get; set; }
        public PreferencesUseCategoryTrackingAction RequireCategory { get; set; }
        public bool? TaxablePaymentsReporting { get; set; }
        public bool DisplayPayee { get; set; }
        public bool DefaultChequeAlreadyPrinted { get; set; }
        /// <summary>
        /// Supplier payments go to the oldest bill by default, just as customer payments go to the
        /// oldest invoice.
        /// </summary>
        public bool ApplyPaymentsToOldestBill { get; set; } = true;
        public bool ShowSupplierInvoiceNumberInPayments { get; set; }
        public PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType { get; set; }
        public bool ChangeableTransactions { get; set; } = true;
        public bool UseDailyAgeing { get; set; }
        public bool UseOnlineBackupRestore { get; set; }
        /// <summary>
        /// Ageing periods end at 30, 60 and 90 days by default.
        /// </summary>
        public int DaysInFirstAgePeriod { get; set; } = 30;
        public int DaysInSecondAgePeriod { get; set; } = 60;
        public int DaysInThirdAgePeriod { get; set; } = 90;
        public PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber { get; set; } = PreferencesIdentifyMonthlyAgeingPeriodsBy.Month;
        public bool SearchAccountsByName { get; set; }
        public bool SearchCustomersById { get; set; }
        public bool SearchItemsByName { get; set; }
        public bool ApplyCustomerPaymentsToOldestInvoice { get; set; } = true;
        public bool ShowCustomerPurchaseNumber { get; set; }
        public bool WarnIfCustomerHasOutstandingCredit { get; set; } = true;
        public bool WarnIfSupplierOwesMe { get; set; } = true;
        /// <summary>
        /// The financial year ends in month 6 with 12 periods unless changed. StartOfFinancialYear
        /// reads LastFiscalMonth.
        /// </summary>
        public int LastFiscalMonth { get; set; } = 6;
        public int NumberPeriods { get; set; } = 12;

        /// <summary>The first day whose transactions are entered in the file; activity before it is history.</summary>
        public DateTime ConvertDate { get; set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        /// <summary>When the file last started a new financial year; null until it has.</summary>
        public DateTime? LastRolloverDate { get; set; }
        public DateTime? RolloverReversalDate { get; set; }
        /// <summary>
        /// The year is picked by comparing today's month with a fixed 6. From July onward it is the
        /// next calendar year, otherwise this year, so in August of year Y it is Y+1 and in June it
        /// is Y.
        /// </summary>
        public int CurrentFiscalYear { get; set; } = DateTime.Today.Month > 6 ? DateTime.Today.Year + 1 : DateTime.Today.Year;
        public DateTime? PurgeDate { get; set; }
        public short DefaultSaleLayout { get; set; } = -1;
        public bool AllowNegativeInventory { get; set; }
        /// <summary>The names of the three item custom fields; none set means the plain numbered names.</summary>
        public List<string> ItemCustomFieldNames { get; set; }
        public PreferencesUseTimesheetsAction UseTimesheetsAction { get; set; }
        /// <summary>
        /// Time is billed in 15-minute units by default, and timer rounding also uses 15-minute
        /// increments.
        /// </summary>
        public int TimeBillingUnitMinutes { get; set; } = 15;
        public bool UseBillingUnitForActivitySlips { get; set; }
        public bool RoundTimerCalculatedTime { get; set; }
        public int RoundTimerCalculatedTimeAction { get; set; } = 1;
        public int RoundTimerCalculatedTimeIncrements { get; set; } = 15;
        public short DefaultPurchaseLayout { get; set; } = 1;
        public int? DefaultCustomerPaymentMethodRecordId { get; set; }
        public int? DefaultSupplierPaymentMethodRecordId { get; set; }
        public int? DefaultCustomerAccountRecordId { get; set; }
        public int? DefaultSupplierAccountRecordId { get; set; }
        public int DefaultCustomerTaxStatusTaxCodeId { get; set; }
        public int DefaultCustomerFreightTaxCodeId { get; set; }
        public int DefaultSupplierTaxStatusTaxCodeId { get; set; }
        public int DefaultSupplierFreightTaxCodeId { get; set; }
        public string SerialNumber { get; set; }
        public bool UserSelectedReadOnly { get; set; }
        public bool ConfirmOnline { get; set; }
        public bool WarnDuplicateInvoice { get; set; }
        public bool UseTimesheets { get; set; }
        public bool IsOnlineEmail { get; set; }
        public int? DefaultSendEmailProfileId { get; set; }
        /// <summary>
        /// Starts as an empty profile object, so the forwarding members below have a profile to
        /// read until another is assigned.
        /// </summary>
        public ICompanySendEmailProfile DefaultSendEmailProfile { get; set; } = new Data.CompanySendEmailProfile();
        /// <summary>
        /// Reads and writes go straight to DefaultSendEmailProfile, so assigning a different
        /// profile object changes what this property returns.
        /// </summary>
        ContentDelivery IUICompanySendEmailProfile.SendEmailOption { get => DefaultSendEmailProfile.SendEmailOption; set => DefaultSendEmailProfile.SendEmailOption = value; }
        /// <summary>
        /// Each call wraps the current profile in the UICompanySendEmailProfile facade and returns
        /// that facade's validation results.
        /// </summary>
        IList<IUIValidationResult> IUICompanySendEmailProfile.Validate() => new Facades.Common.UICompanySendEmailProfile(DefaultSendEmailProfile).Validate();
        public bool IncludeInvoiceNumberInEmail { get; set; }
        public bool IncludeInvoiceOrderNumberInEmail { get; set; }
        public bool IncludeInvoiceQuoteNumberInEmail { get; set; }
        public bool IncludePurchaseNumberInEmail { get; set; }
        public bool IncludePurchaseOrderNumberInEmail { get; set; }
        public bool IncludePurchaseQuoteNumberInEmail { get; set; }
        /// <summary>
        /// These are the default subjects and bodies for each emailed document. The receipt ones,
        /// the pay slip subject and the pay summary ones start null.
        /// </summary>
        public string DefaultSaleInvoiceEmailSubject { get; set; } = "Invoice";
        public string DefaultSaleInvoiceEmailBody { get; set; } = "Please find your invoice attached.";
        public string DefaultSaleOrderEmailSubject { get; set; } = "Order";
        public string DefaultSaleOrderEmailBody { get; set; } = "Please find your order attached.";
        public string DefaultSaleQuoteEmailSubject { get; set; } = "Quote";
        public string DefaultSaleQuoteEmailBody { get; set; } = "Please find your quote attached.";
        public string DefaultPurchaseInvoiceEmailSubject { get; set; } = "Purchase";
        public string DefaultPurchaseInvoiceEmailBody { get; set; } = "Please find our purchase attached.";
        public string DefaultPurchaseOrderEmailSubject { get; set; } = "Purchase Order";
        public string DefaultPurchaseOrderEmailBody { get; set; } = "Please find our purchase order attached.";
        public string DefaultPurchaseQuoteEmailSubject { get; set; } = "Request for Quote";
        public string DefaultPurchaseQuoteEmailBody { get; set; } = "Please find our request for a quote attached.";
        public string DefaultStatementEmailSubject { get; set; } = "Statement";
        public string DefaultStatementEmailBody { get; set; } = "Please find your statement attached.";
        public string DefaultReceiptEmailSubject { get; set; }
        public string DefaultReceiptEmailBody { get; set; }
        public string DefaultRemitEmailSubject { get; set; } = "Remittance Advice";
        public string DefaultRemitEmailBody { get; set; } = "Please find the remittance advice of our payment attached.";
        public string DefaultPaySlipEmailSubject { get; set; }
        public string DefaultPaySlipEmailBody { get; set; } = "Please find your pay slip attached.";
        public string DefaultNewPaySummaryEmailSubject { get; set; }
        public string DefaultNewPaySummaryEmailBody { get; set; }
        public string DefaultAmendmentPaySummaryEmailSubject { get; set; }
        public string DefaultAmendmentPaySummaryEmailBody { get; set; }
        public bool UseOfflineBackupRestore { get; set; }
        public System.DayOfWeek UseTimesheetsWeekStarts { get; set; }
        /// <summary>
        /// Each side gets its own CreditTerms object, so changing customer terms leaves supplier
        /// terms alone.
        /// </summary>
        public ICreditTerms CustomerCreditTerms { get; set; } = new Data.CreditTerms();
        public ICreditTerms SupplierCreditTerms { get; set; } = new Data.CreditTerms();
        public int? DefaultCustomerPriceLevelId { get; set; }
        public bool CustomerUseCardTaxCode { get; set; }
        public decimal DefaultCreditLimitCustomer { get; set; }
        public bool VendorUseCardTaxCode { get; set; }
        public decimal DefaultCreditLimitSupplier { get; set; }
        /// <summary>Whether each day of the week, Sunday first, is a usual business day.</summary>
        public bool[] BusinessDays { get; set; } = { false, true, true, true, true, true, false };
        public bool IsSundayBusinessDay => BusinessDays[(int)DayOfWeek.Sunday];
        public bool IsMondayBusinessDay => BusinessDays[(int)DayOfWeek.Monday];
        public bool IsTuesdayBusinessDay => BusinessDays[(int)DayOfWeek.Tuesday];
        public bool IsWednesdayBusinessDay => BusinessDays[(int)DayOfWeek.Wednesday];
        public bool IsThursdayBusinessDay => BusinessDays[(int)DayOfWeek.Thursday];
        public bool IsFridayBusinessDay => BusinessDays[(int)DayOfWeek.Friday];
        public bool IsSaturdayBusinessDay => BusinessDays[(int)DayOfWeek.Saturday];
        public bool UseSeparateSalesNumbering { get; set; }
        /// <summary>
        /// By default Newtonsoft reuses an existing list when deserializing and would append the
        /// stored sequences to the three defaults. Replace makes the stored list take their place.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public List<ApplicationServices.Container.SalesSequence> SalesSequences { get; set; } = new List<ApplicationServices.Container.SalesSequence>
        {
            new ApplicationServices.Container.SalesSequence { Type = IdentifierSequenceEventType.SalesInvoice, DisplayID = "00000001" },
            new ApplicationServices.Container.SalesSequence { Type = IdentifierSequenceEventType.SalesOrder, DisplayID = "00000001" },
            new ApplicationServices.Container.SalesSequence { Type = IdentifierSequenceEventType.SalesQuote, DisplayID = "00000001" }
        };
        /// <summary>
        /// Derived from the product code on each read, so changing ProductCode changes it.
        /// </summary>
        public bool HasPayroll => ProductCode.IncludesPayroll();
        /// <summary>
        /// The first day after the last fiscal month, in the year before the current fiscal year.
        /// With month 6 and fiscal year Y, it is 1 July of Y-1. With month 12, the % 12 wraps to
        /// January of Y itself.
        /// </summary>
        public DateTime StartOfFinancialYear => new DateTime(LastFiscalMonth == 12 ? CurrentFiscalYear : CurrentFiscalYear - 1, LastFiscalMonth % 12 + 1, 1);

        /// <summary>
        /// A new CurrencyFormat is built from CurrencyCode on every read, so it follows the current
        /// code.
        /// </summary>
        ICurrencyFormat IUICompanySettings.LocalCurrencyFormat => new CurrencyFormat(CurrencyCode);

        /// <summary>
        /// The settings object serves as its own business object.
        /// </summary>
        ICompanySettings IUICompanySettings.BusinessObject => this;

        /// <summary>
        /// Carries one currency code. Its CurrencyName scans every specific culture's RegionInfo on
        /// each read and takes the first region using that code, so AUD gives Australian Dollar.
        /// </summary>
        private class CurrencyFormat : ICurrencyFormat
        {
            public CurrencyFormat(string code)
            {
                CurrencyCode = code;
            }

            public string CurrencyCode { get; }

            /// <summary>The English name of the currency of that ISO code, or the code when it is not known.</summary>
            public string CurrencyName => System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                .Select(c => new System.Globalization.RegionInfo(c.Name))
                .FirstOrDefault(r => r.ISOCurrencySymbol == CurrencyCode)?.CurrencyEnglishName ?? CurrencyCode;
        }
    }
}
