/*
 * Backs the preferences screen by managing a UIPreferences record that combines company
 * preferences, user preferences and the company send-email profile. On load it builds those UI
 * models from the PreferencesContext container, takes a snapshot of the send-email profile, and
 * records the starting multi-currency and live-rate flags. On save it puts the business objects
 * and that snapshot into an IPreferencesContainer and gathers local validation results. After a
 * successful save it realigns the stored timesheet week range and refreshes cached sets, adding
 * currency sets when currency options were switched on. Other helpers copy email defaults or
 * credit terms from another preferences object, create or delete the currency gain/loss account,
 * and answer visibility and text queries for online-file panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.IAPI.Container;
using VALNEVIK.Huxley.Services;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Constants = VALNEVIK.Huxley.UI.Resources.Constants;


namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    public class PreferencesController : BaseControllerBusinessObject<IUIPreferences, UIPreferences>
    {
	    /// <summary>
	    /// Property names passed to ContainsAnyDirtyPropertApartFrom in
	    /// DisplayWarningForOpenWindows as the exclusion list when deciding whether to show the
	    /// reopen-windows message.
	    /// </summary>
	    private readonly IEnumerable<string> _propertiesToCheck = new List<string>()
		{
			"LockPeriods",
			"LockDate",
			"ShowFieldHelp",
			"AutoLogForCheques",
			"AutoLogForDeposits",
			"AutoLogForPurchases",
			"LinkBackorderToPO",
			"LinkQuoteToPO",
			"DeletePOQuote",
			"AutoLogForSales",
			"LinkBackorderToInvoice",
			"LinkQuoteToInvoice",
			"DeleteInvoiceQuote",
			"PrintAllYTDOnStub",
		};
	
        /// <summary>
        /// Set to true by UpdateEmailDefaults and checked by PublishEmailDefaultEvent, so an event
        /// is published only after email defaults were copied in.
        /// </summary>
        private bool _emailDefaultWasUpdated;

	    /// <summary>
	    /// Captured on load and passed to the container on save; after a successful save it takes
	    /// the newly saved value. Example: false at load, user ticks multi-currency, save succeeds,
	    /// so the old false and new true add TaxCodeExtended and CurrencyRateHistory to the cache
	    /// refresh.
	    /// </summary>
	    public bool InitialUseMultiCurrencyValue { get; set; }
        /// <summary>
        /// Set only on load and compared with the record's current UseLiveCurrencyRates after a
        /// save to decide whether currency-related cache sets must be refreshed.
        /// </summary>
        public bool InitialUseLiveCurrencyValue { get; set; }

        /// <summary>
        /// Detached copy of the send-email profile fields as they were on load, handed to the
        /// verifier as the baseline to compare edits against.
        /// </summary>
        private ICompanySendEmailProfile _originalCompanySendEmailProfile;
        /// <summary>
        /// Backing field for CompanySendEmailProfileVerifier, created on first read of that
        /// property.
        /// </summary>
        private CompanySendEmailProfileVerifier _companySendEmailProfileVerifier;

        /// <summary>
        /// Creates the Currency Gain/Loss account and sets it on the Default Accounts Settings.
        /// </summary>
        public void CreateCurrencyGainLossAccount()
        {
            // The new account is inserted before the default setting is looked up. If no
            // CurrencyGainLoss setting exists, the account stays created but unassigned, and the
            // cache is still cleared.
            var currencyGainLossAccount = ((IServiceCreator) Context).CreateService<IIntAccountService>(false).InsertCurrencyGainLossAccount();
            var defaultAccountSettingsService = ((IServiceCreator)Context).CreateService<IDefaultAccountSettingsService>(false);
            
            var defaultAccountSetting = defaultAccountSettingsService.GetDefaultAccounts().ToList().FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CurrencyGainLoss);
            
            if (defaultAccountSetting != null)
            {
                // Only this one setting is sent back to UpdateDefaultAccounts; other default
                // account settings are not included in the update.
                defaultAccountSetting.AccountId = currencyGainLossAccount.Id;
                defaultAccountSettingsService.UpdateDefaultAccounts(new List<IDefaultAccountSetting>()
                {
                    defaultAccountSetting
                });
            }

            ((IUIObjectCache)Context).ClearCache(SetType.DefaultAccountSetting);
        }

        /// <summary>
        /// Delete Currency Gain/Loss account from the Default Accounts Settings.
        /// </summary>
        public void DeleteCurrencyGainLossAccount()
        {
            // AccountId is nullable; when no account is assigned, nothing is deleted and the cache
            // is left as it is.
            var accountId = ((IServiceCreator)Context).CreateService<IDefaultAccountSettingsService>(false)
                                  .GetDefaultAccount(DefaultAccountSettingType.CurrencyGainLoss).AccountId;

            if (accountId != null)
            {
	            ((IServiceCreator) Context).CreateService<IIntAccountService>(false).DeleteCurrencyGainLossAccount(accountId.Value);
                ((IUIObjectCache)Context).ClearCache(SetType.DefaultAccountSetting);            
            }
        }

        /// <summary>
        /// A freshly created record gets the controller's existing company preferences, user
        /// preferences and send-email profile, not models built from a container.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIPreferences dataRecord)
        {
            dataRecord.SetCompanyPreferences(CompanyPreferences);
            dataRecord.SetUserPreferences(UserPreferences);
			dataRecord.SetCompanySendEmailProfile(CompanySendEmailProfile);

            base.OnAfterDataRecordCreated(dataRecord);
        }

        /// <summary>
        /// With a PreferencesContext, new UI models are built from its container; otherwise the
        /// controller's own preferences are reused and no send-email profile is attached. In both
        /// cases the initial currency flags are read afterwards from whichever company preferences
        /// were set.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIPreferences dataRecord)
        {
            var preferencesContext = Context as PreferencesContext;

            if (preferencesContext != null)
            {
                //Object domain customization
                //
                //Set the context to ensure that the data items on the UIModel can carry over the customized domain object
                //Need to do this so that before the UIObject is saved the DomainObject will contain
                //any framework changes since been set.
                IPreferencesContainer container = preferencesContext.GetContainerObject();
	            UICompanySendEmailProfile uiCompanySendEmailProfile = null;
	            var uiCompanyPreferences = ConstructUIModel<IIntCompanyPreferences, UICompanyPreferences>(container.CompanyPreferences);
                uiCompanyPreferences.SetContext(Context);
                var uiUserPreferences = ConstructUIModel<IUserPreferences, UIUserPreferences>(container.UserPreferences);
                uiUserPreferences.SetContext(Context);

				// The profile model is built from the DefaultSendEmailProfile held by the company
				// preferences business object, so it edits that nested object.
				uiCompanySendEmailProfile = ConstructUIModel<ICompanySendEmailProfile, UICompanySendEmailProfile>(container.CompanyPreferences.DefaultSendEmailProfile);
				uiCompanySendEmailProfile.SetContext(Context);

                // Snapshot is taken before any editing so the verifier later sees the values as
                // loaded.
                SetOriginalCompanySendEmailProfile(container.CompanyPreferences.DefaultSendEmailProfile);

                // Converts the container's business rules into UI rules registered for
                // UICompanyPreferences, so validation on the UI model follows the same rules as
                // the domain object.
                Context.SetObjectRules(typeof(UICompanyPreferences), UIRuleConversion.ConvertBusRulesToUIRules(typeof(IUICompanyPreferences), container.CompanyPreferenceRules));

                dataRecord.SetCompanyPreferences(uiCompanyPreferences);
                dataRecord.SetUserPreferences(uiUserPreferences);
				dataRecord.SetCompanySendEmailProfile(uiCompanySendEmailProfile);

            }
            else
            {
                dataRecord.SetCompanyPreferences(CompanyPreferences);
                dataRecord.SetUserPreferences(UserPreferences);
            }

            // Read after the records are attached, so the values come from whichever branch above
            // ran.
            InitialUseMultiCurrencyValue = dataRecord.CompanyPreferences.UseMultiCurrency2;
            InitialUseLiveCurrencyValue = dataRecord.CompanyPreferences.UseLiveCurrencyRates;
        }

        /// <summary>
        /// Copies FromName, ReplyToEmail, CctoEmail, ChangeCtr and Id into a new instance so later
        /// edits to the live profile do not change the snapshot. Id is assigned through dynamic
        /// dispatch, resolved at runtime against the created instance. A null argument throws on
        /// the first property read.
        /// </summary>
        private void SetOriginalCompanySendEmailProfile(ICompanySendEmailProfile companySendEmailProfile)
        {
            _originalCompanySendEmailProfile = ARLive.Dynamic.ARLiveDynamicType<ICompanySendEmailProfile>.NewInstance();
            _originalCompanySendEmailProfile.FromName = companySendEmailProfile.FromName;
            _originalCompanySendEmailProfile.ReplyToEmail = companySendEmailProfile.ReplyToEmail;
            _originalCompanySendEmailProfile.CctoEmail = companySendEmailProfile.CctoEmail;
            _originalCompanySendEmailProfile.ChangeCtr = companySendEmailProfile.ChangeCtr;
            ((dynamic)_originalCompanySendEmailProfile).Id = companySendEmailProfile.Id;
        }

        /// <summary>
        /// The company preferences business object is the primary object to save. Null is returned
        /// when the UI object is not a UIPreferences or its CompanyPreferences is not a
        /// UICompanyPreferences.
        /// </summary>
        protected override object SaveChangesExtractPrimaryObjectToSave(IUIObject uiObject)
        {
            var companyPreferences = uiObject as UIPreferences;

            if (companyPreferences == null)
            {
                return (null);
            }

            var uicompanyPreferences = companyPreferences.CompanyPreferences as UICompanyPreferences;

            if (uicompanyPreferences == null)
            {
                return (null);
            }

            return (uicompanyPreferences.BusinessObject);
        }

        /// <summary>
        /// Runs the base setup first, then casts the container; a container that is not an
        /// IPreferencesContainer throws InvalidCastException. Both preference models must be the
        /// concrete UI types for their BusinessObject to be read.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var preferencesContainer = (IPreferencesContainer)container;
            preferencesContainer.CompanyPreferences = ((UICompanyPreferences)DataRecord.CompanyPreferences).BusinessObject;
            preferencesContainer.UserPreferences = ((UIUserPreferences)DataRecord.UserPreferences).BusinessObject;

            preferencesContainer.InitialUseMultiCurrencyValue = InitialUseMultiCurrencyValue;

			// The verifier gets the load-time snapshot and the company preferences about to be
			// saved, so it can compare profile changes before processing.
			CompanySendEmailProfileVerifier.VerifyAndPrepareObject(_originalCompanySendEmailProfile,
                preferencesContainer.CompanyPreferences);

            var preferenceResults = DataRecord;
            if (preferenceResults != null)
            {
                results.AddRange(preferenceResults.ValidationResultsLocal());
            }
			// Send-email profile validation results are added only when online email is enabled,
			// so profile errors do not block saving otherwise.
			if (DataRecord.CompanySendEmailProfile != null && DataRecord.CompanyPreferences.IsOnlineEmail)
			{
				var companySentEmailProfileResults = DataRecord.CompanySendEmailProfile as IUIValidatableLocal;
				if (companySentEmailProfileResults != null)
				{
					results.AddRange(companySentEmailProfileResults.ValidationResultsLocal());
				}
			}
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            var originalMultiCurrencyValue = InitialUseMultiCurrencyValue;

            var uicompanyPreferences = DataRecord.CompanyPreferences as UICompanyPreferences;
            if (uicompanyPreferences != null)
            {
                // When the week-start setting changed and both session dates exist, the start date
                // is recalculated with the new week start and the end date is derived from it,
                // keeping the stored range a single week.
                if (uicompanyPreferences.IsUseTimesheetsWeekStartsDirty)
                {
                    Nullable<DateTime> startDate = Context.SessionStore.GetDateTime(StoreKeys.TimesheetWeekDateFrom);
                    Nullable<DateTime> endDate = Context.SessionStore.GetDateTime(StoreKeys.TimesheetWeekDateTo);

                    if (startDate.HasValue && endDate.HasValue)
                    {
                        startDate = DateUtility.GetStartOfWeek(startDate.Value, uicompanyPreferences.UseTimesheetsWeekStarts);
                        Context.SessionStore.SetDateTime(StoreKeys.TimesheetWeekDateFrom, startDate.Value);
                        Context.SessionStore.SetDateTime(StoreKeys.TimesheetWeekDateTo, DateUtility.GetEndOfWeek(startDate.Value));
                    }
                }

                InitialUseMultiCurrencyValue = uicompanyPreferences.UseMultiCurrency2;
            }

            base.SaveChangesOnAfterSaveSuccess();

            // Sets refreshed after every successful save; currency-related sets are added only in
            // the case below.
            var uiObjectsTypesForRefreshCacheCall = new List<SetType>
		        {
			        SetType.CompanyPreferences,
					SetType.Globals,
					SetType.UserPreferences,
					SetType.DefaultAccountSetting,
					SetType.CompanySendEmailProfile
		        };

            // Extra sets are refreshed only when an option is switched on, not off. Example: live
            // rates false at load and true now adds TaxCodeExtended and CurrencyRateHistory.
            if ((!originalMultiCurrencyValue && InitialUseMultiCurrencyValue) || 
                (!InitialUseLiveCurrencyValue && DataRecord.CompanyPreferences.UseLiveCurrencyRates))
            {
                // Refresh happens before SaveCacheToStorage, so the stored cache holds the
                // refreshed data.
                uiObjectsTypesForRefreshCacheCall.Add(SetType.TaxCodeExtended);
                uiObjectsTypesForRefreshCacheCall.Add(SetType.CurrencyRateHistory);
            }

            ((IUIObjectCache)Context).RefreshCache(uiObjectsTypesForRefreshCacheCall.ToArray());
            ((IUIObjectCache)Context).SaveCacheToStorage();
        }

        /// <summary>
        /// Does the same week-range adjustment as SaveChangesOnAfterSaveSuccess, reading the dirty
        /// flag from DataRecord ahead of the base call.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            //need to set it before UIPreference is set to null
            var uicompanyPreferences = DataRecord.CompanyPreferences as UICompanyPreferences;
            if (uicompanyPreferences != null && uicompanyPreferences.IsUseTimesheetsWeekStartsDirty)
            {
                Nullable<DateTime> startDate = Context.SessionStore.GetDateTime(StoreKeys.TimesheetWeekDateFrom);
                Nullable<DateTime> endDate = Context.SessionStore.GetDateTime(StoreKeys.TimesheetWeekDateTo);

                // If either session date is missing, the range is left untouched.
                if (startDate.HasValue && endDate.HasValue)
                {
                    startDate = DateUtility.GetStartOfWeek(startDate.Value, uicompanyPreferences.UseTimesheetsWeekStarts);
                    Context.SessionStore.SetDateTime(StoreKeys.TimesheetWeekDateFrom, startDate.Value);
                    Context.SessionStore.SetDateTime(StoreKeys.TimesheetWeekDateTo, DateUtility.GetEndOfWeek(startDate.Value));
                }
            }

            base.OnProcessContainerSuccess();
        }

        /// <summary>
        /// Delegates to the user service, comparing the candidate password with the password of the
        /// user named by Constants.User_Administrator.
        /// </summary>
        public bool IsPasswordSameAsAdmin(string newPassword)
        {
            return ((IServiceCreator)Context).CreateService<IUserService>(false).IsPasswordSameAsAdmin(Constants.User_Administrator, newPassword);
        }

        /// <summary>
        /// Copies the subject, body and include-number settings for each email type from another
        /// preferences object into the current record. A null argument is a no-op and leaves the
        /// published-event flag unchanged.
        /// </summary>
        public void UpdateEmailDefaults(IUICompanyPreferences newPreferences)
        {
            if (newPreferences == null)
            {
                return;
            }

            DataRecord.CompanyPreferences.IncludeInvoiceNumberInEmail = newPreferences.IncludeInvoiceNumberInEmail;
            DataRecord.CompanyPreferences.DefaultSaleInvoiceEmailSubject = newPreferences.DefaultSaleInvoiceEmailSubject;
            DataRecord.CompanyPreferences.DefaultSaleInvoiceEmailBody = newPreferences.DefaultSaleInvoiceEmailBody;

            DataRecord.CompanyPreferences.IncludeInvoiceOrderNumberInEmail = newPreferences.IncludeInvoiceOrderNumberInEmail;
            DataRecord.CompanyPreferences.DefaultSaleOrderEmailSubject = newPreferences.DefaultSaleOrderEmailSubject;
            DataRecord.CompanyPreferences.DefaultSaleOrderEmailBody = newPreferences.DefaultSaleOrderEmailBody;

            DataRecord.CompanyPreferences.IncludeInvoiceQuoteNumberInEmail = newPreferences.IncludeInvoiceQuoteNumberInEmail;
            DataRecord.CompanyPreferences.DefaultSaleQuoteEmailSubject = newPreferences.DefaultSaleQuoteEmailSubject;
            DataRecord.CompanyPreferences.DefaultSaleQuoteEmailBody = newPreferences.DefaultSaleQuoteEmailBody;

            DataRecord.CompanyPreferences.IncludePurchaseNumberInEmail = newPreferences.IncludePurchaseNumberInEmail;
            DataRecord.CompanyPreferences.DefaultPurchaseInvoiceEmailSubject = newPreferences.DefaultPurchaseInvoiceEmailSubject;
            DataRecord.CompanyPreferences.DefaultPurchaseInvoiceEmailBody = newPreferences.DefaultPurchaseInvoiceEmailBody;

            DataRecord.CompanyPreferences.IncludePurchaseOrderNumberInEmail = newPreferences.IncludePurchaseOrderNumberInEmail;
            DataRecord.CompanyPreferences.DefaultPurchaseOrderEmailSubject = newPreferences.DefaultPurchaseOrderEmailSubject;
            DataRecord.CompanyPreferences.DefaultPurchaseOrderEmailBody = newPreferences.DefaultPurchaseOrderEmailBody;

            DataRecord.CompanyPreferences.IncludePurchaseQuoteNumberInEmail = newPreferences.IncludePurchaseQuoteNumberInEmail;
            DataRecord.CompanyPreferences.DefaultPurchaseQuoteEmailSubject = newPreferences.DefaultPurchaseQuoteEmailSubject;
            DataRecord.CompanyPreferences.DefaultPurchaseQuoteEmailBody = newPreferences.DefaultPurchaseQuoteEmailBody;

            DataRecord.CompanyPreferences.DefaultStatementEmailSubject = newPreferences.DefaultStatementEmailSubject;
            DataRecord.CompanyPreferences.DefaultStatementEmailBody = newPreferences.DefaultStatementEmailBody;

            DataRecord.CompanyPreferences.DefaultReceiptEmailSubject = newPreferences.DefaultReceiptEmailSubject;
            DataRecord.CompanyPreferences.DefaultReceiptEmailBody = newPreferences.DefaultReceiptEmailBody;


            DataRecord.CompanyPreferences.DefaultRemitEmailSubject = newPreferences.DefaultRemitEmailSubject;
            DataRecord.CompanyPreferences.DefaultRemitEmailBody = newPreferences.DefaultRemitEmailBody;


            DataRecord.CompanyPreferences.DefaultPaySlipEmailSubject = newPreferences.DefaultPaySlipEmailSubject;
            DataRecord.CompanyPreferences.DefaultPaySlipEmailBody = newPreferences.DefaultPaySlipEmailBody;


            DataRecord.CompanyPreferences.DefaultNewPaySummaryEmailSubject = newPreferences.DefaultNewPaySummaryEmailSubject;
            DataRecord.CompanyPreferences.DefaultNewPaySummaryEmailBody = newPreferences.DefaultNewPaySummaryEmailBody;


            DataRecord.CompanyPreferences.DefaultAmendmentPaySummaryEmailSubject = newPreferences.DefaultAmendmentPaySummaryEmailSubject;
            DataRecord.CompanyPreferences.DefaultAmendmentPaySummaryEmailBody = newPreferences.DefaultAmendmentPaySummaryEmailBody;

            // Marks that defaults changed so PublishEmailDefaultEvent will publish.
            _emailDefaultWasUpdated = true;
        }

        /// <summary>
        /// Copies customer credit terms, price level, tax codes and credit limit. Both objects must
        /// be UICompanyPreferences for the CustomerCreditTerms cast; any other implementation
        /// throws InvalidCastException. A null argument is a no-op.
        /// </summary>
        public void UpdateCustomerCreditTerms(IUICompanyPreferences newPreferences)
        {
            if (newPreferences == null)
            {
                return;
            }

            ((UICompanyPreferences)DataRecord.CompanyPreferences).CustomerCreditTerms =
                ((UICompanyPreferences)newPreferences).CustomerCreditTerms;
            DataRecord.CompanyPreferences.DefaultCustomerPriceLevelId = newPreferences.DefaultCustomerPriceLevelId;
            DataRecord.CompanyPreferences.DefaultCustomerTaxStatusTaxCodeId = newPreferences.DefaultCustomerTaxStatusTaxCodeId;

            DataRecord.CompanyPreferences.CustomerUseCardTaxCode = newPreferences.CustomerUseCardTaxCode;

            DataRecord.CompanyPreferences.DefaultCustomerFreightTaxCodeId = newPreferences.DefaultCustomerFreightTaxCodeId;
            DataRecord.CompanyPreferences.DefaultCreditLimitCustomer = newPreferences.DefaultCreditLimitCustomer;
        }

        /// <summary>
        /// Supplier counterpart of UpdateCustomerCreditTerms with the same cast requirement and
        /// null handling; no price level is copied here.
        /// </summary>
        public void UpdateSupplierCreditTerms(IUICompanyPreferences newPreferences)
        {
            if (newPreferences == null)
            {
                return;
            }

            ((UICompanyPreferences)DataRecord.CompanyPreferences).SupplierCreditTerms =
                ((UICompanyPreferences)newPreferences).SupplierCreditTerms;
            DataRecord.CompanyPreferences.DefaultSupplierTaxStatusTaxCodeId = newPreferences.DefaultSupplierTaxStatusTaxCodeId;

            DataRecord.CompanyPreferences.VendorUseCardTaxCode = newPreferences.VendorUseCardTaxCode;

            DataRecord.CompanyPreferences.DefaultSupplierFreightTaxCodeId = newPreferences.DefaultSupplierFreightTaxCodeId;
            DataRecord.CompanyPreferences.DefaultCreditLimitSupplier = newPreferences.DefaultCreditLimitSupplier;
        }

	    /// <summary>
	    /// Each read creates a new service through the context.
	    /// </summary>
	    private IInventoryPoolService InventoryPoolService
	    {
		    get { return ((IServiceCreator) Context).CreateService<IInventoryPoolService>(false); }
	    }

		/// <summary>
		/// Allowed only when there is no open WIP pool of this type and no negative inventory.
		/// Because of short-circuiting, the negative-inventory check runs only when no such pool is
		/// open.
		/// </summary>
		public bool CheckIfAllowOnLockPeriod()
		{
			if (!InventoryPoolService.HasOpenInventoryPool(
				InventoryPoolType.WIPInventoryPoolAfterWipPoolCancel) &&
				!InventoryPoolService.HasNegativeInventory())
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Read directly from the company licence on each access.
        /// </summary>
        public bool IsCheckedInOutReadOnly { get { return Context.CompanyLicence.CheckedInOutReadOnly; }}

        /// <summary>
        /// Created on first read if none was assigned; the setter replaces the instance used by
        /// SetContainerWithObjectsToProcess.
        /// </summary>
        public CompanySendEmailProfileVerifier CompanySendEmailProfileVerifier
        {
            get { return _companySendEmailProfileVerifier ?? (_companySendEmailProfileVerifier = new CompanySendEmailProfileVerifier()); }
            set { _companySendEmailProfileVerifier = value; }
        }

		/// <summary>
		/// Smart-email messages and captions are fixed resource strings, one for each checked
		/// state.
		/// </summary>
		public string GetMessageForNotUsingSmartEmailing()
		{
			return Languages.SmartEmail_Message_Unchecked;
		}

		public string GetMessageForUsingSmartEmailing()
		{
			return Languages.SmartEmail_Message_Checked;

		}

		public string GetCaptionForNotUsingSmartEmailing()
		{
			return Languages.SmartEmail_Caption_Unchecked;
		}

		public string GetCaptionForUsingSmartEmailing()
		{
			return Languages.SmartEmail_Caption_Checked;
		}

        /// <summary>
        /// The message appears only when all three conditions hold: the record is dirty, a property
        /// outside _propertiesToCheck is dirty, and a form other than the company setup wizard is
        /// open.
        /// </summary>
        public void DisplayWarningForOpenWindows(IUIViewPresenter viewPresenter)
        {
            if (DataRecord.IsDirty && DataRecord.ContainsAnyDirtyPropertApartFrom(_propertiesToCheck)
                                   && viewPresenter.HasFormsOpenExceptTypes(UIViewType.CompanySetupWizard))
            {
                // Literal text, not taken from Languages.
                const string message = "You might need to reopen your windows for these changes to take effect.";
                MessageBoxAlert.Show(MessageBoxAlertType.Information, message, "Preferences changed");
            }
        }

        /// <summary>
        /// Does nothing unless UpdateEmailDefaults ran. The event carries only the new and
        /// amendment pay summary bodies and subjects, although more defaults were copied.
        /// </summary>
        public void PublishEmailDefaultEvent(IEventPublisher eventPublisher)
        {
            if (!_emailDefaultWasUpdated)
            {
                return;
            }

            var eventToPublish = new EmailDefaultEvent();
            var uiCreditPreferences = DataRecord.CompanyPreferences;

            eventToPublish.SetPaymentSummaryEmailFields(uiCreditPreferences.DefaultNewPaySummaryEmailBody, uiCreditPreferences.DefaultNewPaySummaryEmailSubject,
                uiCreditPreferences.DefaultAmendmentPaySummaryEmailBody, uiCreditPreferences.DefaultAmendmentPaySummaryEmailSubject);
                
            eventPublisher.Publish(eventToPublish);
        }

		public bool ShouldOnlineInvoicePaymentPanelBeVisible()
		{
			return IsOnlineFile;
		}

		/// <summary>
		/// Visible only for online files whose online payments registration is Active.
		/// </summary>
		public bool ShouldPrintOnlinePaymentInvoicePdfAppendixCheckboxBeVisible() 
		{
			return IsOnlineFile && Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Active;
		}

		/// <summary>
		/// Same as the appendix checkbox, with the compliance region also required to be AU.
		/// </summary>
		public bool ShouldPrintPaymentSchedulesOnInvoicePdfCheckboxBeVisible()
		{
			return IsOnlineFile && Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Active &&
				   ComplianceRegion == ComplianceRegion.AU;
		}

		public bool ShouldEnableInvoicingButton()
		{
			return !IsReadOnly;
		}

		/// <summary>
		/// Non-AU regions get the invoice payments title and AU gets the general payments title.
		/// </summary>
		public string GetInvoicingHeaderText()
		{
			if (ComplianceRegion != ComplianceRegion.AU)
			{
				return Languages.Online_Invoice_Payments_Title;
			}

			return Languages.Online_Payments_Title;
		}

		/// <summary>
		/// Any status other than NotRegistered, including pending ones, counts as registered for
		/// the button caption.
		/// </summary>
		public string GetInvoicingButtonText()
		{
			if (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus != OnlinePaymentsRegistrationStatus.NotRegistered)
			{
			return Languages.Preferences_OnlinePaymentsRegistered_Button;
			}

			return Languages.Preferences_OnlinePaymentsUnregistered_Button;
		}

		/// <summary>
		/// Unregistered files get region-specific text: AU text for AU and NZ text for every other
		/// region.
		/// </summary>
		public string GetInvoicingDescriptionText()
		{
			if (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.NotRegistered)
			{
				if (ComplianceRegion == ComplianceRegion.AU)
			{
					return Languages.Preferences_OnlinePaymentsUnregistered_AU_Text;
				}

				return Languages.Preferences_OnlinePaymentsUnregistered_NZ_Text;
			}

			return Languages.Preferences_OnlinePaymentsRegistered_Text;
		}
		
		public bool ShouldEnableOfflineBackupsAndRestoreCheckboxBeVisible()
		{
		    return IsOnlineFile;
		}

		/// <summary>
		/// Always enabled for non-online files; for online files it is enabled only while offline
		/// backup and restore is turned on.
		/// </summary>
		public bool ShouldPromptForDataBackupOnCloseBeCheckboxEnabled()
		{
		    return !IsOnlineFile || DataRecord.CompanyPreferences.UseOfflineBackupRestore;
		}

		/// <summary>
		/// Online files place the prompt offset from the parent by promptOffset on both axes.
		/// Example: parent at (100, 200) with offset 10 gives (110, 210). Other files keep the
		/// original location.
		/// </summary>
		public System.Drawing.Point GetPromptForDataBackupOnCloseLocation(System.Drawing.Point parentLocation,
                                                     System.Drawing.Point originalLocation,
													 Int32 promptOffset)
		{
			if (IsOnlineFile)
			{
				return new System.Drawing.Point(parentLocation.X + promptOffset, parentLocation.Y + promptOffset);
			}

			return originalLocation;
		}

		/// <summary>
		/// Fixed resource text shown when enabling offline backups and restore.
		/// </summary>
		public string GetEnableOfflineBackupsWarningMessage()
	    {
		    return Languages.PreferencesSystem_EnableOfflineBackupsAndRestoreCheckbox_Warning;
	    }
	}
}
