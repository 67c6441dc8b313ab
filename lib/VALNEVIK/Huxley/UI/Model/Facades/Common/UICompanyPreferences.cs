/*
 * Backs the preferences screens with the company's preference record. Almost every property reads
 * and writes the same-named member of IIntCompanyPreferences, and each setter then raises
 * OnPropertyChanged under that name. Values pass through unchecked and nothing is cached, so the
 * record stays the single holder of each value. Two members differ: setting
 * UseTimesheetsWeekStarts also raises a dirty flag, and UseMultiCurrency is a read-only alias of
 * UseMultiCurrency2.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>The company's preferences on the preferences screens.</summary>
    public class UICompanyPreferences : UIObject<IIntCompanyPreferences>, IUICompanyPreferences
    {
        public UICompanyPreferences()
        {
        }

        /// <summary>
        /// Wraps the given record; every property below reads and writes it directly rather than a
        /// copy held on this facade.
        /// </summary>
        public UICompanyPreferences(IIntCompanyPreferences preferences) : base(preferences)
        {
        }

        /// <summary>
        /// No setter in this class compares old and new values, so assigning the same value still
        /// raises the notification.
        /// </summary>
        public bool DeletePOQuote
        {
            get { return BusinessObject.DeletePOQuote; }
            set
            {
                BusinessObject.DeletePOQuote = value;
                OnPropertyChanged(nameof(DeletePOQuote));
            }
        }

        /// <summary>
        /// The getter reads the record each time, so two facades over one record see each other's
        /// writes. A change made on the record directly also shows up on the next read, but raises
        /// no notification here.
        /// </summary>
        public bool WarnVendorHasNoABN
        {
            get { return BusinessObject.WarnVendorHasNoABN; }
            set
            {
                BusinessObject.WarnVendorHasNoABN = value;
                OnPropertyChanged(nameof(WarnVendorHasNoABN));
            }
        }

        /// <summary>
        /// Passed through as given; nothing here checks existing account identifiers when this flag
        /// is switched.
        /// </summary>
        public bool UseAlphaAccountIdentifier
        {
            get { return BusinessObject.UseAlphaAccountIdentifier; }
            set
            {
                BusinessObject.UseAlphaAccountIdentifier = value;
                OnPropertyChanged(nameof(UseAlphaAccountIdentifier));
            }
        }

        /// <summary>
        /// Source for the read-only UseMultiCurrency alias below. Setting this raises a
        /// notification for UseMultiCurrency2 only, never for UseMultiCurrency.
        /// </summary>
        public bool UseMultiCurrency2
        {
            get { return BusinessObject.UseMultiCurrency2; }
            set
            {
                BusinessObject.UseMultiCurrency2 = value;
                OnPropertyChanged(nameof(UseMultiCurrency2));
            }
        }

        /// <summary>
        /// Plain write-through flag; no other preference is touched when it changes.
        /// </summary>
        public bool ChangeableTransactions
        {
            get { return BusinessObject.ChangeableTransactions; }
            set
            {
                BusinessObject.ChangeableTransactions = value;
                OnPropertyChanged(nameof(ChangeableTransactions));
            }
        }

        public bool UseAccountantLinkCode
        {
            get { return BusinessObject.UseAccountantLinkCode; }
            set
            {
                BusinessObject.UseAccountantLinkCode = value;
                OnPropertyChanged(nameof(UseAccountantLinkCode));
            }
        }

        /// <summary>
        /// Stored on its own. This setter does not adjust the three age-period day counts or
        /// IdentifyAgeByMonthNumber.
        /// </summary>
        public bool UseDailyAgeing
        {
            get { return BusinessObject.UseDailyAgeing; }
            set
            {
                BusinessObject.UseDailyAgeing = value;
                OnPropertyChanged(nameof(UseDailyAgeing));
            }
        }

        public bool UseOnlineBackupRestore
        {
            get { return BusinessObject.UseOnlineBackupRestore; }
            set
            {
                BusinessObject.UseOnlineBackupRestore = value;
                OnPropertyChanged(nameof(UseOnlineBackupRestore));
            }
        }

        /// <summary>
        /// Any int, including zero or a negative number, reaches the record unchecked.
        /// </summary>
        public int DaysInFirstAgePeriod
        {
            get { return BusinessObject.DaysInFirstAgePeriod; }
            set
            {
                BusinessObject.DaysInFirstAgePeriod = value;
                OnPropertyChanged(nameof(DaysInFirstAgePeriod));
            }
        }

        /// <summary>
        /// As with the first period, no ordering between the three period lengths is kept here; a
        /// second period shorter than the first is stored as given.
        /// </summary>
        public int DaysInSecondAgePeriod
        {
            get { return BusinessObject.DaysInSecondAgePeriod; }
            set
            {
                BusinessObject.DaysInSecondAgePeriod = value;
                OnPropertyChanged(nameof(DaysInSecondAgePeriod));
            }
        }

        /// <summary>
        /// Independent of the other two period lengths; changing one raises a notification for that
        /// property alone.
        /// </summary>
        public int DaysInThirdAgePeriod
        {
            get { return BusinessObject.DaysInThirdAgePeriod; }
            set
            {
                BusinessObject.DaysInThirdAgePeriod = value;
                OnPropertyChanged(nameof(DaysInThirdAgePeriod));
            }
        }

        /// <summary>
        /// Holds a PreferencesIdentifyMonthlyAgeingPeriodsBy value. An int cast to this enum that
        /// matches no named member is still stored, since enum assignment does not validate.
        /// </summary>
        public PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber
        {
            get { return BusinessObject.IdentifyAgeByMonthNumber; }
            set
            {
                BusinessObject.IdentifyAgeByMonthNumber = value;
                OnPropertyChanged(nameof(IdentifyAgeByMonthNumber));
            }
        }

        /// <summary>
        /// Plain write-through flag with no dependent properties.
        /// </summary>
        public bool ConfirmOnline
        {
            get { return BusinessObject.ConfirmOnline; }
            set
            {
                BusinessObject.ConfirmOnline = value;
                OnPropertyChanged(nameof(ConfirmOnline));
            }
        }

        /// <summary>
        /// Stored as given; the duplicate check it names is not performed in this class.
        /// </summary>
        public bool WarnDuplicateInvoice
        {
            get { return BusinessObject.WarnDuplicateInvoice; }
            set
            {
                BusinessObject.WarnDuplicateInvoice = value;
                OnPropertyChanged(nameof(WarnDuplicateInvoice));
            }
        }

        /// <summary>
        /// Independent of UseTimesheetsAction and UseTimesheetsWeekStarts; this setter keeps no
        /// consistency between them.
        /// </summary>
        public bool UseTimesheets
        {
            get { return BusinessObject.UseTimesheets; }
            set
            {
                BusinessObject.UseTimesheets = value;
                OnPropertyChanged(nameof(UseTimesheets));
            }
        }

        /// <summary>
        /// Stored on its own; DefaultSendEmailProfileId is left unchanged when this flag flips.
        /// </summary>
        public bool IsOnlineEmail
        {
            get { return BusinessObject.IsOnlineEmail; }
            set
            {
                BusinessObject.IsOnlineEmail = value;
                OnPropertyChanged(nameof(IsOnlineEmail));
            }
        }

        /// <summary>
        /// Nullable id stored as given: null goes to the record as null, and no lookup checks that
        /// a non-null id exists.
        /// </summary>
        public int? DefaultSendEmailProfileId
        {
            get { return BusinessObject.DefaultSendEmailProfileId; }
            set
            {
                BusinessObject.DefaultSendEmailProfileId = value;
                OnPropertyChanged(nameof(DefaultSendEmailProfileId));
            }
        }

        /// <summary>
        /// Each Include…InEmail flag is independent; setting one raises a notification for that
        /// flag alone and leaves the subject and body templates untouched.
        /// </summary>
        public bool IncludeInvoiceNumberInEmail
        {
            get { return BusinessObject.IncludeInvoiceNumberInEmail; }
            set
            {
                BusinessObject.IncludeInvoiceNumberInEmail = value;
                OnPropertyChanged(nameof(IncludeInvoiceNumberInEmail));
            }
        }

        public bool IncludeInvoiceOrderNumberInEmail
        {
            get { return BusinessObject.IncludeInvoiceOrderNumberInEmail; }
            set
            {
                BusinessObject.IncludeInvoiceOrderNumberInEmail = value;
                OnPropertyChanged(nameof(IncludeInvoiceOrderNumberInEmail));
            }
        }

        public bool IncludeInvoiceQuoteNumberInEmail
        {
            get { return BusinessObject.IncludeInvoiceQuoteNumberInEmail; }
            set
            {
                BusinessObject.IncludeInvoiceQuoteNumberInEmail = value;
                OnPropertyChanged(nameof(IncludeInvoiceQuoteNumberInEmail));
            }
        }

        /// <summary>
        /// The purchase-side include flags mirror the sale-side ones above and share no state with
        /// them.
        /// </summary>
        public bool IncludePurchaseNumberInEmail
        {
            get { return BusinessObject.IncludePurchaseNumberInEmail; }
            set
            {
                BusinessObject.IncludePurchaseNumberInEmail = value;
                OnPropertyChanged(nameof(IncludePurchaseNumberInEmail));
            }
        }

        public bool IncludePurchaseOrderNumberInEmail
        {
            get { return BusinessObject.IncludePurchaseOrderNumberInEmail; }
            set
            {
                BusinessObject.IncludePurchaseOrderNumberInEmail = value;
                OnPropertyChanged(nameof(IncludePurchaseOrderNumberInEmail));
            }
        }

        public bool IncludePurchaseQuoteNumberInEmail
        {
            get { return BusinessObject.IncludePurchaseQuoteNumberInEmail; }
            set
            {
                BusinessObject.IncludePurchaseQuoteNumberInEmail = value;
                OnPropertyChanged(nameof(IncludePurchaseQuoteNumberInEmail));
            }
        }

        /// <summary>
        /// Subject and body templates are plain strings stored exactly as given. Null and empty
        /// values pass through, and no placeholder in them is checked or expanded here.
        /// </summary>
        public string DefaultSaleInvoiceEmailSubject
        {
            get { return BusinessObject.DefaultSaleInvoiceEmailSubject; }
            set
            {
                BusinessObject.DefaultSaleInvoiceEmailSubject = value;
                OnPropertyChanged(nameof(DefaultSaleInvoiceEmailSubject));
            }
        }

        /// <summary>
        /// Body and subject are separate properties, so changing one raises no notification for its
        /// partner.
        /// </summary>
        public string DefaultSaleInvoiceEmailBody
        {
            get { return BusinessObject.DefaultSaleInvoiceEmailBody; }
            set
            {
                BusinessObject.DefaultSaleInvoiceEmailBody = value;
                OnPropertyChanged(nameof(DefaultSaleInvoiceEmailBody));
            }
        }

        public string DefaultSaleOrderEmailSubject
        {
            get { return BusinessObject.DefaultSaleOrderEmailSubject; }
            set
            {
                BusinessObject.DefaultSaleOrderEmailSubject = value;
                OnPropertyChanged(nameof(DefaultSaleOrderEmailSubject));
            }
        }

        public string DefaultSaleOrderEmailBody
        {
            get { return BusinessObject.DefaultSaleOrderEmailBody; }
            set
            {
                BusinessObject.DefaultSaleOrderEmailBody = value;
                OnPropertyChanged(nameof(DefaultSaleOrderEmailBody));
            }
        }

        public string DefaultSaleQuoteEmailSubject
        {
            get { return BusinessObject.DefaultSaleQuoteEmailSubject; }
            set
            {
                BusinessObject.DefaultSaleQuoteEmailSubject = value;
                OnPropertyChanged(nameof(DefaultSaleQuoteEmailSubject));
            }
        }

        public string DefaultSaleQuoteEmailBody
        {
            get { return BusinessObject.DefaultSaleQuoteEmailBody; }
            set
            {
                BusinessObject.DefaultSaleQuoteEmailBody = value;
                OnPropertyChanged(nameof(DefaultSaleQuoteEmailBody));
            }
        }

        /// <summary>
        /// Purchase template pairs follow the same rule as the sale pairs: write-through strings
        /// with no validation.
        /// </summary>
        public string DefaultPurchaseInvoiceEmailSubject
        {
            get { return BusinessObject.DefaultPurchaseInvoiceEmailSubject; }
            set
            {
                BusinessObject.DefaultPurchaseInvoiceEmailSubject = value;
                OnPropertyChanged(nameof(DefaultPurchaseInvoiceEmailSubject));
            }
        }

        public string DefaultPurchaseInvoiceEmailBody
        {
            get { return BusinessObject.DefaultPurchaseInvoiceEmailBody; }
            set
            {
                BusinessObject.DefaultPurchaseInvoiceEmailBody = value;
                OnPropertyChanged(nameof(DefaultPurchaseInvoiceEmailBody));
            }
        }

        public string DefaultPurchaseOrderEmailSubject
        {
            get { return BusinessObject.DefaultPurchaseOrderEmailSubject; }
            set
            {
                BusinessObject.DefaultPurchaseOrderEmailSubject = value;
                OnPropertyChanged(nameof(DefaultPurchaseOrderEmailSubject));
            }
        }

        public string DefaultPurchaseOrderEmailBody
        {
            get { return BusinessObject.DefaultPurchaseOrderEmailBody; }
            set
            {
                BusinessObject.DefaultPurchaseOrderEmailBody = value;
                OnPropertyChanged(nameof(DefaultPurchaseOrderEmailBody));
            }
        }

        public string DefaultPurchaseQuoteEmailSubject
        {
            get { return BusinessObject.DefaultPurchaseQuoteEmailSubject; }
            set
            {
                BusinessObject.DefaultPurchaseQuoteEmailSubject = value;
                OnPropertyChanged(nameof(DefaultPurchaseQuoteEmailSubject));
            }
        }

        public string DefaultPurchaseQuoteEmailBody
        {
            get { return BusinessObject.DefaultPurchaseQuoteEmailBody; }
            set
            {
                BusinessObject.DefaultPurchaseQuoteEmailBody = value;
                OnPropertyChanged(nameof(DefaultPurchaseQuoteEmailBody));
            }
        }

        /// <summary>
        /// Statement, receipt and remittance templates are stored the same way as the sale and
        /// purchase ones.
        /// </summary>
        public string DefaultStatementEmailSubject
        {
            get { return BusinessObject.DefaultStatementEmailSubject; }
            set
            {
                BusinessObject.DefaultStatementEmailSubject = value;
                OnPropertyChanged(nameof(DefaultStatementEmailSubject));
            }
        }

        public string DefaultStatementEmailBody
        {
            get { return BusinessObject.DefaultStatementEmailBody; }
            set
            {
                BusinessObject.DefaultStatementEmailBody = value;
                OnPropertyChanged(nameof(DefaultStatementEmailBody));
            }
        }

        public string DefaultReceiptEmailSubject
        {
            get { return BusinessObject.DefaultReceiptEmailSubject; }
            set
            {
                BusinessObject.DefaultReceiptEmailSubject = value;
                OnPropertyChanged(nameof(DefaultReceiptEmailSubject));
            }
        }

        public string DefaultReceiptEmailBody
        {
            get { return BusinessObject.DefaultReceiptEmailBody; }
            set
            {
                BusinessObject.DefaultReceiptEmailBody = value;
                OnPropertyChanged(nameof(DefaultReceiptEmailBody));
            }
        }

        public string DefaultRemitEmailSubject
        {
            get { return BusinessObject.DefaultRemitEmailSubject; }
            set
            {
                BusinessObject.DefaultRemitEmailSubject = value;
                OnPropertyChanged(nameof(DefaultRemitEmailSubject));
            }
        }

        public string DefaultRemitEmailBody
        {
            get { return BusinessObject.DefaultRemitEmailBody; }
            set
            {
                BusinessObject.DefaultRemitEmailBody = value;
                OnPropertyChanged(nameof(DefaultRemitEmailBody));
            }
        }

        /// <summary>
        /// Pay slip template pair; stored unchecked like the other templates.
        /// </summary>
        public string DefaultPaySlipEmailSubject
        {
            get { return BusinessObject.DefaultPaySlipEmailSubject; }
            set
            {
                BusinessObject.DefaultPaySlipEmailSubject = value;
                OnPropertyChanged(nameof(DefaultPaySlipEmailSubject));
            }
        }

        public string DefaultPaySlipEmailBody
        {
            get { return BusinessObject.DefaultPaySlipEmailBody; }
            set
            {
                BusinessObject.DefaultPaySlipEmailBody = value;
                OnPropertyChanged(nameof(DefaultPaySlipEmailBody));
            }
        }

        /// <summary>
        /// New and amendment pay summary templates are separate pairs with no link between them in
        /// this class.
        /// </summary>
        public string DefaultNewPaySummaryEmailSubject
        {
            get { return BusinessObject.DefaultNewPaySummaryEmailSubject; }
            set
            {
                BusinessObject.DefaultNewPaySummaryEmailSubject = value;
                OnPropertyChanged(nameof(DefaultNewPaySummaryEmailSubject));
            }
        }

        public string DefaultNewPaySummaryEmailBody
        {
            get { return BusinessObject.DefaultNewPaySummaryEmailBody; }
            set
            {
                BusinessObject.DefaultNewPaySummaryEmailBody = value;
                OnPropertyChanged(nameof(DefaultNewPaySummaryEmailBody));
            }
        }

        public string DefaultAmendmentPaySummaryEmailSubject
        {
            get { return BusinessObject.DefaultAmendmentPaySummaryEmailSubject; }
            set
            {
                BusinessObject.DefaultAmendmentPaySummaryEmailSubject = value;
                OnPropertyChanged(nameof(DefaultAmendmentPaySummaryEmailSubject));
            }
        }

        public string DefaultAmendmentPaySummaryEmailBody
        {
            get { return BusinessObject.DefaultAmendmentPaySummaryEmailBody; }
            set
            {
                BusinessObject.DefaultAmendmentPaySummaryEmailBody = value;
                OnPropertyChanged(nameof(DefaultAmendmentPaySummaryEmailBody));
            }
        }

        /// <summary>
        /// Nullable date stored with its time part and kind as given. Nothing here ties it to
        /// LockPeriods, so a date can be set while LockPeriods is false.
        /// </summary>
        public System.DateTime? LockDate
        {
            get { return BusinessObject.LockDate; }
            set
            {
                BusinessObject.LockDate = value;
                OnPropertyChanged(nameof(LockDate));
            }
        }

        /// <summary>
        /// Setting this does not clear or fill LockDate.
        /// </summary>
        public bool LockPeriods
        {
            get { return BusinessObject.LockPeriods; }
            set
            {
                BusinessObject.LockPeriods = value;
                OnPropertyChanged(nameof(LockPeriods));
            }
        }

        /// <summary>
        /// Plain write-through flag, separate from DeletePOQuote.
        /// </summary>
        public bool DeleteInvoiceQuote
        {
            get { return BusinessObject.DeleteInvoiceQuote; }
            set
            {
                BusinessObject.DeleteInvoiceQuote = value;
                OnPropertyChanged(nameof(DeleteInvoiceQuote));
            }
        }

        /// <summary>
        /// Stored separately from LimitCreditType and the default credit limits; neither is touched
        /// here.
        /// </summary>
        public bool UseCreditLimitWarning
        {
            get { return BusinessObject.UseCreditLimitWarning; }
            set
            {
                BusinessObject.UseCreditLimitWarning = value;
                OnPropertyChanged(nameof(UseCreditLimitWarning));
            }
        }

        /// <summary>
        /// Plain write-through flag with no dependent properties.
        /// </summary>
        public bool UseHybridLayout
        {
            get { return BusinessObject.UseHybridLayout; }
            set
            {
                BusinessObject.UseHybridLayout = value;
                OnPropertyChanged(nameof(UseHybridLayout));
            }
        }

        /// <summary>
        /// Stored separately from RequireCategory; switching tracking off does not reset that
        /// choice.
        /// </summary>
        public bool TrackCategories
        {
            get { return BusinessObject.TrackCategories; }
            set
            {
                BusinessObject.TrackCategories = value;
                OnPropertyChanged(nameof(TrackCategories));
            }
        }

        /// <summary>
        /// Plain write-through flag; UseMultiCurrency2 is left as it is.
        /// </summary>
        public bool UseLiveCurrencyRates
        {
            get { return BusinessObject.UseLiveCurrencyRates; }
            set
            {
                BusinessObject.UseLiveCurrencyRates = value;
                OnPropertyChanged(nameof(UseLiveCurrencyRates));
            }
        }

        public bool WarnTransactionNoJobAssigned
        {
            get { return BusinessObject.WarnTransactionNoJobAssigned; }
            set
            {
                BusinessObject.WarnTransactionNoJobAssigned = value;
                OnPropertyChanged(nameof(WarnTransactionNoJobAssigned));
            }
        }

        /// <summary>
        /// Independent of UseOnlineBackupRestore; both may be true or false at once.
        /// </summary>
        public bool UseOfflineBackupRestore
        {
            get { return BusinessObject.UseOfflineBackupRestore; }
            set
            {
                BusinessObject.UseOfflineBackupRestore = value;
                OnPropertyChanged(nameof(UseOfflineBackupRestore));
            }
        }

        /// <summary>
        /// The only setter that also marks a dirty flag. The flag is set before the notification,
        /// so a listener reacting to the change already sees IsUseTimesheetsWeekStartsDirty true.
        /// It is marked even when the same day is assigned again.
        /// </summary>
        public System.DayOfWeek UseTimesheetsWeekStarts
        {
            get { return BusinessObject.UseTimesheetsWeekStarts; }
            set
            {
                BusinessObject.UseTimesheetsWeekStarts = value;
                IsUseTimesheetsWeekStartsDirty = true;
                OnPropertyChanged(nameof(UseTimesheetsWeekStarts));
            }
        }

        /// <summary>
        /// Starts false and is set only by the week-start setter. Nothing in this class clears it,
        /// so once true it stays true for this facade's life. It is not stored on the record, so a
        /// new facade over the same record starts false.
        /// </summary>
        public bool IsUseTimesheetsWeekStartsDirty { get; private set; }

        /// <summary>
        /// The getter returns the record's own ICreditTerms instance, so editing its members
        /// changes the record without any notification from this class. Only assigning a whole new
        /// object raises CustomerCreditTerms.
        /// </summary>
        public ICreditTerms CustomerCreditTerms
        {
            get { return BusinessObject.CustomerCreditTerms; }
            set
            {
                BusinessObject.CustomerCreditTerms = value;
                OnPropertyChanged(nameof(CustomerCreditTerms));
            }
        }

        /// <summary>
        /// Same rule as CustomerCreditTerms: member edits on the returned object bypass the
        /// notification.
        /// </summary>
        public ICreditTerms SupplierCreditTerms
        {
            get { return BusinessObject.SupplierCreditTerms; }
            set
            {
                BusinessObject.SupplierCreditTerms = value;
                OnPropertyChanged(nameof(SupplierCreditTerms));
            }
        }

        /// <summary>
        /// Nullable id stored as given; null passes through to the record.
        /// </summary>
        public int? DefaultCustomerPriceLevelId
        {
            get { return BusinessObject.DefaultCustomerPriceLevelId; }
            set
            {
                BusinessObject.DefaultCustomerPriceLevelId = value;
                OnPropertyChanged(nameof(DefaultCustomerPriceLevelId));
            }
        }

        /// <summary>
        /// Plain int id stored unchecked; a zero or unknown id is not caught here.
        /// </summary>
        public int DefaultCustomerTaxStatusTaxCodeId
        {
            get { return BusinessObject.DefaultCustomerTaxStatusTaxCodeId; }
            set
            {
                BusinessObject.DefaultCustomerTaxStatusTaxCodeId = value;
                OnPropertyChanged(nameof(DefaultCustomerTaxStatusTaxCodeId));
            }
        }

        /// <summary>
        /// Stored separately from DefaultCustomerTaxStatusTaxCodeId; turning it on does not clear
        /// that default.
        /// </summary>
        public bool CustomerUseCardTaxCode
        {
            get { return BusinessObject.CustomerUseCardTaxCode; }
            set
            {
                BusinessObject.CustomerUseCardTaxCode = value;
                OnPropertyChanged(nameof(CustomerUseCardTaxCode));
            }
        }

        public int DefaultCustomerFreightTaxCodeId
        {
            get { return BusinessObject.DefaultCustomerFreightTaxCodeId; }
            set
            {
                BusinessObject.DefaultCustomerFreightTaxCodeId = value;
                OnPropertyChanged(nameof(DefaultCustomerFreightTaxCodeId));
            }
        }

        /// <summary>
        /// Decimal stored as given; negative values are not rejected here.
        /// </summary>
        public decimal DefaultCreditLimitCustomer
        {
            get { return BusinessObject.DefaultCreditLimitCustomer; }
            set
            {
                BusinessObject.DefaultCreditLimitCustomer = value;
                OnPropertyChanged(nameof(DefaultCreditLimitCustomer));
            }
        }

        /// <summary>
        /// Supplier-side counterpart of the customer tax code id, equally unchecked.
        /// </summary>
        public int DefaultSupplierTaxStatusTaxCodeId
        {
            get { return BusinessObject.DefaultSupplierTaxStatusTaxCodeId; }
            set
            {
                BusinessObject.DefaultSupplierTaxStatusTaxCodeId = value;
                OnPropertyChanged(nameof(DefaultSupplierTaxStatusTaxCodeId));
            }
        }

        public bool VendorUseCardTaxCode
        {
            get { return BusinessObject.VendorUseCardTaxCode; }
            set
            {
                BusinessObject.VendorUseCardTaxCode = value;
                OnPropertyChanged(nameof(VendorUseCardTaxCode));
            }
        }

        public int DefaultSupplierFreightTaxCodeId
        {
            get { return BusinessObject.DefaultSupplierFreightTaxCodeId; }
            set
            {
                BusinessObject.DefaultSupplierFreightTaxCodeId = value;
                OnPropertyChanged(nameof(DefaultSupplierFreightTaxCodeId));
            }
        }

        /// <summary>
        /// Decimal stored as given, like the customer limit, with no link between the two.
        /// </summary>
        public decimal DefaultCreditLimitSupplier
        {
            get { return BusinessObject.DefaultCreditLimitSupplier; }
            set
            {
                BusinessObject.DefaultCreditLimitSupplier = value;
                OnPropertyChanged(nameof(DefaultCreditLimitSupplier));
            }
        }

        /// <summary>
        /// Plain write-through flag with no dependent properties.
        /// </summary>
        public bool GroupUndepositedFunds
        {
            get { return BusinessObject.GroupUndepositedFunds; }
            set
            {
                BusinessObject.GroupUndepositedFunds = value;
                OnPropertyChanged(nameof(GroupUndepositedFunds));
            }
        }

        /// <summary>
        /// Fully qualified enum type; any cast value is stored, and TrackCategories is not changed
        /// by this setter.
        /// </summary>
        public VALNEVIK.Huxley.API.Enums.PreferencesUseCategoryTrackingAction RequireCategory
        {
            get { return BusinessObject.RequireCategory; }
            set
            {
                BusinessObject.RequireCategory = value;
                OnPropertyChanged(nameof(RequireCategory));
            }
        }

        /// <summary>
        /// Chosen action is stored alone; UseCreditLimitWarning is not updated to match.
        /// </summary>
        public VALNEVIK.Huxley.API.Enums.PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType
        {
            get { return BusinessObject.LimitCreditType; }
            set
            {
                BusinessObject.LimitCreditType = value;
                OnPropertyChanged(nameof(LimitCreditType));
            }
        }

        /// <summary>
        /// Read-only alias that returns UseMultiCurrency2 on every read. It raises no notification
        /// of its own, so a view bound here is not told when UseMultiCurrency2 is set.
        /// </summary>
        public bool UseMultiCurrency => UseMultiCurrency2;
    

        /// <summary>
        /// Stored independently of UseTimesheets; an action can be set while timesheets are off.
        /// </summary>
        public PreferencesUseTimesheetsAction UseTimesheetsAction
        {
            get { return BusinessObject.UseTimesheetsAction; }
            set
            {
                BusinessObject.UseTimesheetsAction = value;
                OnPropertyChanged(nameof(UseTimesheetsAction));
            }
        }

        /// <summary>
        /// Stored unchecked: zero and negative minute counts reach the record as given.
        /// </summary>
        public int TimeBillingUnitMinutes
        {
            get { return BusinessObject.TimeBillingUnitMinutes; }
            set
            {
                BusinessObject.TimeBillingUnitMinutes = value;
                OnPropertyChanged(nameof(TimeBillingUnitMinutes));
            }
        }

        /// <summary>
        /// Plain write-through flag with no dependent properties.
        /// </summary>
        public bool AllowNegativeInventory
        {
            get { return BusinessObject.AllowNegativeInventory; }
            set
            {
                BusinessObject.AllowNegativeInventory = value;
                OnPropertyChanged(nameof(AllowNegativeInventory));
            }
        }

        /// <summary>
        /// Three states are kept: true, false and null, with null passed through unchanged.
        /// </summary>
        public bool? TaxablePaymentsReporting
        {
            get { return BusinessObject.TaxablePaymentsReporting; }
            set
            {
                BusinessObject.TaxablePaymentsReporting = value;
                OnPropertyChanged(nameof(TaxablePaymentsReporting));
            }
        }

        /// <summary>
        /// Write-through flag like the rest; the value lives only on the record, and this facade
        /// keeps no copy.
        /// </summary>
        public bool DisplayPayee
        {
            get { return BusinessObject.DisplayPayee; }
            set
            {
                BusinessObject.DisplayPayee = value;
                OnPropertyChanged(nameof(DisplayPayee));
            }
        }
    }
}
