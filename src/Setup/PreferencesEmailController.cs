/*
 * Loads and saves the company's email preferences for a setup screen. New and loaded records both
 * come from the preferences service. After either, the record is overwritten from a preferences
 * object passed in as a parameter, and blank receipt email subject and body values are then filled
 * with defaults. Saving hands the preferences to the service before the base save, and a
 * successful save clears the cached preferences set. CheckFeatureSwitches raises two events that
 * depend on the product's payroll capability and product code.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    #region Namespaces

    using System;
    using System.Linq;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.Framework.Annotations;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Context;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Common;

    #endregion

    /// <summary>
    /// The PreferencesEmailController
    /// </summary>
    public class PreferencesEmailController :
        BaseControllerBusinessObject<
            ICompanyPreferencesService,
            IIntCompanyPreferences,
            UICompanyPreferences>
    {
        /// <summary>
        /// Gate for ApplyReceiptEmailDefaults: when the EmailReceipts feature is off for the
        /// company, the receipt subject and body stay exactly as loaded.
        /// </summary>
        public virtual bool IsEmailReceiptsEnabled => Context.FeatureIsEnabledForCompany(Features.EmailReceipts);

        #region properties

        /// <summary>
        /// Gets a new record
        /// </summary>
        /// <returns></returns>
        /// 
        #region event

        public event EventHandler FeatureSwitchOnPayroll;
        /// <summary>
        /// Both events carry empty EventArgs and are raised only from CheckFeatureSwitches; the
        /// null-conditional invoke makes a raise with no subscriber do nothing.
        /// </summary>
        public event EventHandler FeatureSwitchOnProductCode;

        #endregion

        /// <summary>
        /// A new record starts from the same stored preferences as a loaded one; the as-cast yields
        /// null if the service returns another type.
        /// </summary>
        public override IIntCompanyPreferences GetNewItem()
        {
            var result = this.ObjectService.GetPreferences() as IIntCompanyPreferences;
            return result;
        }

        /// <summary>
        /// Order matters: parameter values are copied first, so a blank receipt subject or body
        /// supplied by the parameter still gets a default afterwards.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICompanyPreferences dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            this.UpdateDataRecordWithParameters();
            ApplyReceiptEmailDefaults();
        }

        public override IIntCompanyPreferences GetDataObject()
        {
            var result = this.ObjectService.GetPreferences() as IIntCompanyPreferences;
            return result;
        }

        protected override void OnAfterDataRecordLoaded(UICompanyPreferences dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            this.UpdateDataRecordWithParameters();
            ApplyReceiptEmailDefaults();
        }


        /// <summary>
        /// Pulls in blank entries for the Subject and Message fields on Receipt Emails.
        /// If the entries are blank, it assigns the default entries.
        /// </summary>
        private void ApplyReceiptEmailDefaults()
        {
            // A missing record has nothing to fill, and with the feature off the stored values
            // must survive untouched.
            if (this.DataRecord == null || !this.IsEmailReceiptsEnabled)
            {
                return;
            }

            // A missing context or company yields an empty name, so the fallback subject becomes
            // just "From ".
            var companyName = this.Context?.Company?.CompanyName ?? string.Empty;

            // No saved subject exists at preferences level, so null is passed. The resolver keeps
            // the preference subject if it has any non-whitespace text, else returns "From " plus
            // the company name; for example, a subject of three spaces with company name X becomes
            // "From X".
            this.DataRecord.DefaultReceiptEmailSubject = ReceiptEmailDefaults.ResolveSubject(
                savedSubject: null,
                preferenceSubject: this.DataRecord.DefaultReceiptEmailSubject,
                companyName: companyName);

            // Same rule for the body: a null or whitespace-only preference falls back to the
            // resolver's fixed default message.
            this.DataRecord.DefaultReceiptEmailBody = ReceiptEmailDefaults.ResolveMessage(
                savedMessage: null,
                preferenceMessage: this.DataRecord.DefaultReceiptEmailBody);
        }

        /// <summary>
        /// Updates the datarecord with from the parameters
        /// </summary>
        public void UpdateDataRecordWithParameters()
        {
            // Parameters are optional; without them the record keeps what the service returned.
            if (this.EntInfo.Parameters == null)
            {
                return;
            }

            if (!((dynamic[])this.EntInfo.Parameters).Any())
            {
                return;
            }

            // Only the first parameter is used, and only when it is an IUICompanyPreferences; any
            // other object leaves the record unchanged and the flag false.
            var preferences = ((dynamic[])this.EntInfo.Parameters)[0] as IUICompanyPreferences;
            if (preferences == null)
            {
                return;
            }

            // Only this line writes the flag, so once a preferences parameter has been applied it
            // stays true.
            this.BasedOnPreferencesParameter = true;

            this.DataRecord.IncludeInvoiceNumberInEmail = preferences.IncludeInvoiceNumberInEmail;
            this.DataRecord.DefaultSaleInvoiceEmailSubject = preferences.DefaultSaleInvoiceEmailSubject;
            // Only the three sale bodies get this conversion. Each pair of line feeds becomes two
            // CR LF pairs, so "Hi\n\nThanks" becomes "Hi\r\n\r\nThanks", while a single line feed
            // is kept.
            this.DataRecord.DefaultSaleInvoiceEmailBody = preferences.DefaultSaleInvoiceEmailBody.Replace("\n\n", "\r\n\r\n");

            this.DataRecord.IncludeInvoiceOrderNumberInEmail = preferences.IncludeInvoiceOrderNumberInEmail;
            this.DataRecord.DefaultSaleOrderEmailSubject = preferences.DefaultSaleOrderEmailSubject;
            this.DataRecord.DefaultSaleOrderEmailBody = preferences.DefaultSaleOrderEmailBody.Replace("\n\n", "\r\n\r\n");

            this.DataRecord.IncludeInvoiceQuoteNumberInEmail = preferences.IncludeInvoiceQuoteNumberInEmail;
            this.DataRecord.DefaultSaleQuoteEmailSubject = preferences.DefaultSaleQuoteEmailSubject;
            this.DataRecord.DefaultSaleQuoteEmailBody = preferences.DefaultSaleQuoteEmailBody.Replace("\n\n", "\r\n\r\n");

            this.DataRecord.IncludePurchaseNumberInEmail = preferences.IncludePurchaseNumberInEmail;
            this.DataRecord.DefaultPurchaseInvoiceEmailSubject = preferences.DefaultPurchaseInvoiceEmailSubject;
            this.DataRecord.DefaultPurchaseInvoiceEmailBody = preferences.DefaultPurchaseInvoiceEmailBody;

            this.DataRecord.IncludePurchaseOrderNumberInEmail = preferences.IncludePurchaseOrderNumberInEmail;
            this.DataRecord.DefaultPurchaseOrderEmailSubject = preferences.DefaultPurchaseOrderEmailSubject;
            this.DataRecord.DefaultPurchaseOrderEmailBody = preferences.DefaultPurchaseOrderEmailBody;

            this.DataRecord.IncludePurchaseQuoteNumberInEmail = preferences.IncludePurchaseQuoteNumberInEmail;
            this.DataRecord.DefaultPurchaseQuoteEmailSubject = preferences.DefaultPurchaseQuoteEmailSubject;
            this.DataRecord.DefaultPurchaseQuoteEmailBody = preferences.DefaultPurchaseQuoteEmailBody;

            this.DataRecord.DefaultStatementEmailSubject = preferences.DefaultStatementEmailSubject;
            this.DataRecord.DefaultStatementEmailBody = preferences.DefaultStatementEmailBody;

            // Copied as given; blanks here are filled by ApplyReceiptEmailDefaults, which both
            // record hooks call right after this method.
            this.DataRecord.DefaultReceiptEmailSubject = preferences.DefaultReceiptEmailSubject;
            this.DataRecord.DefaultReceiptEmailBody = preferences.DefaultReceiptEmailBody;

            this.DataRecord.DefaultRemitEmailSubject = preferences.DefaultRemitEmailSubject;
            this.DataRecord.DefaultRemitEmailBody = preferences.DefaultRemitEmailBody;

            this.DataRecord.DefaultPaySlipEmailSubject = preferences.DefaultPaySlipEmailSubject;
            this.DataRecord.DefaultPaySlipEmailBody = preferences.DefaultPaySlipEmailBody;

            this.DataRecord.DefaultNewPaySummaryEmailSubject = preferences.DefaultNewPaySummaryEmailSubject;
            this.DataRecord.DefaultNewPaySummaryEmailBody = preferences.DefaultNewPaySummaryEmailBody;

            this.DataRecord.DefaultAmendmentPaySummaryEmailSubject = preferences.DefaultAmendmentPaySummaryEmailSubject;
            this.DataRecord.DefaultAmendmentPaySummaryEmailBody = preferences.DefaultAmendmentPaySummaryEmailBody;
        }

        public bool BasedOnPreferencesParameter { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Anything null or not an ICompanyPreferences is rejected by returning null before the
        /// service or the base save runs; otherwise the service stores the preferences first and
        /// the base save follows.
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            if (objectToSave == null)
            {
                // object is not valid
                return null;
            }

            var companyPreferencesToSave = objectToSave as ICompanyPreferences;
            if (companyPreferencesToSave == null)
            {
                // object is not valid
                return null;
            }

            this.ObjectService.SetPreferences(companyPreferencesToSave);
            return base.SaveChangesPerformSave(objectToSave);
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Runs only after a successful save, dropping the cached preferences set so later
            // reads in this context don't reuse the pre-save values.
            this.Context.ClearCache(SetType.Preferences);
        }

        /// <summary>
        /// The two checks are independent, so one call can raise both events: payroll when the
        /// product profile has no payroll, and product code when the product is Cloud.
        /// </summary>
        public void CheckFeatureSwitches()
        {
            if (!this.ProductProfile.HasPayroll)
            {
                this.FeatureSwitchOnPayroll?.Invoke(this, new EventArgs());
            }

            if (this.ProductCode == ProductCode.Cloud)
            {
                this.FeatureSwitchOnProductCode?.Invoke(this, new EventArgs());
            }
        }

        #endregion methods
    }
}
